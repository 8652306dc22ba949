/*
 * Drives the incubator rows of the greenhouse panel, with one row for each of the three slots in
 * GH.incubators. Every edit goes to the base-class overload for the incubator picked by
 * activeSegmentIndex, with no soil handling. Typed text is checked and clamped first. Enabling the
 * panel can also close a tutorial step.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class IncubatorsPanel : StatusPanel
    {
        /// <summary>
        /// Runs each time the panel is enabled. It closes the current tutorial quest only when the
        /// tutorial's current id is 34.
        /// </summary>
        public void OnEnable()
        {
            if(TutorialController.Instance.currID == 34) 
            {
                TutorialController.Instance.QuestEnd();
            }
        }
        /// <summary>
        /// Redraws one parameter for the first three incubator slots and skips empty ones.
        /// GH.incubators needs at least three entries.
        /// </summary>
        public void UpdateIncubatorTextByParameter(SelectedParam selectedParam)
        {
            for (int i = 0; i < 3; i++)
            {
                if (GH.incubators[i] != null)
                {
                    UpdateTextByContainer(i, GH.incubators[i], selectedParam);
                }
            }
        }

        /// <summary>
        /// Returns false for an index above 2 or for an empty incubator slot.
        /// </summary>
        public override bool chceckIsExist(int index)
        {
            if(index>2|| GH.incubators[index]==null)
            {
                return false;
            }
            return true;
        }

        public override void modifyToTargetValue(string value)
        {
            // Unfinished input such as "", "." or "-" only redraws the row with the stored value.
            if(value=="" || value == "." || value == "-")
            {
                UpdateTextByContainer(activeSegmentIndex, GH.incubators[activeSegmentIndex], selectedParam);
                return;
            }
            
            // A comma or a point is read as the decimal separator, and other text that is not a
            // number shows the stored value again. Rounds to two decimals (2.345 becomes 2.35),
            // floors at 0 and caps each parameter at 1000.
            float parsed;
            if (!float.TryParse(value.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed))
            {
                UpdateTextByContainer(activeSegmentIndex, GH.incubators[activeSegmentIndex], selectedParam);
                return;
            }
            float targetValue = Mathf.Round(parsed * 100f) / 100f;
            if(targetValue < 0f)
            {
                targetValue = 0f;
            }

            // Water, power and nitrogen each get the same cap of 1000. Any other parameter keeps
            // only the floor of 0.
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
            modifyTargetValue(targetValue, GH.incubators[activeSegmentIndex]);
        }

        /// <summary>
        /// Forwards to the base "need" logic for the active incubator.
        /// </summary>
        public override void modifyToNeedValue()
        {
            modifyToNeedValue(GH.incubators[activeSegmentIndex]);
        }

        /// <summary>
        /// Sends the value on unchanged, with none of the clamping done for typed text.
        /// </summary>
        public override void modifyTargetValue(float value)
        {
            modifyTargetValue(value, GH.incubators[activeSegmentIndex]);
        }

        public override void modifyPlusMinus(float value)
        {
            modifyPlusMinus(value, GH.incubators[activeSegmentIndex]);
        }

        /// <summary>
        /// Lets the controller refresh nitrogen, power and water on the incubator rows.
        /// </summary>
        public override void onScreenLook()
        {
            GH.panelController.updateIncubatorPanel();
        }
    }
}
