/*
 * A tech tree task asset that completes once enough water spot entries exist in the global
 * statistics. Init copies itemCount into taskRequirement. Each check recounts the entries,
 * compares the count with itemCount and latches the result in isCompleted. While the task is
 * assigned to a technology, invokeEvent is subscribed to OnFindWaterSpot, and unAssigneEvents
 * removes it again.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "FindWaterSpot", menuName = "TechTree/TechTreeTask/FindWaterSpotTask", order = 1)]
    public class TreeFindWaterSpotReceipe : TreeBaseReceipe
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

            // The singleton is fetched again here, which covers a check made when Init has not
            // cached it.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            // Completion latches: once true, the statistics are not read again, so currentValue
            // keeps its last refreshed count.
            if (isCompleted) return true;

            RefreshTaskValue(statistics.resourcesStatistics.findWaterSpot);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            // Counts the collected values instead of summing them, so the number of entries is
            // what gets compared.
            currentValue = dict.GetAllValues().Count;
        }

        public bool CheckRequirement() {
            // The comparison is inclusive: with itemCount 2, a count of 2 completes the task.
            return itemCount <= currentValue;
        }
        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnFindWaterSpot += invokeEvent;
        }
        public override void unAssigneEvents() {
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnFindWaterSpot -= invokeEvent;
        }
    }
}
