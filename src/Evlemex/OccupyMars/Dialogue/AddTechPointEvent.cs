/*
 * Dialogue event that, after the base hook runs, raises the dev point level of the configured tech
 * tree category through DevPointsManager.
 */
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Dialogue
{
    public class AddTechPointEvent : BaseDialogueEvent
    {
        [SerializeField] TechTree.TechTreeEnums.Category Category;

        public override void RunDialogueEvent()
        {
            base.RunDialogueEvent();
            
            MonoSingleton<GameControllerSecond>.Instance.DevPointsManager
                .AddDevPointLevel(Category);
        }
    }
}
