/*
 * Deactivates itself at Start if the tip was already shown. Otherwise the first collider tagged
 * Player shows the tip and turns this trigger off.
 */
using UnityEngine;

namespace Evlemex.UI.Tips
{
    public class TipTriggerDisplayer : MonoBehaviour
    {
        [SerializeField]
        private TipContainer tipContainer;
        
        private void Start()
        {
            tipContainer.Load();

            if (tipContainer.WasShown)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if(other.transform.CompareTag("Player"))
            {
                tipContainer.DisplayTip();
                gameObject.SetActive(false);
            }
        }
    }
}
