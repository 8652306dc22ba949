/*
 * Shows the linked fuse's outline while the button is hovered or selected, and hides it on pointer
 * exit or deselect. With no fuse assigned it does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.FuseManagement
{
    public class FusePanelButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField]
        private Fuse fuse;
        public void OnPointerEnter(PointerEventData eventData) {

            if(fuse) {
                fuse.ShowOutline();
            }
        }

        public void OnPointerExit(PointerEventData eventData) {

            if (fuse) {
                fuse.HideOutline();
            }
        }

        public void OnSelect(BaseEventData eventData) {
            if (fuse) {
                fuse.ShowOutline();
            }
        }

        public void OnDeselect(BaseEventData eventData) {
            if (fuse) {
                fuse.HideOutline();
            }
        }
    }
}
