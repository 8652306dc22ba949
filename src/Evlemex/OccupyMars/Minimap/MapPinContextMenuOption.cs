/*
 * One button in the pin context menu. It holds an action type, the pin and two callbacks from
 * MapPinContextMenu, shows a translated label for its action and forwards clicks. A click calls
 * optionClicked with the world position of rightCenterPoint, which the menu passes to any sub-menu
 * it opens. The sub-menus call one of the OptionClickedFromTypeMenu overloads, and all of them
 * feed the second callback.
 */
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinContextMenuOption : Button
    {
        [SerializeField]
        protected RectTransform rectTransform;

        [SerializeField]
        protected TextMeshProUGUI text;

        [SerializeField]
        protected Transform rightCenterPoint;

        protected MapPinContextMenuActionType actionType;
        protected OptionClicked optionClicked;
        protected OptionClickedFromTypeMenuDelegate optionClickedFromTypeMenu;
        protected MapPin inspectedMapPin;

        [SerializeField]
        protected ShowGamepadIconText gamepadIconText;

        /// <summary>
        /// Called on every menu rebuild, so a pooled button can be reassigned to another action and
        /// pin. The gamepad hint is reset and matched to the device PadDetector reports as last
        /// used.
        /// </summary>
        public void SetInfo(MapPinContextMenuActionType actionType, OptionClicked optionClicked, MapPin inspectedMapPin, OptionClickedFromTypeMenuDelegate optionClickedFromTypeMenu)
        {
            this.actionType = actionType;
            this.optionClicked = optionClicked;
            this.inspectedMapPin = inspectedMapPin;
            this.optionClickedFromTypeMenu = optionClickedFromTypeMenu;
            RefreshText();
            gamepadIconText.ResetInitialization();
            gamepadIconText.OnControllerLastUseChange(PadDetector.Instance.GetLastUsedDevice());
        }

        /// <summary>
        /// ADD_TO_LIST shows ToList or FromList depending on whether the pin already has a list
        /// element; MapPinContextMenu calls this again after toggling.
        /// </summary>
        public void RefreshText()
        {
            if (actionType == MapPinContextMenuActionType.REMOVE)
            {
                text.text = Language.Get(KeyTranslation.Remove);
            }
            else if (actionType == MapPinContextMenuActionType.NAME)
            {
                text.text = Language.Get(KeyTranslation.Name);
            }
            else if (actionType == MapPinContextMenuActionType.TRACK)
            {
                text.text = Language.Get(KeyTranslation.Track);
            }
            else if (actionType == MapPinContextMenuActionType.ICON)
            {
                text.text = Language.Get(KeyTranslation.Icon);
            }
            else if (actionType == MapPinContextMenuActionType.ADD_TO_LIST)
            {
                if (!inspectedMapPin.ListElement)
                {
                    text.text = Language.Get(KeyTranslation.ToList);
                }
                else
                {
                    text.text = Language.Get(KeyTranslation.FromList);
                }
            }
        }

        public void OnButtonClick()
        {
            // The count argument is always 0 here; the right-center position anchors any sub-menu
            // that opens.
            optionClicked.Invoke(actionType, 0, rightCenterPoint.position, this);
        }

        /// <summary>
        /// Each overload fills only the argument its sub-menu produces and passes defaults for the
        /// rest: 0, an empty string and TrackButtonColor.NONE.
        /// </summary>
        public virtual void OptionClickedFromTypeMenu(string value)
        {
            optionClickedFromTypeMenu.Invoke(actionType, 0, value, TrackButtonColor.NONE);
        }

        public virtual void OptionClickedFromTypeMenu(MapPinContextIconMenu.IconButton iconButton)
        {
            // The icon button's Id travels as the int value, which MapPinContextMenu hands to
            // MapPin.SetIcon.
            optionClickedFromTypeMenu.Invoke(actionType, iconButton.Id, "", TrackButtonColor.NONE);
        }

        public virtual void OptionClickedFromTypeMenu(TrackButtonColor trackStatus)
        {
            optionClickedFromTypeMenu.Invoke(actionType, 0, "", trackStatus);
        }

        public delegate void OptionClicked(MapPinContextMenuActionType actionType, int count, Vector3 position, MapPinContextMenuOption fromOption);
        public delegate void OptionClickedFromTypeMenuDelegate(MapPinContextMenuActionType actionType, int value, string stringValue, TrackButtonColor trackStatus);
    }

}
