using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    /// <summary>
    /// Marks the ground of a named place; standing on it unlocks the place.
    /// </summary>
    public class Sign : MonoBehaviour
    {
        [SerializeField] private Signs signData;

        public Signs SignData => signData;
    }
}
