/*
 * Calls PinResources on the assigned building pin when this UI element is pressed with the right
 * mouse button; other buttons do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Evlemex.OccupyMars
{
    public class PinResourceTrigger : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private BuildingPin buildingPin;

        public void OnPointerDown(PointerEventData ped)
        {
            if (ped.button == PointerEventData.InputButton.Right)
                buildingPin.PinResources();
        }
    }
}
