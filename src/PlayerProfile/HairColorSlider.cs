/*
 * Maps a UI slider's whole-number positions onto indices of a serialized list of preset colors:
 * Awake caches the Slider and caps it at the last index, and SetDefaultValue moves it to a given
 * color's index, fetching the Slider itself if called before Awake.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerProfile
{
    [RequireComponent(typeof(Slider))]
    public class HairColorSlider : MonoBehaviour
    {
        [SerializeField] private List<Color> pregenColors;
        [SerializeField] private ProfileEditorUi profileEditorUiComponent;

        [Header("Sliders texts")]
        [SerializeField] private TextMeshProUGUI hairSliderText;

        private Slider ownedSlider;

        public void SetDefaultValue(Color defaultColor)
        {
            if (ownedSlider == null) ownedSlider = GetComponent<Slider>();
            // A color absent from the list yields index -1.
            ownedSlider.value = pregenColors.IndexOf(defaultColor);
        }

        private void Awake()
        {
            ownedSlider = GetComponent<Slider>();

            InitSliderValues();
        }

        private void InitSliderValues()
        {
            ownedSlider.wholeNumbers = true;
            ownedSlider.maxValue = pregenColors.Count - 1;
        }
    }
}
