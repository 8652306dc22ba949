/*
 * Shows a helmet warning about a damaged circuit board while the player is in a vehicle, and also
 * posts the same localized text to the console notification feed. ConditionInVehicle only stores
 * its flag, so it must be set before ConditionBoardBroken, whose setter calls Toggle and so runs
 * Enable or Disable.
 */
using Cysharp.Threading.Tasks;
using Evlemex.OccupyMars.UI.Notification;
using System;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    [Serializable]
    public class BrokenBoardMessageGUITPP : MessageDisplayGUITPP
    {
        bool conditionInVehicle = false;
        bool conditionBoardBroken = false;

        public bool ConditionInVehicle { set => conditionInVehicle = value; }
        public bool ConditionBoardBroken { set 
            { 
                conditionBoardBroken = value;
                Toggle(value);
            }
        }

        protected override void Enable()
        {
            if (conditionBoardBroken && conditionInVehicle)
            {
                base.Enable();
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(
                    Language.Get(KeyTranslation.CircuitBoardDamaged),
                    Values.NotificationValue.LOW_PRIORITY,
                    false,
                    Color.red,
                    16,
                    InfoPanelManager.MType.Info);
            }
            // This runs even when the conditions fail, so every true toggle queues a later reset
            // to false, which calls Disable and hides the message.
            ExecuteAfter.Delay(10f, () => { ConditionBoardBroken = false; });
        }

        public override void Update()
        {
            base.Update();
            SetInfo(Language.Get(KeyTranslation.CircuitBoardDamaged), imageColor, textColor);
        }
    }
}
