/*
 * Drives the shelf rows of the greenhouse panel, with one row for each of the three slots in
 * GH.shelfs. It follows the same pattern as the incubator panel: each edit is checked and sent to
 * the base-class overload for the shelf picked by activeSegmentIndex. There is no soil handling.
 * GH is assigned by PanelController.Setup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class ShelfsPanel : StatusPanel
    {
        /// <summary>
        /// Redraws one parameter for the first three shelf slots and skips empty ones. GH.shelfs
        /// needs at least three entries.
        /// </summary>
        public void UpdateShelfTextByParameter(SelectedParam selectedParam)
        {
            for (int i = 0; i < 3; i++)
            {
                if (GH.shelfs[i] != null)
                {
                    UpdateTextByContainer(i, GH.shelfs[i], selectedParam);
                }
            }
        }

        /// <summary>
        /// Returns false for an index above 2 or for an empty shelf slot.
        /// </summary>
        public override bool chceckIsExist(int index)
        {
            if (index > 2 || GH.shelfs[index] == null)
            {
                return false;
            }
            return true;
        }

        public override void modifyToTargetValue(string value)
        {
            // Unfinished input such as "", "." or "-" only redraws the row and changes nothing.
            if(value=="" || value == "." || value == "-")
            {
                UpdateTextByContainer(activeSegmentIndex, GH.shelfs[activeSegmentIndex], selectedParam);
                return;
            }

            // A comma or a point is read as the decimal separator, and other text that is not a
            // number shows the stored value again. Two-decimal rounding (1.005f may give 1.0 or
            // 1.01 from float error), floored at 0 and capped at 1000.
            float parsed;
            if (!float.TryParse(value.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed))
            {
                UpdateTextByContainer(activeSegmentIndex, GH.shelfs[activeSegmentIndex], selectedParam);
                return;
            }
            float tmpFloat = Mathf.Round(parsed * 100f) / 100f;
            if(tmpFloat < 0f)
            {
                tmpFloat = 0f;
            }

            // The cap of 1000 applies to water, power and nitrogen. Any other parameter is only
            // floored at 0.
            if (selectedParam == SelectedParam.Water && tmpFloat > 1000f)
            {
                tmpFloat = 1000f;
            }
            else if (selectedParam == SelectedParam.Power && tmpFloat > 1000f)
            {
                tmpFloat = 1000f;
            }
            else if (selectedParam == SelectedParam.Nitrogen && tmpFloat > 1000f)
            {
                tmpFloat = 1000f;
            }
            modifyTargetValue(tmpFloat, GH.shelfs[activeSegmentIndex]);
        }

        /// <summary>
        /// Forwards to the base "need" logic for the active shelf.
        /// </summary>
        public override void modifyToNeedValue()
        {
            modifyToNeedValue(GH.shelfs[activeSegmentIndex]);
        }

        /// <summary>
        /// Sends the value straight on, with none of the clamping done for typed text.
        /// </summary>
        public override void modifyTargetValue(float value)
        {
            modifyTargetValue(value, GH.shelfs[activeSegmentIndex]);
        }

        /// <summary>
        /// The step size and its sign are left entirely to the base overload.
        /// </summary>
        public override void modifyPlusMinus(float value)
        {
            modifyPlusMinus(value, GH.shelfs[activeSegmentIndex]);
        }

        /// <summary>
        /// Lets the controller refresh nitrogen, power and water on the shelf rows.
        /// </summary>
        public override void onScreenLook()
        {
            GH.panelController.updateShelfPanel();
        }
    }
}
