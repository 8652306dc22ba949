/*
 * Base class for the context sub-menus opened from a map pin option. SetInfo stores the pin, the
 * start position and the calling option, and must be called before Open. Open moves the menu into
 * an on-screen container, positions it, lets subclasses fill their values in UpdateValue and opens
 * the window. Closing animates the window, then puts the menu back under the parent it had at
 * Awake.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinContextBaseTypeMenu : MonoBehaviour, IUICancelElement
    {
        [SerializeField] protected Window window;
        [SerializeField] protected RectTransform rectTransform;
        [SerializeField] protected RectTransform keepOnScreenInspectorsRect;
        protected Transform mainParent;
        protected MapPin inspectedMapPin;
        protected Vector3 startPosition;
        protected MapPinContextMenuOption mapPinContextMenuOption;

        private void Awake()
        {
            // Saved so BackToParent can undo the move that Open makes.
            mainParent = transform.parent;
        }

        public void BackToParent()
        {
            transform.parent = mainParent;
        }

        public virtual void Open()
        {
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, 2);
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
            // Made the last sibling of the keep-on-screen rect so it draws over the other
            // children. Scale and rotation are reset because the new parent can differ.
            transform.parent = keepOnScreenInspectorsRect.transform;
            transform.SetAsLastSibling();
            transform.localScale = new Vector3(1, 1, 1);
            transform.localRotation = Quaternion.identity;
            transform.position = startPosition;
            // Example with size 200 by 100 and a start of local (0, 0): the shift gives (0, 50),
            // and the point passed on is (100, 0), the start moved right by half the width. The
            // returned value becomes the local position.
            transform.localPosition += new Vector3(0, rectTransform.sizeDelta.y / 2, 0);
            transform.localPosition = Extensions.KeepFullyOnScreen(rectTransform, keepOnScreenInspectorsRect, transform.localPosition + new Vector3(rectTransform.sizeDelta.x / 2, -rectTransform.sizeDelta.y / 2, 0));
            UpdateValue();
            window.Open();
        }

        protected virtual void UpdateValue()
        {
            
        }

        public virtual void SetInfo(MapPin mapPin, Vector3 startPosition, MapPinContextMenuOption fromOption)
        {
            inspectedMapPin = mapPin;
            this.startPosition = startPosition;
            mapPinContextMenuOption = fromOption;
        }

        public virtual void Close()
        {
            MonoSingleton<PlayerTouchscreen>.Instance.canChange = true;
            // The touchscreen singleton's canChange is set true first. BackToParent is given to
            // the window as its close callback, so the reparenting happens through the window.
            window.Close(BackToParent, false);
        }

        public virtual void InstantClose()
        {
            window.InstantClose();
        }

        public virtual bool OnCancel(out bool removeElement)
        {
            removeElement = true;
            // Focus goes back to the option that opened this menu, and removeElement is reported
            // as true.
            EventSystem.current.SetSelectedGameObject(mapPinContextMenuOption.gameObject);
            OnCancelForce();
            return true;
        }

        public virtual void OnCancelForce()
        {
            Close();
        }

        public virtual void OnEndEdit(string value)
        {

        }

        public virtual GameObject GetFirstSelected()
        {
            return null;
        }

        public bool OnScrollVertical(float value)
        {
            return false;
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }
    }
}
