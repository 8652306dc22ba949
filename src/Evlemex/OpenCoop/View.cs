using UnityEngine;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// A co-op menu panel: shown and hidden by activating its object.
    /// </summary>
    public class View : MonoBehaviour
    {
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
