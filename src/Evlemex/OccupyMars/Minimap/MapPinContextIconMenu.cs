/*
 * Context sub-menu for choosing a pin's icon. Each IconButton pairs a button with an icon and an
 * id. On open, the button whose id matches the pin's current icon is highlighted and focused. A
 * click maps the pressed button back to its entry and passes it to the calling option.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Minimap
{
    public class MapPinContextIconMenu : MapPinContextBaseTypeMenu
    {
        [SerializeField] protected List<IconButton> iconButtons = new List<IconButton>();
        [SerializeField] protected Color normalColor;
        [SerializeField] protected Color actualStatusColor;

        protected override void UpdateValue()
        {
            base.UpdateValue();
            foreach (MapPinContextIconMenu.IconButton p in iconButtons)
            {
                // Only the matching button gets actualStatusColor; all the others are reset to
                // normalColor, so an older highlight is cleared.
                if (p.Id == inspectedMapPin.IconId)
                {
                    p.SetButtonColor(actualStatusColor);
                }
                else
                {
                    p.SetButtonColor(normalColor);
                }
            }
        }

        public override GameObject GetFirstSelected()
        {
            return IconButton.SearchButton(iconButtons, inspectedMapPin.IconId).gameObject;
        }

        public void ButtonClick(Button button)
        {
            mapPinContextMenuOption.OptionClickedFromTypeMenu(IconButton.SearchButton(iconButtons, button));
        }

        [System.Serializable]
        public class IconButton
        {
            [SerializeField] private Button button;
            [SerializeField] private Sprite icon;
            [SerializeField] private int id;

            public int Id
            {
                get { return id; }
            }

            public Sprite Icon
            {
                get { return icon; }
            }

            public void SetButtonColor(Color newButtonColor)
            {
                // ColorBlock is a struct, so it is copied, changed and assigned back; setting
                // button.colors.normalColor directly would not compile.
                ColorBlock colorBlock = button.colors;
                colorBlock.normalColor = newButtonColor;
                button.colors = colorBlock;
            }

            public static Button SearchButton(List<IconButton> iconButtons, int searchedId)
            {
                foreach (IconButton iconButton in iconButtons)
                {
                    if (iconButton.id == searchedId)
                    {
                        return iconButton.button;
                    }
                }
                // With no match the first button is returned, so an unknown icon id focuses the
                // first entry. An empty list throws here.
                return iconButtons[0].button;
            }

            public static IconButton SearchButton(List<IconButton> iconButtons, Button searched)
            {
                foreach (IconButton iconButton in iconButtons)
                {
                    if (iconButton.button == searched)
                    {
                        return iconButton;
                    }
                }
                // Same fallback: a button not in the list gives the first entry.
                return iconButtons[0];
            }
        }
    }
}
