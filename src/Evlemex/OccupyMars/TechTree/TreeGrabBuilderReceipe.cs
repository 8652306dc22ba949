/*
 * Completes when the drag-builder finish counts recorded under NameofObjectwithDragbuilder add up
 * to itemcount. Each check re-reads statistics.itemsStatistics.finishDragBuilder, unless the task
 * is already completed, and the result latches in isCompleted. While the task is assigned,
 * invokeEvent listens to OnDragBuilderFinish and asks the owning technology to re-check this
 * recipe.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "GrabBuilder", menuName = "TechTree/TechTreeTask/GrabBuilder", order = 1)]
    public class TreeGrabBuilderReceipe : TreeBaseReceipe
    {
        public string NameofObjectwithDragbuilder;
        public int itemcount;
        private GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = itemcount;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {

            // The singleton is fetched again in case Init has not cached it yet.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            RefreshTaskValue(statistics.itemsStatistics.finishDragBuilder);
            isCompleted = CheckRequirement(statistics.itemsStatistics.finishDragBuilder);
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            int counter = 0;

            // Sums every record returned for the name, casting each ulong value to int: records of
            // 2 and 3 give currentValue 5.
            foreach (var item in dict.GetRecordsValue(NameofObjectwithDragbuilder)) {
                counter += (int) item.value;
            }
            currentValue = counter;
        }

        public bool CheckRequirement(DictionaryLists<DictionaryListsUlong> dict) {
            // The dict argument is not read. The comparison uses currentValue, so RefreshTaskValue
            // must run before this.
            return itemcount <= currentValue;
        }
        public override void assigneEvents(TechTreeTechnology tech) {
            // techToEvents is stored before the event is hooked, because invokeEvent hands this
            // recipe to it.
            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnDragBuilderFinish += invokeEvent;
        }
        public override void unAssigneEvents() {
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnDragBuilderFinish -= invokeEvent;
        }
        /// <summary>
        /// The finished object's name is ignored; any finish triggers a full recount through
        /// checkRecipe.
        /// </summary>
        public void invokeEvent(string a) {
            techToEvents.checkRecipe(this);
        }
    }
}
