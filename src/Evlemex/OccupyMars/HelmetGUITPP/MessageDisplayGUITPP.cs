/*
 * Message element that writes a string and colors into its text and image, or hands a string to
 * the pop-up animation; subclasses supply the conditions and call SetInfo from Update with the
 * inspector colors.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    [Serializable]
    public class MessageDisplayGUITPP : HelmetGUITPPElement
    {
        [SerializeField]
        protected TextMeshProUGUI text;
        [SerializeField]
        protected Image image;
        [SerializeField]
        protected NewLocationPopUpAnimation newLocationAnim;

        [SerializeField]
        protected Color imageColor;
        [SerializeField]
        protected Color textColor;

        public void SetInfo(string text, Color imageColor, Color textColor)
        {
            this.text.text = text;
            this.text.color = textColor;
            this.image.color = imageColor;
        }

        /// <summary>
        /// Only sets the animation's input text; the text and image fields are not touched.
        /// </summary>
        public void SetInfoMessage(string text)
        {
            this.newLocationAnim.InputText = text;
        }

        public override void Update()
        {
        }
    }
}
