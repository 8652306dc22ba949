/*
 * Maps pointer hover and UI selection on a panel button to highlighting in the world. While its
 * fuse is seated, entering or selecting moves the outline from the fuse to its switch, and leaving
 * or deselecting hides the switch outline. Nothing happens for an empty slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.FuseManagement
{
    public class FuseSwitchPanelButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Fuse fuse;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (fuse.IsInSlot())
            {
                fuse.HideOutline();
                fuse.fuseSwitch.ShowOutline();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (fuse.IsInSlot()) fuse.fuseSwitch.HideOutline();
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (fuse.IsInSlot())
            {
                fuse.HideOutline();
                fuse.fuseSwitch.ShowOutline();
            } 
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (fuse.IsInSlot()) fuse.fuseSwitch.HideOutline();
        }
    }
}
