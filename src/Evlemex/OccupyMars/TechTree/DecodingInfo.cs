/*
 * Shows one pendrive entry in the tech tree decoding view. Init fills in its localized name and
 * its sprite, then clears both counters. SetPendriveQantity and SetPendrvieXP later overwrite the
 * quantity and experience labels whenever the values change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.TechTree
{
    public class DecodingInfo : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text pendriveName;
        [SerializeField]
        private Image pendriveImage;
        [SerializeField]
        private TMP_Text pendrivesQuantity;
        [SerializeField]
        private TMP_Text pendrivesExp;

        public void Init(KeyTranslation pendriveName, Sprite pendriveImage) {
            this.pendriveName.text = Language.Get(pendriveName);
            this.pendriveImage.sprite = pendriveImage;
            ResetValues();
        }

        public void ResetValues() {
            // Both labels get their zero form: "x0", and the localized experience prefix followed
            // by "0".
            pendrivesQuantity.text = "x" + 0.ToString();
            pendrivesExp.text = Language.Get(KeyTranslation.Experience) + 0.ToString();
        }

        public void SetPendriveQantity(int quantity) {
            pendrivesQuantity.text = "x" + quantity.ToString();
        }
        public void SetPendrvieXP(float exp) {
            // "F2" always shows two decimals, so 3.5 appears as the prefix followed by "3.50".
            pendrivesExp.text = Language.Get(KeyTranslation.Experience) + (exp).ToString("F2");
        }
    }
}
