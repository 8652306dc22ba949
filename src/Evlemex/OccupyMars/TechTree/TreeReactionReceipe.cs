/*
 * Completes once the chemistry table has created at least one product of reactionType, according
 * to statistics.tableStatistics.productsCreated. Init fixes the requirement at 1. Each check
 * refreshes currentValue until isCompleted latches. While the task is assigned, OnProductCreated
 * triggers invokeEvent, which asks the owning technology to re-check this recipe.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;
using WBench;
using static WBench.ChemlabEnums;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "TableTask", menuName = "TechTree/TableTask/ReactionTask", order = 1)]
    public class TreeReactionReceipe : TreeBaseReceipe
    {
        public TypeOfSubstance reactionType;
        private GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = 1;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {

            // The singleton is fetched again in case Init has not cached it yet.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            RefreshTaskValue(statistics.tableStatistics.productsCreated);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            // The enum member's name is the lookup key, so renaming a TypeOfSubstance member
            // changes which record is read.
            currentValue = dict.GetRecordValue(reactionType.ToString()).value;
        }

        public bool CheckRequirement() {
            // With the requirement fixed at 1, any nonzero record completes the task.
            return currentValue >= taskRequirement;
        }
        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnProductCreated += invokeEvent;
        }
        public override void unAssigneEvents() {
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnProductCreated -= invokeEvent;
        }
        /// <summary>
        /// The product name is ignored; the recipe re-reads the record for reactionType.
        /// </summary>
        public void invokeEvent(string a) {
            techToEvents.checkRecipe(this);
        }
    }
}
