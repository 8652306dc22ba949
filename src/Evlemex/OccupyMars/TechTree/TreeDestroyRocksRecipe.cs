/*
 * Tracks a tech-tree task that completes once the rock-mining count for one tool reaches
 * itemCount. Init copies itemCount into taskRequirement. The MineRocks game event makes the owning
 * technology recheck the task, and each check reads the mineRocks statistic for the chosen tool.
 * Once isCompleted is set it stays set, and the count is no longer refreshed.
 */
using Statistics;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "MineRocks", menuName = "TechTree/TechTreeTask/MineRocksTask", order = 1)]
    public class TreeDestroyRocksRecipe : TreeBaseReceipe
    {

        /// <summary>
        /// CheckRequirement compares against this threshold directly, and Init also copies it into
        /// taskRequirement.
        /// </summary>
        public int itemCount;

        public Tool ToolType;

        GlobalStatistics statistics;

        public enum Tool {
            Rover, Hand
        }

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
            if (statistics == null) {
                statistics = MonoSingleton<GlobalStatistics>.Instance;
            }
            if (isCompleted)
                return isCompleted;
            // The record key is the enum member's name, so Tool.Hand reads the "Hand" entry.
            RefreshTaskValue(statistics.resourcesStatistics.mineRocks);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            currentValue = (int)dict.GetRecordValue(ToolType.ToString()).value;
        }

        public bool CheckRequirement() {
            return itemCount <= currentValue;
        }

        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            MonoSingleton<GameEvents>.Instance.MineRocks += invokeEvent;
        }

        public override void unAssigneEvents() {
            MonoSingleton<GameEvents>.Instance.MineRocks -= invokeEvent;
        }

        /// <summary>
        /// The event's string argument is ignored, so any mining event makes the technology run
        /// checkRecipe on this task again.
        /// </summary>
        public void invokeEvent(string a) {
            techToEvents.checkRecipe(this);
        }
    }
}
