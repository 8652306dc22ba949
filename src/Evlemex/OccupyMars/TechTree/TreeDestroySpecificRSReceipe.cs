/*
 * Tracks a task that completes once one named entry in the destroyedResourceSource statistic
 * reaches itemCount. Init copies itemCount into taskRequirement and caches the statistics
 * singleton. Every DestroyedResourceSource event asks the owning technology to recheck this task,
 * and a completed task keeps returning true without reading the statistics again.
 */
using Sirenix.OdinInspector;
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "TreeDestroySpecificRSReceipe", menuName = "TechTree/TechTreeTask/TreeDestroySpecificRSReceipeTask", order = 1)]
    public class TreeDestroySpecificRSReceipe : TreeBaseReceipe
    {
        public int itemCount;

        GlobalStatistics statistics;

        /// <summary>
        /// Key looked up in destroyedResourceSource; it must match the key the statistics store for
        /// that resource.
        /// </summary>
        public string ResourceInfoName;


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
            RefreshTaskValue(statistics.resourcesStatistics.destroyedResourceSource);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            // Reads the value recorded for this one resource, cast to int; for example, a value of
            // 12 against an itemCount of 10 completes the task.
            currentValue = (int)dict.GetRecordValue(ResourceInfoName).value;
        }

        public bool CheckRequirement() {
            return itemCount <= currentValue;
        }

        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            MonoSingleton<GameEvents>.Instance.DestroyedResourceSource += invokeEvent;
        }

        public override void unAssigneEvents() {
            MonoSingleton<GameEvents>.Instance.DestroyedResourceSource -= invokeEvent;
        }

        /// <summary>
        /// The string argument is not used to filter, so destroying any resource source triggers a
        /// recheck.
        /// </summary>
        public void invokeEvent(string a) {
            techToEvents.checkRecipe(this);
        }
    }
}
