/*
 * Requirement row for the building UI whose text elements are looked up by the fixed names
 * declared below. Any element the row lacks is skipped without error, so a row may have only some
 * of these columns. It fills the requirement or value columns, and it tweens the Available column
 * separately from the rest.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingsUI
{
    public class BuildingRequiredPanelRow : RequiredPanelRow
    {
        public const string usedName = "Used";
        public const string requiredName = "Required";
        public const string availableName = "Available";
        public const string nameName = "Name";
        public const string valueName = "Value";

        public void SetInfo(Sprite icon, string nameText, string requiredText, string availableText = null, string usedText = null)
        {
            this.icon.sprite = icon;
            var element = GetElement(requiredName);
            if (element != null)
            {
                element.Text.text = requiredText;
            }
            var nameElement = GetElement(nameName);
            if (nameElement != null)
                nameElement.Text.text = nameText;
            var avaiableElement = GetElement(availableName);
            if (avaiableElement != null)
                avaiableElement.Text.text = availableText;
            // A null availableText still overwrites the Available text, whereas a null usedText
            // leaves Used untouched.
            if (usedText != null)
            {
                var usedElement = GetElement(usedName);
                if (usedElement != null)
                    usedElement.Text.text = usedText;
            }
        }

        public void SetInfoRoverWelder(Sprite icon, string nameText,string valueText)
        {
            this.icon.sprite = icon;
            var element = GetElement(valueName);
            if (element != null)
            {
                element.Text.text = valueText;
            }
            var nameElement = GetElement(nameName);
            if (nameElement != null)
                nameElement.Text.text = nameText;
        }

        public void SetActiveUsed(bool shouldBeActive)
        {
            SetActiveElement(shouldBeActive, usedName);
        }

        public void DoColorAvaiable(Color color, float duration)
        {
            DoColorElement(color, duration,availableName);
        }

        public void DoColorWithoutAvaiable(Color color, float duration)
        {
            // Tweens every element except Available, which DoColorAvaiable colors on its own.
            DoColorAllWithout(color, duration,new string[] { availableName});
        }

        /// <summary>
        /// Returns null when there is no Name element or it has no tween yet; yielding null in a
        /// coroutine waits only one frame.
        /// </summary>
        public YieldInstruction WaitForCompletionName()
        {
            var element = GetElement(nameName);
            if (element != null)
            {
               return element.WaitForCompletion();
            }
            return null;
        }
    }
}
