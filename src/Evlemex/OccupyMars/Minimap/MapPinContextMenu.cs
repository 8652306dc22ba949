/*
 * Builds and shows a context menu of actions for one map pin, then carries out the chosen action
 * on the pin and on BaseMap. SetInfo stores the pin and anchor point and rebuilds the option
 * buttons. Open relies on those buttons for its sizing and first selection, so SetInfo must run
 * first. Each option reports a click back to OptionClicked, which either acts at once or opens the
 * name, track or icon sub-menu. That sub-menu's result comes back through
 * OptionClickedFromTypeMenu. While open, the menu sits under keepOnScreenInspectorsRect and is
 * registered with the change-panel queue; Close returns it to its original parent.
 */
using Evlemex;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinContextMenu : MonoBehaviour, IUICancelElement
    {
        [SerializeField]
        protected BaseMap baseMap;
        [SerializeField]
        protected Window window;
        [SerializeField]
        protected RectTransform rectTransform;

        /// <summary>
        /// Pin whose actions are listed; SetInfo sets it, and every action handler reads it.
        /// </summary>
        protected MapPin inspectedMapPin;

        /// <summary>
        /// Size captured in Awake before any resize. Open adds the per-option growth to this value
        /// rather than to the current size, so repeated opens do not accumulate.
        /// </summary>
        protected Vector2 defaultSize;

        [SerializeField]
        protected Vector2 additionalSizePerElement;

        [SerializeField]
        protected MapPinContextMenuOption optionTemplate;

        [SerializeField]
        protected Transform optionsParent;

        /// <summary>
        /// Pooled option buttons whose indices match the pin's action list. They are created when
        /// needed and are only shown or hidden afterwards, never destroyed here.
        /// </summary>
        protected List<MapPinContextMenuOption> menuOptions = new List<MapPinContextMenuOption>();

        /// <summary>
        /// Count of shown options, written by CreateOptions and used by Open to size the menu.
        /// </summary>
        protected int activeOptionsCount;

        [SerializeField]
        protected RectTransform keepOnScreenInspectorsRect;

        /// <summary>
        /// Local anchor position for the menu; SetInfo fixes its z at -0.2.
        /// </summary>
        protected Vector3 startPosition;

        [SerializeField]
        protected MapPinContextIconMenu mapPinContextIconMenu;
        [SerializeField]
        protected MapPinContextNameMenu mapPinContextNameMenu;
        [SerializeField]
        protected MapPinContextTrackMenu mapPinContextTrackMenu;

        protected Transform mainParent;

        /// <summary>
        /// Given to window.Close as its callback, so the menu returns under the parent recorded in
        /// Awake once closing finishes.
        /// </summary>
        public void BackToParent()
        {
            transform.parent = mainParent;
        }

        private void Awake()
        {
            // Recorded once, before Open moves the menu under keepOnScreenInspectorsRect, so
            // BackToParent has a parent to return to.
            mainParent = transform.parent;
            defaultSize = rectTransform.sizeDelta;
        }

        public virtual void Open()
        {
            // Registers with the change-panel queue under number 1. The REMOVE action later
            // removes under 1, and sub-menu results remove under 2.
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, 1);
            // Selects menuOptions[0], so an earlier SetInfo must have created at least one option.
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
            transform.parent = keepOnScreenInspectorsRect.transform;
            transform.SetAsLastSibling();
            transform.localScale = new Vector3(1, 1, 1);
            // Grows the default size once per shown option. For example, default (200,20) with
            // (0,30) per element and 3 options gives (200,110).
            rectTransform.sizeDelta = defaultSize + additionalSizePerElement * activeOptionsCount;
            transform.localRotation = Quaternion.identity;
            transform.localPosition = startPosition;
            transform.localPosition += new Vector3(0, rectTransform.sizeDelta.y / 2, 0);
            // The anchor passed to KeepFullyOnScreen works out to startPosition shifted right by
            // half the width. For a 200x100 menu, start + (0,50) + (100,-50) = start + (100,0).
            // The return value becomes the final local position.
            transform.localPosition = Extensions.KeepFullyOnScreen(rectTransform, keepOnScreenInspectorsRect, transform.localPosition + new Vector3(rectTransform.sizeDelta.x / 2, -rectTransform.sizeDelta.y / 2, 0));
            window.Open();
        }

        public virtual void SetInfo(MapPin mapPin, Vector2 startPosition)
        {
            this.inspectedMapPin = mapPin;
            this.startPosition = new Vector3(startPosition.x, startPosition.y, -0.2f);
            // Rebuilds the options here, which also sets activeOptionsCount for the next Open.
            CreateOptions();
        }

        protected virtual void CreateOptions()
        {
            int cutOptions = 0;

            // cutOptions skips that many leading actions. With 4 actions and cutOptions 1, options
            // 0..2 would show actions 1..3. At 0, every action gets an option.
            for (int i = 0; i < inspectedMapPin.ActionsTypes.Count - cutOptions; i++)
            {
                // A button is instantiated only when the parent has no child yet at this index;
                // existing buttons are reused with new info.
                if (optionsParent.transform.childCount <= i)
                {
                    CreateOption(i);
                }
                menuOptions[i].gameObject.SetActive(true);
                menuOptions[i].SetInfo(inspectedMapPin.ActionsTypes[i + cutOptions], OptionClicked, inspectedMapPin, OptionClickedFromTypeMenu);
            }
            activeOptionsCount = inspectedMapPin.ActionsTypes.Count - cutOptions;

            // Pooled buttons beyond the action count stay in the list but are hidden. For example,
            // with 5 pooled and 3 actions, indices 3 and 4 are hidden.
            if (inspectedMapPin.ActionsTypes.Count - cutOptions < optionsParent.transform.childCount)
            {
                for (int i = inspectedMapPin.ActionsTypes.Count - cutOptions; i < optionsParent.transform.childCount; i++)
                {
                    menuOptions[i].gameObject.SetActive(false);
                }
            }
        }

        protected virtual void CreateOption(int index)
        {
            MapPinContextMenuOption newElement = Instantiate(optionTemplate);
            newElement.transform.SetParent(optionsParent);
            newElement.transform.localScale = Vector3.one;
            newElement.transform.localRotation = optionTemplate.transform.localRotation;
            newElement.transform.localPosition = optionTemplate.transform.localPosition;

            // Explicit navigation chains each new option up to the previous one, and the previous
            // one down to it. Gamepad up/down therefore walks the options in creation order; the
            // first option has no up link.
            newElement.SetNavigationMode(Navigation.Mode.Explicit);

            if (index > 0)
            {
                newElement.SetNavigationUp(menuOptions[index - 1]);
                menuOptions[index - 1].SetNavigationMode(Navigation.Mode.Explicit);
                menuOptions[index - 1].SetNavigationDown(newElement);
            }

            menuOptions.Add(newElement);
        }

        public virtual void Close()
        {
            GameControllerSecond.MasterChangePanel.RestoreSelected();
            window.Close(BackToParent, false);
        }

        public virtual bool OnCancel(out bool removeElement)
        {
            // Tells the queue it may drop this element. The map is selected before closing so that
            // focus goes back to it.
            removeElement = true;
            baseMap.SelectMap();
            OnCancelForce();
            return true;
        }

        public virtual void OnCancelForce()
        {
            Close();
        }

        /// <summary>
        /// Hides all three sub-menus and the window at once, without the parent restore that Close
        /// schedules.
        /// </summary>
        public void InstantClose()
        {
            mapPinContextIconMenu.InstantClose();
            mapPinContextNameMenu.InstantClose();
            mapPinContextTrackMenu.InstantClose();
            window.InstantClose();
        }

        public virtual GameObject GetFirstSelected()
        {
            return menuOptions[0].gameObject;
        }

        public bool OnScrollVertical(float value)
        {
            return true;
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }

        protected virtual void OptionClicked(MapPinContextMenuActionType actionType, int count, Vector3 position, MapPinContextMenuOption fromOption)
        {
            // REMOVE clears the queue entry under number 1 that Open added, deletes the pin
            // through baseMap and hands selection to the map, all without calling Close.
            if (actionType == MapPinContextMenuActionType.REMOVE)
            {
                GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(1);
                baseMap.RemovePin(inspectedMapPin);
                baseMap.SelectMap();
            }
            else if (actionType == MapPinContextMenuActionType.NAME)
            {
                // Turns off PlayerTouchscreen.canChange while the name is edited;
                // MapPinContextNameMenu.ApplyClick turns it back on.
                MonoSingleton<PlayerTouchscreen>.Instance.canChange = false;
                // position is the clicked option's right-center point, which anchors the sub-menu.
                mapPinContextNameMenu.SetInfo(inspectedMapPin, position, fromOption);
                mapPinContextNameMenu.Open();
            }
            else if (actionType == MapPinContextMenuActionType.TRACK)
            {
                mapPinContextTrackMenu.SetInfo(inspectedMapPin, position, fromOption);
                mapPinContextTrackMenu.Open();
            }
            else if (actionType == MapPinContextMenuActionType.ICON)
            {
                mapPinContextIconMenu.SetInfo(inspectedMapPin, position, fromOption);
                mapPinContextIconMenu.Open();
            }
            else if (actionType == MapPinContextMenuActionType.ADD_TO_LIST)
            {
                // Toggles list membership: a pin with no list element is added, and a listed pin's
                // element removes itself and clears the link.
                if (!inspectedMapPin.ListElement)
                {
                    baseMap.AddPinToList(inspectedMapPin);
                }
                else
                {
                    inspectedMapPin.ListElement.RemoveElementFromContextMenu();
                }
                // Refreshes the label so it switches between the to-list and from-list texts.
                fromOption.RefreshText();
            }
        }

        public virtual void OptionClickedFromTypeMenu(MapPinContextMenuActionType actionType, int value, string stringValue, TrackButtonColor trackStatus)
        {
            // Each sub-menu result first removes the queue entry under number 2, and each branch
            // then restores the previous selection.
            GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);
            if (actionType == MapPinContextMenuActionType.NAME)
            {
                inspectedMapPin.TextName = stringValue;
                GameControllerSecond.MasterChangePanel.RestoreSelected();
            }
            else if (actionType == MapPinContextMenuActionType.TRACK)
            {
                if (trackStatus == TrackButtonColor.NONE)
                {
                    baseMap.UntrackPin(inspectedMapPin);
                }
                else
                {
                    // Clears this pin's current tracking and whichever pin holds the chosen color,
                    // then tracks this pin with it. Choosing NONE above only untracks.
                    baseMap.UntrackPin(inspectedMapPin);
                    baseMap.UntrackPin(trackStatus);
                    baseMap.TrackPin(inspectedMapPin, trackStatus);
                }
                GameControllerSecond.MasterChangePanel.RestoreSelected();
            }
            else if (actionType == MapPinContextMenuActionType.ICON)
            {
                inspectedMapPin.SetIcon(value);
                GameControllerSecond.MasterChangePanel.RestoreSelected();
            }
        }
    }
}
