/*
 * One radial hotbar entry: Slot receives contents copied from the game hotbar, and Select and
 * Unselect toggle the Selection object. GameObject caches the component's own gameObject on first
 * access.
 */
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

namespace Evlemex.OccupyMars.UI.Hotbar
{
    public class HotbarSlot : MonoBehaviour
    {
        public UltimateSurvival.GUISystem.Slot Slot;
        public GameObject Selection;

        private GameObject ownObject;
        public GameObject GameObject
        {
            get
            {
                if (ownObject == null)
                    ownObject = gameObject;
                return ownObject;
            }
        }

        public void Select()
        {
            Selection.SetActive(true);
        }

        public void Unselect()
        {
            Selection.SetActive(false);
        }
    }
}
