/*
 * Drives the panel for a battery-backed container that shows one input and one output rate. The
 * output rate is entered as text or stepped in tenths, clamped between zero and the store's
 * maximum, and stored as the BatteryContainer's valuePowerOut. Every change then refreshes both
 * sides through updateInValue.
 */
using DG.Tweening;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerContainerPanel : PowerSwitchPanel
    {
        public TextMeshProUGUI maxPowerText;
        public TextMeshProUGUI currentPowerText;

        public TextMeshProUGUI powerInText;
        public TMP_InputField powerOutText;
        public UnityEvent whenEnableTooLowEnergy;
        public UnityEvent whenDisableTooLowEnergy;

        /// <summary>
        /// While true, updateOutValue leaves the output input field alone so the player's typing is
        /// not overwritten.
        /// </summary>
        private bool powerOutEditing = false;

        public void setPowerOutEditing(bool value)
        {
            powerOutEditing = value;
        }

        /// <summary>
        /// Input device names are not shown on this panel.
        /// </summary>
        public override void setInDeviceTMP(string value, int index)
        {
            return;
        }

        /// <summary>
        /// Only input slot 0 is shown and counted, so allValueInput ends up equal to valueInput[0].
        /// </summary>
        public override void updateInValue()
        {
            elecSubsSwitch.allValueInput = 0;
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds,
                MonoSingleton<SoundManager>.Instance.interfaceClips, 9);
            inputValueTMP[0].text = elecSubsSwitch.valueInput[0].ToString("F1");
            powerInText.text = elecSubsSwitch.valueInput[0].ToString("F1");
            elecSubsSwitch.allValueInput += elecSubsSwitch.valueInput[0];

            updateOutValue();
        }


        public override void updateOutValue()
        {
            {
                // Shows what can actually flow out: the set rate, capped by what is stored. For
                // example, a rate of 5 with 3 stored shows 3.0.
                distributionTMPValue[0].text = Mathf
                                               .Min(((elecSubsSwitch as BatteryContainer).valuePowerOut),
                                                 ((elecSubsSwitch as BatteryContainer).getActualStore())
                                               )
                                               .ToString("F1");

                if (!powerOutEditing)
                {
                    powerOutText.text = (elecSubsSwitch as BatteryContainer).valuePowerOut.ToString("F1");
                }
            }
        }

        public override void setDistrbution(string value)
        {
            // An empty string or a lone dot restores the field to the current rate instead of
            // parsing.
            if (value == "" || value == ".")
            {
                powerOutText.text = (elecSubsSwitch as BatteryContainer).valuePowerOut.ToString("F1");
                return;
            }

            // Rounds to one decimal: "2.46" gives 24.6, then 25, then 2.5.
            float value_do = Mathf.Round(float.Parse(value) * 10) / 10;

            if (value_do < 0)
            {
                value_do = 0;
            }

            if (value_do > (elecSubsSwitch as BatteryContainer).getMaxStore())
            {
                value_do = (elecSubsSwitch as BatteryContainer).getMaxStore();
            }

            setDistrbution(value_do);
        }

        /// <summary>
        /// Clamps again so callers that skip the string path stay within zero and the maximum
        /// store.
        /// </summary>
        public override void setDistrbution(float value)
        {
            if (value < 0)
            {
                value = 0;
            }

            if (value > (elecSubsSwitch as BatteryContainer).getMaxStore())
            {
                value = (elecSubsSwitch as BatteryContainer).getMaxStore();
            }

            (elecSubsSwitch as BatteryContainer).valuePowerOut = value;
            updateInValue();
        }

        public override void setTextOnPanel()
        {
            currentPowerText.text = elecSubsSwitch.getActualStore().ToString("F1");
            maxPowerText.text = elecSubsSwitch.getMaxStore().ToString("F1");
        }

        [ContextMenu("update2")]
        public override void updateAllPanel()
        {
            base.updateAllPanel();
            setTextOnPanel();
        }

        /// <summary>
        /// Each step is a tenth, so a value of 3 raises the rate by 0.3 before clamping.
        /// </summary>
        public override void ModifyPlusMinus(int value)
        {
            setDistrbution((elecSubsSwitch as BatteryContainer).valuePowerOut + ((float) value / 10));
        }


        public override void setCurrentIndex(int newIndex)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds,
                MonoSingleton<SoundManager>.Instance.interfaceClips, 9);
        }

        /// <summary>
        /// The saved state must be a PowerContainerES2 to carry valuePowerOut, which is restored
        /// after the base load and then shown.
        /// </summary>
        public override void onLoad(PowerSwitchES2 fromES2)
        {
            base.onLoad(fromES2);
            (elecSubsSwitch as BatteryContainer).valuePowerOut = (fromES2 as PowerContainerES2).valuePowerOut;
            updateInValue();
        }
    }
}
