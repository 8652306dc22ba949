/*
 * Dialogue event that, after the base hook runs, adds the configured experience amount for the
 * configured activity type through the game controller's DevPointsManager.
 */
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Dialogue
{
    public class AddExpEvent : BaseDialogueEvent
    {
        [SerializeField] float expAmount;
        [SerializeField] TechTree.TechTreeEnums.ActivityType ActivityType;

        public override void RunDialogueEvent()
        {
            base.RunDialogueEvent();
            
            MonoSingleton<GameControllerSecond>.Instance.DevPointsManager
                .AddExp(ActivityType, expAmount);
            
        }
    }
}
