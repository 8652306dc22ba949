/*
 * Tracks a task that completes once enough mined-rock records exist for one rock type. Each
 * MineRocksType event triggers a check, which reads progress from the mineRocksType statistic and
 * compares it with taskRequirement. This class never assigns taskRequirement.
 */
using Statistics;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using Mirror;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "MineRocksType", menuName = "TechTree/TechTreeTask/MineRocksTypeTask", order = 1)]
    public class TreeDestroyRocksTypeRecipe : TreeBaseReceipe
    {
        public RockResources rockType;

        GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {
            if (statistics == null) {
                statistics = MonoSingleton<GlobalStatistics>.Instance;
            }
            // Completion is sticky: once it is reached, the statistics are no longer read.
            if (isCompleted)
                return isCompleted;
            RefreshTaskValue(statistics.resourcesStatistics.mineRocksType);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            // Progress is the number of records under the rock type's enum name, not the sum of
            // their values; for example, three records holding 5 each give 3.
            currentValue = dict.GetRecordsValue(rockType.ToString()).Count;
        }

        public bool CheckRequirement() {
            return taskRequirement <= currentValue;
        }

        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            MonoSingleton<GameEvents>.Instance.MineRocksType += invokeEvent;
        }

        public override void unAssigneEvents() {
            MonoSingleton<GameEvents>.Instance.MineRocksType -= invokeEvent;
        }

        public void invokeEvent(string a) {
            // The string argument is not used to filter, so mining any rock type triggers a
            // recheck.
            techToEvents.checkRecipe(this);
        }
    }
}
