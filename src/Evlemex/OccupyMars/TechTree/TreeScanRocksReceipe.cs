/*
 * Completes once enough rock-scan entries exist in statistics.resourcesStatistics.scanRocks. Init
 * copies itemCount into taskRequirement. Each check recounts the entries until isCompleted
 * latches. While the task is assigned, invokeEvent listens to OnScanRock and asks the owning
 * technology to re-check this recipe.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "TreeScanRocks", menuName = "TechTree/TechTreeTask/TreeScanRocksTask", order = 1)]
    public class TreeScanRocksReceipe : TreeBaseReceipe
    {
        public int itemCount;
        private GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = itemCount;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {

            // The singleton is fetched again in case Init has not cached it yet.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            RefreshTaskValue(statistics.resourcesStatistics.scanRocks);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            // Counts the collected values rather than summing them, so the number of entries
            // decides progress.
            currentValue = dict.GetAllValues().Count;
        }

        public bool CheckRequirement() {
            // The comparison is inclusive: itemCount 4 completes at 4 entries.
            return itemCount <= currentValue;
        }
        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnScanRock += invokeEvent;
        }
        public override void unAssigneEvents() {
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnScanRock -= invokeEvent;
        }
        /// <summary>
        /// The first-time flag is ignored; the recount alone decides whether the task is done.
        /// </summary>
        private void invokeEvent(bool rockScannedFirstTime)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
