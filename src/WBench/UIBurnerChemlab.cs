/*
 * Drives the burner's UI. It shows the temperature with a degree sign, fills the progress bar,
 * fills one of two indicators for being above or below the target, and switches between the
 * postpone and progress views.
 */
using UnityEngine;
using TMPro;
using UltimateSurvival;
using UnityEngine.UI;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class UIBurnerChemlab : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI temperatureText;
        public GameObject postponeView;
        public GameObject processView;
        public Image higherIndicator;
        public Image lowerIndicator;
        public Image progressBar;

        public TextMeshProUGUI TemperatureText=> temperatureText;
        public void UpdateTemperature(int temperature)
        {
            TemperatureText.text = temperature.ToString() + "°";
        }

        public void UpdateProgressBar(float value)
        {
            progressBar.fillAmount = value;
        }

        public void DetermineIndicators(float currentTemperature, float targetTemperature)
        {
            float value = currentTemperature - targetTemperature;
            if(currentTemperature - targetTemperature == 0)
            {
                higherIndicator.fillAmount = 0f;
                lowerIndicator.fillAmount = 0f;
            }

            if(value > 0)
            {
                // Above the target, the lower indicator fills with the distance from it and is
                // full at 22 degrees over. For example, 11 degrees over fills it halfway.
                lowerIndicator.fillAmount = Mathf.Lerp(0f, 1f, (currentTemperature - Values.ChemlabValues.BURNER_TARGET_TEMPERATURE) /22f);
                higherIndicator.fillAmount = 0f;
                return;
            }            
            // When the temperature is not above target, the higher indicator goes from 1 at 40° to
            // 0 at 78°. For example, 59° gives 0.5.
            higherIndicator.fillAmount = Mathf.Lerp(1f, 0f, (currentTemperature - 40f) /38f);
            lowerIndicator.fillAmount = 0f;
        }

        public void ShowPostponeView()
        {
            processView.SetActive(false);
            postponeView.SetActive(true);
        }

        public void ShowProgressView()
        {
            processView.SetActive(true);
            postponeView.SetActive(false);
        }
        public void HideViews()
        {
            processView.SetActive(false);
            postponeView.SetActive(false);
        }
    }
}
