/*
 * Slide-in panel listing chosen map pins as MapPinListElement rows under an auto-add toggle. It
 * creates rows on request and keeps an explicit gamepad navigation chain from the toggle down
 * through the rows. It renumbers each pin's PositionInList when rows come and go. Opening and
 * closing go through tweenManager and the change-panel queue, with isOpen recording the current
 * state. Rows call back into it to repair navigation and to close the panel when the last row is
 * removed.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinsList : MonoBehaviour, IUICancelElement
    {
        [SerializeField]
        protected Scrollbar scrollVertical;
        [SerializeField]
        protected Toggle autoAddToggle;

        [SerializeField]
        protected MapPinListElement mapPinListElementTemplate;
        [SerializeField]
        protected Transform mapPinListElementParent;

        protected List<MapPin> mapPins = new List<MapPin>();
        protected List<MapPinListElement> elements = new List<MapPinListElement>();

        [SerializeField]
        protected BaseMap baseMap;

        [SerializeField]
        protected TweenManagerPinsList tweenManager;

        [SerializeField]
        protected bool isOpen;

        public BaseMap BaseMap
        {
            get
            {
                return baseMap;
            }
        }

        public List<MapPinListElement> Elements
        {
            get
            {
                return elements;
            }
        }

        public Toggle AutoAddToggle
        {
            get
            {
                return autoAddToggle;
            }
        }

        /// <summary>
        /// Toggles only when there is at least one row, so an empty list never opens from here.
        /// </summary>
        public void ChangePinsListState()
        {
            if (Elements.Count != 0)
            {
                ChangePinsListStateWithoutCondition();
            }
        }

        public void ChangePinsListStateWithoutCondition()
        {
            if (isOpen == true)
            {
                HidePanel();
            }
            else
            {
                OpenPanel();
            }
            // isOpen flips after the panel call, and tweenManager.ChangePinListState runs on every
            // toggle.
            isOpen = !isOpen;
            tweenManager.ChangePinListState();
        }

        /// <summary>
        /// Close-only variant for cancel handling; when the panel is already hidden, nothing
        /// happens, tween state included.
        /// </summary>
        public void ChangePinsListStateWithoutConditionOnCancel()
        {
            if (isOpen == true)
            {
                HidePanel();
                isOpen = !isOpen;
                tweenManager.ChangePinListState();
            }
        }
        
        public void OpenPanel()
        {
            tweenManager.Open();
            // Registers under number 1 unless already queued, then selects the auto-add toggle via
            // ShowElements.
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 1);
            ShowElements();
        }
        
        public void ShowElements()
        {
            foreach(MapPinListElement element in elements)
            {
                element.gameObject.SetActive(true);
            }
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        /// <summary>
        /// Leaves every row on its normal panel. A row showing normal buttons is switched to track
        /// and straight back. A row showing track buttons is switched once, after which
        /// IsTrackButtonOn is false and the second call is skipped. Each switch also moves
        /// EventSystem selection.
        /// </summary>
        protected void HideBase()
        {
            foreach (MapPinListElement element in elements)
            {
                element.ChangeButtonsPanels();
                if (element.IsTrackButtonOn)
                {
                    element.ChangeButtonsPanels();
                }
            }
            tweenManager.Hide();
        }

        public void HidePanel()
        {
            HideBase();
            GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(this);
            GameControllerSecond.MasterChangePanel.RestoreSelected();
        }

        public bool OnCancel(out bool removeElement)
        {
            // removeElement false keeps the list in the queue here; HidePanel removes it itself
            // when the panel was open.
            removeElement = false;
            ChangePinsListStateWithoutConditionOnCancel();
            return true;
        }

        public void OnCancelForce()
        {
            ChangePinsListStateWithoutConditionOnCancel();
        }

        public bool OnScrollVertical(float value)
        {
            // Moves by half the visible handle size per unit of input. With size 0.4 and value 1,
            // the value rises by 0.2; Unity's Scrollbar clamps the result to 0..1.
            scrollVertical.value += value * (scrollVertical.size / 2);
            return true;
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }

        public GameObject GetFirstSelected()
        {
            return autoAddToggle.gameObject;
        }

        public void AddPinToList(MapPin mapPin)
        {
            MapPinListElement newElement = Instantiate(mapPinListElementTemplate);
            newElement.transform.parent = mapPinListElementParent;
            newElement.transform.localPosition = mapPinListElementTemplate.transform.localPosition;
            newElement.transform.localRotation = mapPinListElementTemplate.transform.localRotation;
            newElement.transform.localScale = mapPinListElementTemplate.transform.localScale;
            newElement.SetInfo(mapPin);
            elements.Add(newElement);
            // The number matches the row's place in elements; for example, the third row gets 2.
            mapPin.PositionInList = elements.Count - 1;

            // Always true after the Add, so the first row is relinked to the toggle on every call.
            if (elements.Count > 0)
            {
                elements[0].Button.SetNavigationUp(autoAddToggle);
                autoAddToggle.SetNavigationDown(elements[0].Button);
            }
            // The new last row links up to the previous row, and that row links down to it. With 3
            // rows, elements[2] links up to elements[1], and elements[1] links down to
            // elements[2].
            if (elements.Count > 1)
            {
                elements[elements.Count - 1].Button.SetNavigationUp(elements[elements.Count - 2].Button);
                elements[elements.Count - 2].Button.SetNavigationDown(elements[elements.Count - 1].Button);
            }
        }

        /// <summary>
        /// index is where the removed row was, so after removal elements[index] is the row that
        /// followed it. With 4 rows and index 1 removed, the old third row becomes elements[1] and
        /// is linked up to elements[0]. Rows 1 and 2 then get positions 1 and 2. Removing the last
        /// row changes no links, and the loop runs zero times.
        /// </summary>
        public void RestoreNavigationAfterRemove(int index)
        {
            if (index <= elements.Count - 1 && index > 0)
            {
                elements[index].Button.SetNavigationUp(elements[index - 1].Button);
                elements[index - 1].Button.SetNavigationDown(elements[index].Button);
            }
            else if (index == 0 && elements.Count > 0)
            {
                // The new first row is tied back to the toggle; on an empty list nothing is
                // linked.
                elements[0].Button.SetNavigationUp(autoAddToggle);
                autoAddToggle.SetNavigationDown(elements[0].Button);
            }
            for (int i = index; i < elements.Count; i++)
            {
                elements[i].SetPositionInList(i);
            }
        }
    }
}
