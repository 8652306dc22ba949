/*
 * Extends the vehicle dashboard with jet widgets. The jet slider is shown while the jet is
 * installed. Temperature fills the slider and the percentage text, clamped to 0..1, so 0.73 shows
 * 73%. The overheat icon reuses the active and inactive sprite swap.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace UnityStandardAssets.Vehicles.Car
{
    public class QuadScreenController : BaseVehicleScreenController, IQuadParams
    {
        public GameObject jetSliderGameObject;
        public Image jetSlider;
        public Image overheatIcon;
        public TextMeshProUGUI jetLevelValueText;

        public void OnJetActivate(bool isActivated)
        {
            jetSliderGameObject.SetActive(isActivated);
        }

        public void OnJetTemperatureChange(float value)
        {
            jetSlider.fillAmount = Mathf.Clamp01(value);
            jetLevelValueText.text = Mathf.Clamp((int)(value * 100), 0, 100).ToString() + "%";
        }

        public void OnOverheat(bool isOverheaten)
        {
            OnButtonChange(isOverheaten, overheatIcon);
        }
    }
}
