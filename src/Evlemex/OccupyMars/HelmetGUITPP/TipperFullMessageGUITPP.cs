/*
 * Shows a tipper-full message while both the crane mode and tipper-full flags are true.
 */
using System;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    [Serializable]
    public class TipperFullMessageGUITPP : MessageDisplayGUITPP
    {
        bool conditionTipperFull = false;
        bool conditionCraneMode = false;

        public bool ConditionTipperFull 
        { 
            protected get => conditionTipperFull;
            set
            {
                conditionTipperFull = value;
                // Both setters toggle, so false on either hides the message, while true shows it
                // only when the other flag is already true.
                Toggle(value);
            }
        }

        public bool ConditionCraneMode
        {
            protected get => conditionCraneMode;
            set
            {
                conditionCraneMode = value;
                Toggle(value);
            }
        }

        protected override void Enable()
        {
            if (conditionTipperFull && conditionCraneMode)
                base.Enable();
        }

        public override void Update()
        {
            base.Update();

            // The text is a fixed string, not looked up through Language like the other messages.
            SetInfo("TIPPER FULL", imageColor, textColor);
        }
    }
}
