/*
 * Sub-menu for choosing a pin's tracking color. It highlights and preselects the button for the
 * pin's current color, then reports the clicked color back through the option that opened it.
 */
using Evlemex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinContextTrackMenu : MapPinContextBaseTypeMenu
    {
        [SerializeField]
        protected List<TrackButton> trackButtons = new List<TrackButton>();

        [SerializeField]
        protected Color normalColor;

        [SerializeField]
        protected Color actualStatusColor;

        protected override void UpdateValue()
        {
            base.UpdateValue();
            foreach (TrackButton trackButton in trackButtons)
            {
                // Only a button whose color matches the pin's TrackButtonColor gets
                // actualStatusColor; every other button is reset to normalColor.
                if (trackButton.TrackButtonColor == inspectedMapPin.TrackButtonColor)
                {
                    trackButton.SetButtonColor(actualStatusColor);
                }
                else
                {
                    trackButton.SetButtonColor(normalColor);
                }
            }
        }

        public override GameObject GetFirstSelected()
        {
            // Starts selection on the button for the pin's current tracking color.
            return TrackButton.SearchButton(trackButtons, inspectedMapPin.TrackButtonColor).gameObject;
        }

        public void ButtonClick(Button button)
        {
            // Matches the clicked Button to its TrackButton to read the color it stands for.
            mapPinContextMenuOption.OptionClickedFromTypeMenu(TrackButton.SearchButton(trackButtons, button).TrackButtonColor);
        }
    }
}
