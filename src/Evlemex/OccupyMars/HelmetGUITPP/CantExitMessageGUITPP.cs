/*
 * Shows a localized can't-exit warning when the player is in a vehicle, tries to leave and may
 * not. Only ConditionTryingToExit calls Toggle, so the other two flags must already be set when it
 * is assigned.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    [Serializable]
    public class CantExitMessageGUITPP : MessageDisplayGUITPP
    {
        bool conditionCanExit = false;
        bool conditionInVehicle = false;
        bool conditionTryingToExit = false;
        public bool ConditionCanExit { set => conditionCanExit = value; }

        public bool ConditionInVehicle { set => conditionInVehicle = value; }
        public bool ConditionTryingToExit 
        { 
            set 
            {
                conditionTryingToExit = value;
                Toggle(value);
            } 
        }

        protected override void Enable()
        {
            
            if (!conditionCanExit && conditionInVehicle && conditionTryingToExit)
            {
                base.Enable();
            }
            // Queued on every true toggle whatever the flags, so the warning clears itself once
            // the 3f delay passes.
            ExecuteAfter.Delay(3f, () => { ConditionTryingToExit = false; });
        }

        public override void Update()
        {
            base.Update();
            SetInfo(Language.Get(KeyTranslation.CantExitVehicle), imageColor, textColor);
        }
    }
}
