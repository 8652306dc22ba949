/*
 * Sends a colour pick from a UI button to the ProfileEditor. The Inspector-set mode decides
 * whether the pick is a hair, eye or skin colour. OnColorChanged is the entry point. Each Change
 * method casts the index to its colour enum and back to int, then forwards that same number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PlayerProfile
{
    public class ColorsButtons : MonoBehaviour
    {
        [SerializeField]
        protected Mode mode;

        [SerializeField]
        private ProfileEditor profileEditorComponent;

        public enum Mode
        {
            HAIR,
            SKIN,
            EYE
        }

        private Color eyesColor;
        public Color EyesColor
        {
            get { return eyesColor; }
            set { eyesColor = value; }
        }

        /// <summary>
        /// A mode value outside the three listed matches no branch, so nothing is forwarded.
        /// </summary>
        public void OnColorChanged(int colorIndex)
        {
            if (mode == Mode.HAIR)
            {
                this.HairChange(colorIndex);
            }
            else if (mode == Mode.EYE)
            {
                this.EyeChange(colorIndex);
            }
            else if (mode == Mode.SKIN)
            {
                this.SkinChange(colorIndex);
            }
        }

        public void HairChange(int colorIndex)
        {
            // The enum cast does not validate the index: a number with no matching HairColors
            // member still reaches ChangeHairColor unchanged.
            HairColors newColor = (HairColors)colorIndex;
            profileEditorComponent.ChangeHairColor((int)newColor);
        }

        public void EyeChange(int colorIndex)
        {
            EyeColors newColor = (EyeColors)colorIndex;
            profileEditorComponent.ChangeEyeColor((int)newColor);
        }

        public void SkinChange(int colorIndex)
        {
            SkinColors newColor = (SkinColors)colorIndex;
            profileEditorComponent.ChangeSkinColor((int)newColor);
        }
    }
}
