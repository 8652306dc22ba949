/*
 * Tracks the power network's day and night production and consumption totals, and runs the hourly
 * update for everything connected to it. Each Add/Remove override changes one running total and
 * broadcasts the new value through GameEvents. The totals stay correct only if every add is later
 * matched by a remove of the same value. HourUppdate points the registered solar panels at the sun
 * and decides whether energy can be produced this hour. It then calls the sources' before-hook,
 * each device's update and the sources' after-hook, and finally sums the battery stores in
 * calculateMagazine. With onlyCalculate set, the same pass runs without touching the production
 * flags, the wind or the post-reset event.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerManager:BaseElecSubsManager<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer>
    {
        public float calculatedAngle;
        public float calculatedAngleX;
        private bool canSwitch = true;
        private bool switchSides;
        public float allEnergyStatus;
        public bool canProduceEnergy = true;
        /// <summary>
        /// Holds the value canProduceEnergy had before the latest full hourly update, so a change
        /// between day and night or into a sand storm can be detected by comparing the two.
        /// </summary>
        public bool canProduceEnergyLastUpdate = true;
        /// <summary>
        /// Set true only for a full (not onlyCalculate) HourUppdate and cleared at the end of every
        /// HourUppdate.
        /// </summary>
        public bool calculating;
        /// <summary>
        /// Sum of getActualStore over connected BatteryContainer sources, rebuilt from zero by
        /// calculateMagazine.
        /// </summary>
        public float allMagazinePower;

        /// <summary>
        /// Running sums that start at zero and change only through the Add/Remove overrides below.
        /// The subsType argument is ignored and every event is raised for SubstanceType.Power.
        /// </summary>
        public float maxProducePowerDay;
        public float maxProducePowerNight;
        public float maxConsumePowerDay;
        public float maxConsumePowerNight;

        /// <summary>
        /// Panels rotated on every hourly update to the angle from CalculateSolarPanelAngle.
        /// </summary>
        public List<PanelRotation> objectToRotate = new List<PanelRotation>();

        public override void AddProduceSubstanceDay(SubstanceType subsType, float value)
        {
            maxProducePowerDay += value;
            MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceProducedDay(SubstanceType.Power, maxProducePowerDay);
        }

        public override void RemoveProduceSubstanceDay(SubstanceType subsType, float value)
        {
            maxProducePowerDay -= value;
            MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceProducedDay(SubstanceType.Power, maxProducePowerDay);
        }

        public override void AddProduceSubstanceNight(SubstanceType subsType, float value)
        {
            maxProducePowerNight += value;
            MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceProducedNight(SubstanceType.Power, maxProducePowerNight);
        }

        public override void RemoveProduceSubstanceNight(SubstanceType subsType, float value)
        {
            maxProducePowerNight -= value;
            MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceProducedNight(SubstanceType.Power, maxProducePowerNight);
        }

        public override void AddConsumeSubstanceDay(SubstanceType subsType, float value)
        {
            maxConsumePowerDay += value;
            MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceUsageDay(SubstanceType.Power, maxConsumePowerDay);
        }

        public override void RemoveConsumeSubstanceDay(SubstanceType subsType, float value)
        {
            maxConsumePowerDay -= value;
            MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceUsageDay(SubstanceType.Power, maxConsumePowerDay);
        }

        public override void AddConsumeSubstanceNight(SubstanceType subsType, float value)
        {
            maxConsumePowerNight += value;
            MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceUsageNight(SubstanceType.Power, maxConsumePowerNight);
        }

        public override void RemoveConsumeSubstanceNight(SubstanceType subsType, float value)
        {
            maxConsumePowerNight -= value;
            MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceUsageNight(SubstanceType.Power, maxConsumePowerNight);
        }
        /// <summary>
        /// Returns (elevation, heading): x is 70 minus the sun's X Euler angle, taken modulo 360
        /// and clamped to 25..60; y is the sun's Y Euler angle. Example: sun x 30 gives 40; sun x
        /// 80 gives -10, clamped to 25; sun x 350 gives -280 (the C# remainder keeps the sign),
        /// clamped to 25. Without a sun transform it logs a warning and returns zero.
        /// </summary>
        public Vector2 CalculateSolarPanelAngle()
        {
            var sunTransform = MainTimeControler.SunTransform;
            if (sunTransform)
            {
                var angleY = sunTransform.rotation.eulerAngles.y;
                return new Vector2(Mathf.Clamp((70 - sunTransform.rotation.eulerAngles.x) % 360, 25, 60), angleY);
            }
            else
                Debug.LogWarning("No SunTransform in MainTimeController!");
            return Vector2.zero;
        }

        public override void HourUppdate(float value, bool onlyCalculate = false)
        {
            if (!onlyCalculate)
                calculating = true;
            Vector2 angle = CalculateSolarPanelAngle();
            for (int i = 0; i < objectToRotate.Count; i++)
            {
                // SetRotation takes the heading first, then the elevation.
                objectToRotate[i].SetRotation(angle.y, angle.x);
            }

            if (!onlyCalculate)
            {
                // The previous flag is saved before it is recomputed, so both values are available
                // after the update.
                canProduceEnergyLastUpdate = canProduceEnergy;
                // Production is allowed only during the day and when the current weather event is
                // not a sand storm.
                if (MainTimeControler.isDay() && MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent != Evlemex.DevConsole.WeatherType.SAND_STORM)
                {
                    canProduceEnergy = true;
                } else
                {
                    canProduceEnergy = false;
                }
            }

            if (MonoSingleton<WindManager>.Instance != null)
            {
                if (!onlyCalculate)
                    MonoSingleton<WindManager>.Instance.UpdateWind();
            }

            // Order matters: sources prepare first, section flags are cleared, the event fires,
            // devices update, then sources finish and the battery total reflects the result.
            for (int i = 0; i < conectedSources.Count; i++)
            {
                conectedSources[i].doBeforeUpdate(onlyCalculate);
            }

            // Clears wasInsectedInHour on each device's section before any device updates, so
            // every section starts the hour unflagged.
            for (int i = 0; i < conectedDevices.Count; i++)
            {
                SingleSectionManager section = conectedDevices[i].getSection();
                if (section)
                    section.wasInsectedInHour = false;
            }
            // Fires only on a full update, after all section flags are cleared and before any
            // device updates.
            if (!onlyCalculate && afterDevicesBeforeUpdateEvent != null)
                afterDevicesBeforeUpdateEvent.Invoke();
            for (int i = 0; i < conectedDevices.Count; i++)
            {
                conectedDevices[i].updateMethod(onlyCalculate);
            }

            for (int i = 0; i < conectedSources.Count; i++)
            {
                conectedSources[i].doAfterUpdate(onlyCalculate);
            }

            // Runs in onlyCalculate mode too, so the battery total and its event are always
            // refreshed.
            calculateMagazine();

            calculating = false;
        }
        /// <summary>
        /// Only sources that are BatteryContainer count. The event is raised on every call, even
        /// when the sum is unchanged.
        /// </summary>
        public override void calculateMagazine()
        {
            allMagazinePower = 0;
            for (int i = 0; i < conectedSources.Count; i++)
            {
                if (conectedSources[i] is BatteryContainer)
                {
                    allMagazinePower += conectedSources[i].getActualStore();
                }
            }
            MonoSingleton<GameEvents>.Instance.CallOnSubstanceMagazineChanged(SubstanceType.Power, allMagazinePower);
        }

        /// <summary>
        /// The value argument is ignored; this only invokes updateEvent when it has listeners.
        /// </summary>
        public override void hourUpdatePanel(float value)
        {
            if (updateEvent != null)
                updateEvent.Invoke();
        }
    }

}
