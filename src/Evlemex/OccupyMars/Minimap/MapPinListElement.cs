/*
 * One row in the pins list panel. It mirrors a MapPin's icon, tint and name, and offers actions:
 * focusing the camera, changing tracking color, and removal. SetInfo ties row and pin together
 * through MapPin.ListElement. The three removal methods undo that link to different degrees while
 * keeping MapPinsList.Elements and its navigation chain in order. The row shows either its normal
 * buttons or its track buttons. ChangeButtonsPanels switches between them, and OnCancel falls back
 * from the track panel to the normal one.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using TMPro;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinListElement : MonoBehaviour, IUICancelElement
    {
        [SerializeField]
        protected TextMeshProUGUI name;

        [SerializeField]
        protected Image image;

        [SerializeField]
        protected MapPin mapPin;

        [SerializeField]
        protected Button button;

        [SerializeField]
        protected MapPinsList mapPinsList;

        [SerializeField]
        protected Button firstSelected;

        [Header("Button Panels")]
        [SerializeField]
        private GameObject trackButtonsPanel;
        [SerializeField]
        private GameObject normalButtonsPanel;
        /// <summary>
        /// True while the track panel is shown; only ChangeButtonsPanels changes it.
        /// </summary>
        [SerializeField]
        protected bool isTrackButtonsOn;

        [SerializeField]
        protected List<TrackButton> trackButtons = new List<TrackButton>();

        public bool IsTrackButtonOn
        {
            get
            {
                return isTrackButtonsOn;
            }
        }

        public Button Button
        {
            get
            {
                return button;
            }
        }

        public void SetInfo(MapPin mapPin)
        {
            this.mapPin = mapPin;
            image.sprite = mapPin.Sprite.sprite;
            image.color = mapPin.Sprite.color;
            name.text = mapPin.TextName;
            // Back link that MapPinContextMenu and MapPinContextMenuOption test to tell whether
            // the pin is already listed.
            mapPin.ListElement = this;
        }

        /// <summary>
        /// Refreshes the shown sprite, tint and name from the pin without touching the back link.
        /// </summary>
        public void UpdateInfo()
        {
            image.sprite = mapPin.Sprite.sprite;
            image.color = mapPin.Sprite.color;
            name.text = mapPin.TextName;
        }

        public void TrackButtonClick(Button button)
        {
            // Registers under number 2 only if this row is not already queued, so repeated track
            // clicks do not stack entries.
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 2);
            TrackButtonColor trackButtonColor = TrackButton.SearchButton(trackButtons, button).TrackButtonColor;
            if (trackButtonColor == TrackButtonColor.NONE)
            {
                mapPinsList.BaseMap.UntrackPin(mapPin);
            }
            else
            {
                // Clears this pin's tracking and whichever pin holds the chosen color before
                // tracking, the same sequence MapPinContextMenu uses. NONE only untracks.
                mapPinsList.BaseMap.UntrackPin(mapPin);
                mapPinsList.BaseMap.UntrackPin(trackButtonColor);
                mapPinsList.BaseMap.TrackPin(mapPin, trackButtonColor);
            }
        }

        /// <summary>
        /// Drops the row without clearing mapPin.ListElement or touching the pin. The index is read
        /// before removal so RestoreNavigationAfterRemove can relink the rows around the gap.
        /// </summary>
        public void RemoveElementFromDestroyPin()
        {
            int index = mapPinsList.Elements.IndexOf(this);
            mapPinsList.Elements.Remove(this);
            GameObject.Destroy(this.gameObject);
            mapPinsList.RestoreNavigationAfterRemove(index);
        }

        /// <summary>
        /// Unlinks the pin and drops the row but leaves the pin on the map; the context menu's
        /// ADD_TO_LIST calls this for a listed pin.
        /// </summary>
        public void RemoveElementFromContextMenu()
        {
            int index = mapPinsList.Elements.IndexOf(this);
            mapPin.ListElement = null;
            mapPinsList.Elements.Remove(this);
            GameObject.Destroy(this.gameObject);
            mapPinsList.RestoreNavigationAfterRemove(index);
        }

        /// <summary>
        /// Deletes both row and pin. The queue entry under number 2 is removed and selection
        /// restored before BaseMap removes the pin.
        /// </summary>
        public void RemoveElement()
        {
            int index = mapPinsList.Elements.IndexOf(this);
            mapPin.ListElement = null;
            mapPinsList.Elements.Remove(this);
            GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);
            GameControllerSecond.MasterChangePanel.RestoreSelected();
            mapPinsList.BaseMap.RemovePin(mapPin);
            GameObject.Destroy(this.gameObject);
            
            // When the last row goes, the panel is toggled without the non-empty check that
            // ChangePinsListState applies, and the list itself leaves the queue.
            if (mapPinsList.Elements.Count == 0)
            {
                mapPinsList.ChangePinsListStateWithoutCondition();
                GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(mapPinsList);
                GameControllerSecond.MasterChangePanel.RestoreSelected();
            }

            mapPinsList.RestoreNavigationAfterRemove(index);
        }

        public void GoToElement()
        {
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 2);
            // Focuses the camera on the pin's parent transform, not on the pin.
            mapPinsList.BaseMap.FocusCameraOnTarget(mapPin.transform.parent);
        }

        public void MainButtonClick()
        {
            // Unlike GoToElement and TrackButtonClick, this adds the entry even if one already
            // exists, then moves selection to the row's first button.
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, 2);
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        public void SetPositionInList(int value)
        {
            mapPin.PositionInList = value;
        }

        #region MasterControl/UI
        /// <summary>
        /// Closes the track panel if it is shown, then puts selection back on the row's main
        /// button; removeElement true lets the queue drop the row.
        /// </summary>
        public bool OnCancel(out bool removeElement)
        {
            removeElement = true;
            if (isTrackButtonsOn)
            {
                ChangeButtonsPanels();
            }
            EventSystem.current.SetSelectedGameObject(button.gameObject);
            return true;
        }

        public void OnCancelForce()
        {
            
        }

        public bool OnScrollVertical(float value)
        {
            return false;
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }

        public GameObject GetFirstSelected()
        {
            return firstSelected.gameObject;
        }

        public void ChangeButtonsPanels()
        {
            if (isTrackButtonsOn)
            {
                trackButtonsPanel.SetActive(false);
                normalButtonsPanel.SetActive(true);
                EventSystem.current.SetSelectedGameObject(GetFirstSelected());
            }
            else
            {
                trackButtonsPanel.SetActive(true);
                normalButtonsPanel.SetActive(false);
                // Selection moves to the track panel's first child.
                EventSystem.current.SetSelectedGameObject(trackButtonsPanel.transform.GetChild(0).gameObject);
            }
            // The flag flips after the panels change, so the branch above reads the state being
            // left.
            isTrackButtonsOn = !isTrackButtonsOn;
        }
        #endregion
    }
}
