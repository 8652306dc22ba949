/*
 * Pairs a UI Button with a TrackButtonColor. It can recolour the button's normal state and find
 * one member of a list by the other. Both lookups return the first match and fall back to the
 * list's first element when none matches, so an empty list throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    [Serializable]
    public class TrackButton
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private TrackButtonColor trackButtonColor;

        public TrackButtonColor TrackButtonColor
        {
            get { return trackButtonColor; }
        }

        public Button Button
        {
            get { return button; }
        }

        /// <summary>
        /// ColorBlock is a struct, so it is copied, edited and assigned back. Only the normal
        /// colour changes.
        /// </summary>
        public void SetButtonColor(Color newButtonColor)
        {
            ColorBlock newColors;
            newColors = button.colors;
            newColors.normalColor = newButtonColor;

            button.colors = newColors;
        }

        /// <summary>
        /// When no entry has the searched colour, the first entry's button is returned rather than
        /// null.
        /// </summary>
        public static Button SearchButton(List<TrackButton> trackButtons, TrackButtonColor searched)
        {
            foreach (TrackButton item in trackButtons)
            {
                if (item.trackButtonColor == searched)
                {
                    return item.button;
                }
            }

            return trackButtons[0].button;
        }

        /// <summary>
        /// The lookup is by button reference. When no button matches, the first entry is returned
        /// rather than null.
        /// </summary>
        public static TrackButton SearchButton(List<TrackButton> trackButtons, Button searched)
        {
            foreach (TrackButton item in trackButtons)
            {
                if (item.button == searched)
                {
                    return item;
                }
            }

            return trackButtons[0];
        }
    }
}
