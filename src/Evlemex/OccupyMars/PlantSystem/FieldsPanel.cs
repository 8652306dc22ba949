/*
 * Drives the field rows of the greenhouse panel, with one row for each of the three slots in
 * GH.fields. It turns typed text, plus/minus steps and "set to need" requests into changes on the
 * field picked by activeSegmentIndex, for the parameter in selectedParam. Soil is handled here in
 * whole units that are moved between the field and the greenhouse store GH.soil. Water, power and
 * nitrogen go to the base-class overloads that take the container. GH has to be assigned before
 * any of these calls, and PanelController.Setup assigns it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class FieldsPanel : StatusPanel
    {
        /// <summary>
        /// Receives the signed soil change for the field, before the field and the store are
        /// updated. A positive value is taken from the store and a negative value is returned to
        /// it.
        /// </summary>
        public delegate void EventHandlerFieldUpdate(int value);
        public EventHandlerFieldUpdate OnSoilFieldUpdate;

        /// <summary>
        /// Redraws one parameter for each of the first three field slots and skips empty ones. The
        /// loop is fixed at 3, so GH.fields needs at least three entries.
        /// </summary>
        public void UpdateFieldTextByParameter(SelectedParam selectedParam)
        {
            for(int i = 0; i < 3; i++)
            {
                if(GH.fields[i] != null)
                { 
                    UpdateTextByContainer(i, GH.fields[i], selectedParam);
                }
            }
        }

        /// <summary>
        /// The soil row is written straight as "0" and "0". Every other parameter uses the base
        /// behaviour.
        /// </summary>
        public override void SetToZeroTextByContainer(int index, BasePlantsContainer field, SelectedParam selectedParam)
        {
            if(selectedParam == SelectedParam.Soil)
            {
                plantsContainerUiSegment[index].SetValues(selectedParam, "0", "0");
                return;
            }
            base.SetToZeroTextByContainer(index, field, selectedParam);
        }

        /// <summary>
        /// Redraws all four rows of one field: water, power, soil, then nitrogen.
        /// </summary>
        public override void UpdateTextByContainerId(int index, BasePlantsContainer container)
        {
            UpdateTextByContainer(index, container, SelectedParam.Water);
            UpdateTextByContainer(index, container, SelectedParam.Power);
            UpdateTextByContainer(index, container, SelectedParam.Soil);
            UpdateTextByContainer(index, container, SelectedParam.Nitrogen);
        }

        public override void SetToZeroTextByContainerId(int index, BasePlantsContainer container)
        {
            SetToZeroTextByContainer(index, container, SelectedParam.Water);
            SetToZeroTextByContainer(index, container, SelectedParam.Power);
            SetToZeroTextByContainer(index, container, SelectedParam.Soil);
            SetToZeroTextByContainer(index, container, SelectedParam.Nitrogen);
        }

        /// <summary>
        /// Returns false for an index above 2 or for an empty slot. Otherwise it returns true.
        /// </summary>
        public override bool chceckIsExist(int index)
        {
            if (index > 2 || GH.fields[index] == null)
            {
                return false;
            }
            return true;
        }

        public override void modifyToTargetValue(string value)
        {
            // An empty box, a lone point or a lone minus is unfinished input. The row is redrawn
            // with the stored value and nothing changes.
            if(value == "" || value == "." || value == "-")
            {
                UpdateTextByContainer(activeSegmentIndex, GH.fields[activeSegmentIndex], selectedParam);
                return;
            }

            // A comma or a point is read as the decimal separator. Other text that is not a number
            // redraws the row.
            float parsed;
            if (!float.TryParse(value.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed))
            {
                UpdateTextByContainer(activeSegmentIndex, GH.fields[activeSegmentIndex], selectedParam);
                return;
            }

            int targetSoil;
            // Soil is cut to a whole number and then clamped in order: raised to plantsCount,
            // lowered to the maximum soil level, then lowered to what the store can cover. For
            // example, with plantsCount 4, max 10, actual 6 and store 2, an input of 12 becomes 10
            // and then 8.
            if (selectedParam == SelectedParam.Soil)
            {
                targetSoil = (int)parsed;
                if(targetSoil < GH.fields[activeSegmentIndex].plantsCount) { targetSoil = GH.fields[activeSegmentIndex].plantsCount; }
                if(targetSoil > GH.fields[activeSegmentIndex].GetMaxSoilLevel()) { targetSoil = GH.fields[activeSegmentIndex].GetMaxSoilLevel(); }
                if(targetSoil-GH.fields[activeSegmentIndex].GetActualSoilLevel() > GH.soil.Get()) { targetSoil = GH.fields[activeSegmentIndex].GetActualSoilLevel()+GH.soil.Get(); }

                // If clamping lands on the current level there is nothing to apply. The row is
                // only redrawn, so the box shows the real value again.
                if (targetSoil != GH.fields[activeSegmentIndex].GetActualSoilLevel())
                {
                    modifyTargetValue(targetSoil);
                }
                else
                {
                    UpdateTextByContainer(activeSegmentIndex, GH.fields[activeSegmentIndex], selectedParam);
                }
                return;
            }

            // Non-soil values are rounded to two decimals and floored at 0. Water, power and
            // nitrogen are capped at 1000, so -3 becomes 0 and 1500 becomes 1000.
            float targetValue = Mathf.Round(parsed * 100f) / 100f;
            if (targetValue < 0f)
            {
                targetValue = 0f;
            }

            if (selectedParam == SelectedParam.Water && targetValue > 1000f)
            {
                targetValue = 1000f;
            }
            else if (selectedParam == SelectedParam.Power && targetValue > 1000f)
            {
                targetValue = 1000f;
            }
            else if (selectedParam == SelectedParam.Nitrogen && targetValue > 1000f)
            {
                targetValue = 1000f;
            }
                modifyTargetValue(targetValue, GH.fields[activeSegmentIndex]);
        }

        /// <summary>
        /// For soil, allSoilNeed goes through the soil path of modifyTargetValue(float). There a
        /// need that breaks any bound is only logged and not applied.
        /// </summary>
        public override void modifyToNeedValue()
        {
            if (selectedParam == SelectedParam.Soil)
            {
                modifyTargetValue(GH.fields[activeSegmentIndex].allSoilNeed);
                return;
            }
            modifyToNeedValue(GH.fields[activeSegmentIndex]);
        }

        /// <summary>
        /// Soil is applied only if the target lies between 0 and the maximum level, is at least
        /// plantsCount, and any increase fits in the store. On success the event fires first, then
        /// the field level is set, the store shifts by the difference, and the visuals and texts
        /// are refreshed. For example, with actual 6, target 8 and store 5, the event gets 2, the
        /// field holds 8 and the store holds 3. A rejected target changes nothing.
        /// </summary>
        public override void modifyTargetValue(float value)
        {
            if (selectedParam == SelectedParam.Soil)
            {
                int actualSoil = GH.fields[activeSegmentIndex].GetActualSoilLevel();
                int targetSoil = (int)value;
                if (targetSoil >= 0 && targetSoil <= GH.fields[activeSegmentIndex].GetMaxSoilLevel() && targetSoil >= GH.fields[activeSegmentIndex].plantsCount && targetSoil-actualSoil <= GH.soil.Get())
                {
                    if (OnSoilFieldUpdate != null)
                    {
                        OnSoilFieldUpdate((targetSoil - actualSoil));
                    }

                    GH.fields[activeSegmentIndex].soil = targetSoil;
                    GH.soil.Set(GH.soil.Get() - (targetSoil - actualSoil));
                    GH.fields[activeSegmentIndex].UpdateSoilLvl();
                    UpdateTextByContainer(activeSegmentIndex, GH.fields[activeSegmentIndex], selectedParam);
                    SetBalanceAmountText(SelectedParam.Soil);
                }
                else
                {
                    Debug.Log("I cant");
                }
                return;
            }
            modifyTargetValue(value, GH.fields[activeSegmentIndex]);
        }

        /// <summary>
        /// A soil step is always one unit. Its direction follows the sign of value, and zero counts
        /// as a step down.
        /// </summary>
        public override void modifyPlusMinus(float value)
        {
            if (selectedParam == SelectedParam.Soil)
            {
                int sign = (value > 0 ? 1 : (-1));
                modifyTargetValue(GH.fields[activeSegmentIndex].GetActualSoilLevel()+sign);
                return;
            }
            modifyPlusMinus(value, GH.fields[activeSegmentIndex]);
        }

        /// <summary>
        /// Lets the controller refresh all four parameters of the field rows.
        /// </summary>
        public override void onScreenLook()
        {
            GH.panelController.updateFieldPanel();
        }
    }
}
