/*
 * Keeps a greenhouse's atmosphere settings and mirrors them to UI widgets and to the greenhouse's
 * devices. The settings are an oxygen percentage, with carbon as its complement, and a temperature
 * clamped between serialized bounds. Every setter goes through a Normalize method that clamps the
 * value and refreshes the UI. The UI refresh then recomputes oxygen or power usage and pushes any
 * change to the devices in GH.pieceParameters. The Up/Down handlers start a repeating step
 * coroutine, and MouseUp stops it. InstantiateCounters touches GH and all UI references, so they
 * must be assigned before it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UltimateSurvival;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class AtmosphereController : MonoBehaviour 
    {
        public GreenHouse GH;
        /// <summary>
        /// Held in 0–100 by NormalizeOxygen; carbonProcentage is always rewritten as 100 minus this
        /// value.
        /// </summary>
        private int oxygenProcentage;
        private int carbonProcentage;
        /// <summary>
        /// Last oxygen usage sent to the oxygen device, so an unchanged value is not sent again.
        /// </summary>
        private int tmpOxygenUsage;

        [SerializeField]
        private int maxTemperature = 35;
        [SerializeField]
        private int minTemperature = -10;
        private int temperature;
        /// <summary>
        /// Power usage this controller currently contributes to the power device; UpdatePowerUsage
        /// swaps it out for the new value, so the device total must include it.
        /// </summary>
        private int tmpPowerUsage;

        //UI
        public Image wheel;
        public Text oxyText;
        public Text carbonText;
        public Text temperatureText;

        /// <summary>
        /// The one running step coroutine; each Up/Down handler stops the previous one before
        /// starting its own, so only one value changes at a time.
        /// </summary>
        private Coroutine Cor;

        /// <summary>
        /// Resets to 0% oxygen (100% carbon) and the minimum temperature; each setter already
        /// refreshes UI and usage, and both usages are then recomputed once more.
        /// </summary>
        public void InstantiateCounters()
        {
            SetOxygen(0);
            SetTemperature(minTemperature);
            UpdatePowerUsage();
            UpdateOxygenUsage();
        }

        public int GetOxygen()
        {
            return oxygenProcentage;
        }

        public int GetCarbon()
        {
            return carbonProcentage;
        }

        public void SetOxygen(int amount)
        {
            NormalizeOxygen(amount);
        }

        /// <summary>
        /// The float overload takes a fraction rather than a percentage: 0.5f becomes 50%.
        /// </summary>
        public void SetOxygen(float amount)
        {
            NormalizeOxygen(amount);
        }

        public void AddOxygen()
        {
            NormalizeOxygen(oxygenProcentage + 1);
        }

        public void SubOxygen()
        {
            NormalizeOxygen(oxygenProcentage - 1);
        }

        public int GetTemperature()
        {
            return temperature;
        }

        public void SetTemperature(int amount)
        {
            NormalizeTemperature(amount);
        }

        public void AddTemperature()
        {
            NormalizeTemperature(temperature + 1);
        }

        public void SubTemperature()
        {
            NormalizeTemperature(temperature - 1);
        }

        public void OxygenUp()
        {
            if (Cor != null)
                this.StopCoroutine(Cor);
            // Oxygen repeats after an 8-frame delay, temperature after 12.
            Cor = this.StartCoroutine(numberChangingCoroutine(new SetParam(AddOxygen), 8));
        }
        public void OxygenDown()
        {
            if(Cor != null)
                this.StopCoroutine(Cor);
            Cor = this.StartCoroutine(numberChangingCoroutine(new SetParam(SubOxygen), 8));
        }

        public void TemperatureDown()
        {
            if (Cor != null)
                this.StopCoroutine(Cor);
            Cor = this.StartCoroutine(numberChangingCoroutine(new SetParam(SubTemperature), 12));
        }

        public void TemperatureUp()
        {
            if (Cor != null)
                this.StopCoroutine(Cor);
            Cor = this.StartCoroutine(numberChangingCoroutine(new SetParam(AddTemperature), 12));
        }

        public void MouseUp()
        {
            StopCoroutine(Cor);
            Cor = null;
        }

        private void NormalizeOxygen(int amount)
        {
            oxygenProcentage = Mathf.Clamp(amount,0,100);
            carbonProcentage = 100 - oxygenProcentage;

            UpdateAtmosphereUI();
        }

        private void NormalizeOxygen(float amount)
        {
            // Scaled then truncated by the int cast: 0.257f gives 25.7, stored as 25; values below
            // 0 or above 1 clamp to 0 or 100.
            oxygenProcentage = (int)Mathf.Clamp(amount * 100, 0, 100);
            carbonProcentage = 100 - oxygenProcentage;

            UpdateAtmosphereUI();
        }

        private void NormalizeTemperature(int amount)
        {
            temperature = Mathf.Clamp(amount,minTemperature,maxTemperature);
            UpdateTemperatureUI();
        }

        private void UpdateAtmosphereUI()
        {
            UpdateOxygenUsage();
            // fillAmount runs 0–1, so 40% fills the wheel to 0.4.
            wheel.fillAmount = oxygenProcentage / 100.0f; 
            oxyText.text = oxygenProcentage.ToString() + "%";
            carbonText.text = carbonProcentage.ToString() + "%";
        }

        private void UpdateTemperatureUI()
        {
            UpdatePowerUsage();
            temperatureText.text = temperature.ToString();
            // The power panel is refreshed after UpdatePowerUsage may have changed the device's
            // value.
            GH.panelController.UpdateUseOfParameter(SelectedParam.Power);
        }

        private void UpdateOxygenUsage()
        {
            // Integer division: 0–4% gives 0, 37% gives 7, 100% gives 20.
            int oxygenUsage = oxygenProcentage / 5;
            Debug.Log(string.Format("Current oxygen usage: {0}",oxygenUsage));
           
            if (oxygenUsage != tmpOxygenUsage)
            {
                GH.pieceParameters.oxygenDevice.SetValuePerHourDay(oxygenUsage);
                tmpOxygenUsage = oxygenUsage;
            }
        }

        private void UpdatePowerUsage()
        {
            // temperature never drops below minTemperature, so the difference is zero or negative
            // and Abs makes it positive; with min -10 and temperature 14, -24/5 truncates to -4,
            // giving 4.
            int powerUsage = Mathf.Abs((minTemperature - temperature)/5);
            int available = (int)GH.pieceParameters.powerDevice.getHowManyCanGet();
            // If the new usage is more than the device can still supply, nothing changes and
            // tmpPowerUsage keeps the old value, even though the temperature itself was already
            // changed.
            if (powerUsage != tmpPowerUsage && powerUsage <= available)
            {
                // Replaces the old contribution with the new one: device at 10, tmp 2, new 5 gives
                // 13.
                GH.pieceParameters.powerDevice.SetValuePerHourDay(GH.pieceParameters.powerDevice.GetValuePerHourNow() - tmpPowerUsage + powerUsage);
                tmpPowerUsage = powerUsage;
            }
        }

        public delegate void SetParam();

        /// <summary>
        /// Calls setParam at once, then counts idle frames; once the count exceeds delayInFrames it
        /// calls setParam every frame until stopped. With delay 8, the first call is on frame 1 and
        /// repeats begin on frame 11.
        /// </summary>
        protected IEnumerator numberChangingCoroutine(SetParam setParam,int delayInFrames)
        {
            bool firstFrame = true;
            int numberFrames = 0;
            while (true)
            {
                if(firstFrame || numberFrames > delayInFrames)
                {
                    firstFrame = false;
                    setParam();
                }
                else
                    numberFrames++;
                yield return null;
            }
        }

    }
}
