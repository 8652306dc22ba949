/*
 * Holds references to an item entry's icon, background, label and a separate status icon.
 * SetIconInStatusPanel copies the entry icon's sprite to the status icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TaskPanel
{
    public class ItemUIReferences : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image background;
        [SerializeField]
        private TextMeshProUGUI text;
        public Image statusIcon;

        public Image Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }
        public Image Background
        {
            get
            {
                return background;
            }
            set
            {
                background = value;
            }
        }
        public TextMeshProUGUI Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Copies the sprite once, at call time; later changes to Icon are not mirrored, and both
        /// statusIcon and icon must be assigned.
        /// </summary>
        public void SetIconInStatusPanel()
        {
            statusIcon.sprite = Icon.sprite;
        }
    }
}
