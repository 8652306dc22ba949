/*
 * Extends the hub building panel with Nitrogen and Soil parameters for dome containers. Soil is
 * handled as whole units that move between the building's shared soil pool and the active
 * container: raising a container's soil draws from the pool, and lowering it returns the
 * difference. Typed, plus/minus and "need" requests all end in `modifyTargetValue`, which
 * validates the range and the pool balance and then refreshes the container, its earth height and
 * the texts. Power edits also feed the difference into the building's night power consumption.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.PlantSystem
{
    /// <summary>
    /// Encapsulates all logic connected with basic Dome UI
    /// </summary>
    public class DomePanel : HubBuildingPanel
    {
        public override void onScreenLook()
        {
            base.onScreenLook();
            // Nitrogen and Soil are refreshed after the base has refreshed its own parameters.
            UpdateContainerTextByParameter(SelectedParam.Nitrogen);
            UpdateContainerTextByParameter(SelectedParam.Soil);
        }

        public override void UpdateTextByContainerId(int index, BasePlantsContainer container)
        {
            base.UpdateTextByContainerId(index, container);
            UpdateTextByContainer(index, container, SelectedParam.Nitrogen);
            UpdateTextByContainer(index, container, SelectedParam.Soil);
        }

        public override void SetToZeroTextByContainerId(int index, BasePlantsContainer container)
        {
            base.SetToZeroTextByContainerId(index, container);
            SetToZeroTextByContainer(index, container, SelectedParam.Nitrogen);
            SetToZeroTextByContainer(index, container, SelectedParam.Soil);
        }

        public override void SetToZeroTextByContainer(int index, BasePlantsContainer container, SelectedParam selectedParam)
        {
            if (selectedParam == SelectedParam.Soil)
            {
                // Soil shows two plain "0" values rather than going through the base zero
                // formatting.
                plantsContainerUiSegment[index].SetValues(selectedParam, "0", "0");
            }
            else
            {
                base.SetToZeroTextByContainer(index, container, selectedParam);
            }
        }

        public override void updateAllPanel()
        {
            // The dome balances are written before the base refreshes the rest of the panel.
            SetBalanceAmountText(SelectedParam.Nitrogen);
            SetBalanceAmountText(SelectedParam.Soil);
            base.updateAllPanel();
        }

        protected override void ModifyTargetValuePower(float value, BasePlantsContainer container)
        {
            //remove old value and we will add new later

            float lastPowerValue = container.power;

            // Only 0 to 1000 is accepted. Out-of-range values leave the power unchanged and only
            // log.
            if (value >= 0 && value <= 1000)
            {
                container.power = value;

                // `allPowerGet` is one sixth of the stored power, as in `DomeField`.
                container.allPowerGet = container.power / 6f;
                // Only the difference is added, so the night consumption moves from the old value
                // to the new one. For example, going from 200 to 300 adds 100.
                GetBuildingWithPlants().PowerDevice.AddValuePerHourNight(value - lastPowerValue);
                GetBuildingWithPlants().PowerDevice.getSection().Recalculate();


                CallOnValueChange(SelectedParam.Power, container.power, container.allPowerNeed);
                UpdateTextByContainer(activeSegmentIndex, container, selectedParam);
                SetBalanceAmountText(SelectedParam.Power);
            }
            else
            {
                Debug.Log("I cant");
            }
        }

        public override void modifyToTargetValue(string value)
        {
            // Incomplete input such as an empty box, a lone dot or a lone minus restores the
            // displayed value instead of parsing.
            if (value == "" || value == "." || value == "-")
            {
                UpdateTextByContainer(activeSegmentIndex, hubBuilding.incubatorsAndShelfs[activeSegmentIndex], selectedParam);
                return;
            }

            if (selectedParam == SelectedParam.Soil)
            {
                float parsed;
                // A comma is treated as the decimal separator and the invariant culture is used,
                // so "4,7" parses as 4.7. Unparsable text restores the display.
                if (!float.TryParse(value.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed))
                {
                    UpdateTextByContainer(activeSegmentIndex, hubBuilding.incubatorsAndShelfs[activeSegmentIndex], selectedParam);
                    return;
                }
                // Truncated toward zero, so 4.7 becomes 4.
                int targetSoil = (int)parsed;

                // The target is clamped in three steps: at least one soil per plant, at most the
                // container maximum, and no more than the current soil plus what the pool holds.
                // For example, with soil 5, pool 3, max 20 and input 12, the target becomes 8.
                if (targetSoil < hubBuilding.incubatorsAndShelfs[activeSegmentIndex].plantsCount)
                {
                    targetSoil = hubBuilding.incubatorsAndShelfs[activeSegmentIndex].plantsCount;
                }
                if (targetSoil > hubBuilding.incubatorsAndShelfs[activeSegmentIndex].GetMaxSoilLevel())
                {
                    targetSoil = hubBuilding.incubatorsAndShelfs[activeSegmentIndex].GetMaxSoilLevel();
                }
                if (targetSoil - hubBuilding.incubatorsAndShelfs[activeSegmentIndex].GetActualSoilLevel() > GetBuildingWithPlants().Soil.Get())
                {
                    targetSoil = hubBuilding.incubatorsAndShelfs[activeSegmentIndex].GetActualSoilLevel() + GetBuildingWithPlants().Soil.Get();
                }

                // An unchanged value only redraws the text.
                if (targetSoil != hubBuilding.incubatorsAndShelfs[activeSegmentIndex].GetActualSoilLevel())
                    modifyTargetValue(targetSoil);
                else
                {
                    UpdateTextByContainer(activeSegmentIndex, hubBuilding.incubatorsAndShelfs[activeSegmentIndex], selectedParam);
                }

                return;
            }

            base.modifyToTargetValue(value);
        }

        public override void modifyToNeedValue()
        {
            if (selectedParam == SelectedParam.Soil)
            {
                // Requests exactly `allSoilNeed`. If the pool cannot cover it, `modifyTargetValue`
                // only logs and nothing changes.
                modifyTargetValue(hubBuilding.incubatorsAndShelfs[activeSegmentIndex].allSoilNeed);
            }
            else
            {
                base.modifyToNeedValue(hubBuilding.incubatorsAndShelfs[activeSegmentIndex]);
            }
        }

        public override void modifyTargetValue(float value)
        {
            if (selectedParam == SelectedParam.Soil)
            {
                int lastEarthValue = hubBuilding.incubatorsAndShelfs[activeSegmentIndex].GetActualSoilLevel();
                int intValue = (int)value;

                // The value must lie between `plantsCount` and the maximum. The next check then
                // requires the increase to fit in the pool; a decrease always passes.
                if (intValue >= 0 && intValue <= hubBuilding.incubatorsAndShelfs[activeSegmentIndex].GetMaxSoilLevel() && intValue >= hubBuilding.incubatorsAndShelfs[activeSegmentIndex].plantsCount)
                {
                    if (intValue - lastEarthValue <= GetBuildingWithPlants().Soil.Get())
                    {
                        hubBuilding.incubatorsAndShelfs[activeSegmentIndex].soil = intValue;

                        // Subtracts the signed change, so lowering soil from 8 to 6 returns 2
                        // units to the pool.
                        GetBuildingWithPlants().Soil.Set(GetBuildingWithPlants().Soil.Get() - (intValue - lastEarthValue));

                        // Moves the earth mesh before the texts are refreshed.
                        hubBuilding.incubatorsAndShelfs[activeSegmentIndex].UpdateSoilLvl();

                        UpdateTextByContainer(activeSegmentIndex, hubBuilding.incubatorsAndShelfs[activeSegmentIndex], selectedParam);
                        SetBalanceAmountText(SelectedParam.Soil);
                    }
                    else
                    {
                        Debug.Log("I cant");
                    }
                }
                else
                {
                    Debug.Log("I cant");
                }

                return;
            }

            base.modifyTargetValue(value, hubBuilding.incubatorsAndShelfs[activeSegmentIndex]);
        }

        public override void modifyPlusMinus(float value)
        {
            if (selectedParam == SelectedParam.Soil)
            {
                // Each press moves soil by exactly one unit whatever the magnitude; zero counts as
                // a decrease.
                int change = value > 0 ? 1 : -1;
                modifyTargetValue(hubBuilding.incubatorsAndShelfs[activeSegmentIndex].GetActualSoilLevel() + change);
            }
            else
            {
                base.modifyPlusMinus(value, hubBuilding.incubatorsAndShelfs[activeSegmentIndex]);
            }
        }
    }
}
