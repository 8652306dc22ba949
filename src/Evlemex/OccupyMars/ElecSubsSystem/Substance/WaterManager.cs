/*
 * Tracks, for oxygen, water and methane, running day and night totals of maximum production and
 * consumption, and the amount currently stored across the network. Each Add/Remove override shifts
 * one total through a ChangeAndGet helper and broadcasts the new value through GameEvents.
 * HourUppdate runs the before-update pass over sources, devices and combo devices, fires
 * afterDevicesBeforeUpdateEvent, then runs the update pass on devices and combo devices.
 * doAfterUndergroundWaterManager runs the after-update passes and finishes with calculateMagazine.
 * calculateMagazine sums stores so that each section is counted once, then raises one
 * magazine-changed event per substance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
    public class WaterManager : BaseElecSubsManager<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>
    {
        /// <summary>
        /// Stored amounts per substance; calculateMagazine resets them to zero and rebuilds them on
        /// every call, so they are only current right after that call.
        /// </summary>
        public float allMagazineWater;
        public float allMagazineOxygen;
        public float allMagazineMethane;

        /// <summary>
        /// Day and night maximum production totals. They change only by the deltas passed to the
        /// Add/Remove produce overrides, so each Add needs a matching Remove with the same value to
        /// return to the earlier total.
        /// </summary>
        public float maxProduceWaterDay;
        public float maxProduceOxygenDay;
        public float maxProduceMethaneDay;
        public float maxProduceWaterNight;
        public float maxProduceOxygenNight;
        public float maxProduceMethaneNight;

        /// <summary>
        /// Day and night maximum consumption totals, kept the same way as the production totals
        /// through the Add/Remove consume overrides.
        /// </summary>
        public float maxConsumeWaterDay;
        public float maxConsumeOxygenDay;
        public float maxConsumeMethaneDay;
        public float maxConsumeWaterNight;
        public float maxConsumeOxygenNight;
        public float maxConsumeMethaneNight;

        public static float allWaterStatus;

        /// <summary>
        /// Units handled alongside the connected sources and devices in every pass. Unlike those,
        /// they are summed in calculateMagazine without the per-section check.
        /// </summary>
        public List<ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>> comboConectedDevices = new List<ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>>();

        /// <summary>
        /// Adds value to the field chosen by substance and returns the new total. Any other
        /// substance type, such as Undef, changes nothing and returns 0, and that 0 is still
        /// broadcast by the caller.
        /// </summary>
        protected float ChangeAndGetMaxProduceDayValue(SubstanceType subsType, float value)
        {
            switch (subsType)
            {
                case SubstanceType.Oxygen:
                    maxProduceOxygenDay += value;
                    return maxProduceOxygenDay;
                case SubstanceType.Water:
                    maxProduceWaterDay += value;
                    return maxProduceWaterDay;
                case SubstanceType.Methane:
                    maxProduceMethaneDay += value;
                    return maxProduceMethaneDay;
            }
            return 0;
        }

        protected float ChangeAndGetMaxProduceNightValue(SubstanceType subsType, float value)
        {
            switch (subsType)
            {
                case SubstanceType.Oxygen:
                    maxProduceOxygenNight += value;
                    return maxProduceOxygenNight;
                case SubstanceType.Water:
                    maxProduceWaterNight += value;
                    return maxProduceWaterNight;
                case SubstanceType.Methane:
                    maxProduceMethaneNight += value;
                    return maxProduceMethaneNight;
            }
            return 0;
        }

        protected float ChangeAndGetMaxConsumeDayValue(SubstanceType subsType, float value)
        {
            switch (subsType)
            {
                case SubstanceType.Oxygen:
                    maxConsumeOxygenDay += value;
                    return maxConsumeOxygenDay;
                case SubstanceType.Water:
                    maxConsumeWaterDay += value;
                    return maxConsumeWaterDay;
                case SubstanceType.Methane:
                    maxConsumeMethaneDay += value;
                    return maxConsumeMethaneDay;
            }
            return 0;
        }

        protected float ChangeAndGetMaxConsumeNightValue(SubstanceType subsType, float value)
        {
            switch (subsType)
            {
                case SubstanceType.Oxygen:
                    maxConsumeOxygenNight += value;
                    return maxConsumeOxygenNight;
                case SubstanceType.Water:
                    maxConsumeWaterNight += value;
                    return maxConsumeWaterNight;
                case SubstanceType.Methane:
                    maxConsumeMethaneNight += value;
                    return maxConsumeMethaneNight;
            }
            return 0;
        }

        public override void AddProduceSubstanceDay(SubstanceType subsType, float value)
        {
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceProducedDay(subsType, ChangeAndGetMaxProduceDayValue(subsType, value));
        }

        /// <summary>
        /// Passes the negated value through the same helper. Example: AddProduceSubstanceDay(Water,
        /// 5) followed by RemoveProduceSubstanceDay(Water, 2) broadcasts 5 and then 3. No lower
        /// bound is applied to the result.
        /// </summary>
        public override void RemoveProduceSubstanceDay(SubstanceType subsType, float value)
        {
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceProducedDay(subsType, ChangeAndGetMaxProduceDayValue(subsType, -value));
        }

        public override void AddProduceSubstanceNight(SubstanceType subsType, float value)
        {
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceProducedNight(subsType, ChangeAndGetMaxProduceNightValue(subsType, value));
        }

        public override void RemoveProduceSubstanceNight(SubstanceType subsType, float value)
        {
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceProducedNight(subsType, ChangeAndGetMaxProduceNightValue(subsType, -value));
        }

        public override void AddConsumeSubstanceDay(SubstanceType subsType, float value)
        {
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceUsageDay(subsType, ChangeAndGetMaxConsumeDayValue(subsType, value));
        }

        public override void RemoveConsumeSubstanceDay(SubstanceType subsType, float value)
        {
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceUsageDay(subsType, ChangeAndGetMaxConsumeDayValue(subsType, -value));
        }

        public override void AddConsumeSubstanceNight(SubstanceType subsType, float value)
        {
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceUsageNight(subsType, ChangeAndGetMaxConsumeNightValue(subsType, value));
        }

        public override void RemoveConsumeSubstanceNight(SubstanceType subsType, float value)
        {
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnChangedMaxSubstanceUsageNight(subsType, ChangeAndGetMaxConsumeNightValue(subsType, -value));
        }

        /// <summary>
        /// Every before-update call, including those on combo devices, finishes before any
        /// updateMethod call, so the updates see the state prepared for the whole network. The
        /// value argument is not read here.
        /// </summary>
        public override void HourUppdate(float value, bool onlyCalculate = false)
        {
            for (int i = 0; i < conectedSources.Count; i++)
                conectedSources[i].doBeforeUpdate(onlyCalculate);


            for (int i = 0; i < conectedDevices.Count; i++)
                conectedDevices[i].doBeforeUpdate(onlyCalculate);

            // Clears the per-hour section flag only for sections reached through connected
            // devices, and only after the devices' before-update pass.
            for (int i = 0; i < conectedDevices.Count; i++)
            {
                var section = conectedDevices[i].getSection();
                if (section)
                    section.wasInsectedInHour = false;
            }

            for (int i = 0; i < comboConectedDevices.Count; i++)
                comboConectedDevices[i].doBeforeUpdate(onlyCalculate);

            // The subscriber event is skipped when only calculating, while the before-update and
            // update passes still run with onlyCalculate passed down.
            if (!onlyCalculate)
                if (afterDevicesBeforeUpdateEvent != null)
                {
                    afterDevicesBeforeUpdateEvent();
                }
            
            for (int i = 0; i < conectedDevices.Count; i++)
                conectedDevices[i].updateMethod(onlyCalculate);

            for (int i = 0; i < comboConectedDevices.Count; i++)
                comboConectedDevices[i].updateMethod(onlyCalculate);
        }

        /// <summary>
        /// Runs after-update on combo devices, then sources, then devices. The magazine is
        /// recomputed last so that it reads stores as they stand after every after-update call.
        /// </summary>
        public void doAfterUndergroundWaterManager()
        {
            for (int i = 0; i < comboConectedDevices.Count; i++)
                comboConectedDevices[i].doAfterUpdate();


            for (int i = 0; i < conectedSources.Count; i++)
                conectedSources[i].doAfterUpdate();


            for (int i = 0; i < conectedDevices.Count; i++)
                conectedDevices[i].doAfterUpdate();

            calculateMagazine();

        }

        /// <summary>
        /// Rebuilds the three stored totals. A unit in a section counts only if it is the first
        /// unit of that section met in the loops. A unit with no section always counts.
        /// </summary>
        public override void calculateMagazine()
        {
            allMagazineWater = 0;
            allMagazineOxygen = 0;
            allMagazineMethane = 0;

            #region SECTION TEST
            // Clears the flag on every device and source section before counting, so the dedupe
            // below does not depend on flags left by HourUppdate.
            for (int i = 0; i < conectedDevices.Count; i++)
            {
                var section = conectedDevices[i].getSection();
                if (section)
                    section.wasInsectedInHour = false;
            }

            for (int i = 0; i < conectedSources.Count; i++)
            {
                var section = conectedSources[i].getSection();
                if (section)
                    section.wasInsectedInHour = false;
            }
            #endregion

            // Example: devices d1 and d2 in section A and d3 with no section. d1 marks A and adds
            // its store, d2 is skipped because A is already marked, and d3 adds its store. The
            // result is store(d1) + store(d3).
            for (int i = 0; i < conectedDevices.Count; i++)
            {
                var section = conectedDevices[i].getSection();
                if (section)
                {
                    if (section.wasInsectedInHour)
                        continue;
                    section.wasInsectedInHour = true;
                }
                switch (conectedDevices[i].getSubstance())
                {
                    case SubstanceType.Oxygen:
                        //OXYGEN: magazine OXYGEN
                        allMagazineOxygen += conectedDevices[i].getActualStore();
                        break;
                    case SubstanceType.Methane:
                        //METHANE: magazine METHANE
                        allMagazineMethane += conectedDevices[i].getActualStore();
                        break;
                    case SubstanceType.Water:
                        //WATER: magazine WATER
                        allMagazineWater += conectedDevices[i].getActualStore();
                        break;
                }
            }

            // Sources run after devices, so a section shared by a device and a source has already
            // been counted through the device, and the source is skipped.
            for (int i = 0; i < conectedSources.Count; i++)
            {
                var section = conectedSources[i].getSection();
                if (section)
                {
                    if (section.wasInsectedInHour)
                        continue;
                    section.wasInsectedInHour = true;
                }
                switch (conectedSources[i].getSubstance())
                {
                    case SubstanceType.Oxygen:
                        //OXYGEN: magazine OXYGEN
                        allMagazineOxygen += conectedSources[i].getActualStore();
                        break;
                    case SubstanceType.Methane:
                        //METHANE: magazine METHANE
                        allMagazineMethane += conectedSources[i].getActualStore();
                        break;
                    case SubstanceType.Water:
                        //WATER: magazine WATER
                        allMagazineWater += conectedSources[i].getActualStore();
                        break;
                }
            }

            // Combo devices are never checked against sections, so each of them adds its store
            // every time.
            for (int i = 0; i < comboConectedDevices.Count; i++)
            {
                switch (comboConectedDevices[i].getSubstance())
                {
                    case SubstanceType.Oxygen:
                        //OXYGEN: magazine OXYGEN
                        allMagazineOxygen += comboConectedDevices[i].getActualStore();
                        break;
                    case SubstanceType.Methane:
                        //METHANE: magazine METHANE
                        allMagazineMethane += comboConectedDevices[i].getActualStore();
                        break;
                    case SubstanceType.Water:
                        //WATER: magazine WATER
                        allMagazineWater += comboConectedDevices[i].getActualStore();
                        break;
                }
            }

            // Raises one event per substance, even when the total is zero.
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnSubstanceMagazineChanged(SubstanceType.Water, allMagazineWater);
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnSubstanceMagazineChanged(SubstanceType.Oxygen, allMagazineOxygen);
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnSubstanceMagazineChanged(SubstanceType.Methane, allMagazineMethane);
        }

        /// <summary>
        /// Invokes updateEvent only when a handler is attached. The value argument is not read.
        /// </summary>
        public override void hourUpdatePanel(float value)
        {

            if (updateEvent != null)
            {
                updateEvent();
            }
        }
    }
}
