/*
 * Tracks a task that completes once the finishDragBuilder item statistic for one named drag
 * builder reaches taskRequirement. The technology rechecks the task on each OnDragBuilderFinish
 * event. Each check refreshes currentValue from the statistic and keeps isCompleted true once it
 * is reached.
 */
using Sirenix.OdinInspector;
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "BuildingTask", menuName = "TechTree/TechTreeTask/DragBuilderTask", order = 0)]
    public class TreeDragBuilderReceipe : TreeBaseReceipe
    {
        /// <summary>
        /// Statistics key for the builder. It is serialized so it can be set on the asset while
        /// staying private.
        /// </summary>
        [SerializeField]
        string dragBuilderName;

        GlobalStatistics statistics;
        /// <summary>
        /// Unlike the count-based tasks, Init leaves taskRequirement untouched, so the threshold
        /// comes from the inherited field.
        /// </summary>
        public override void Init()
        {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
        }

        public override float GetCurrentTaskValue()
        {
            CheckReceipeConditions();
            return currentValue;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            // Uses the stored value for this builder name directly; for example, a value of 3
            // against a taskRequirement of 3 completes the task.
            currentValue = dict.GetRecordValue(dragBuilderName).value;
        }

        public override bool CheckReceipeConditions()
        {
            if (statistics == null)
            {
                statistics = MonoSingleton<GlobalStatistics>.Instance;
            }
            if (isCompleted) return isCompleted;
            RefreshTaskValue(statistics.itemsStatistics.finishDragBuilder);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public bool CheckRequirement()
        {
            return currentValue >= taskRequirement;
        }

        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;
            MonoSingleton<GameEvents>.Instance.OnDragBuilderFinish += invokeEvent;
        }

        public override void unAssigneEvents()
        {
            MonoSingleton<GameEvents>.Instance.OnDragBuilderFinish -= invokeEvent;
        }

        public void invokeEvent(string a)
        {
            // The string argument is ignored, so every finished drag builder triggers a recheck,
            // whatever its name.
            techToEvents.checkRecipe(this);
        }
    }
}
