/*
 * A task with no counter that completes only when SetCompleted runs, which is also offered in the
 * inspector context menu. Completing it adds progress to the collector achievement. It subscribes
 * to no events.
 */
using UltimateSurvivalMod;
using UltimateSurvival;
using UnityEngine;


namespace Evlemex.OccupyMars.TechTree
{


    [CreateAssetMenu(fileName = "BlueprintTask", menuName = "TechTree/TechTreeTask/BlueprintTask")]
    public class TreeBlueprintReceipe : TreeBaseReceipe
    {
        public string techName;
        public bool canComplited;


        /// <summary>
        /// Does not call base.Init, so isCompleted is not reset here, and a blueprint marked
        /// completed stays completed.
        /// </summary>
        public override void Init()
        {
            canComplited = true;
        }

        public override bool CheckReceipeConditions()
        {
            return isCompleted;
        }

        /// <summary>
        /// Progress is never numeric, so callers see 0 until isCompleted turns true.
        /// </summary>
        public override float GetCurrentTaskValue()
        {
            return 0;
        }

        [ContextMenu("SetCompleted")]
        public void SetCompleted()
        {
            isCompleted = true;
            canComplited = false;
            GameControllerSecond.Achievements.AddProgress(Achievement.ACHIEVEMENT_THE_COLLECTOR);
        }

        public override void assigneEvents(TechTreeTechnology tech)
        {
           
        }

        public override void unAssigneEvents()
        {
           
        }
    }
}
