/*
 * Completes when the total time recorded in the rover controller reaches timeInSecounds. Init
 * copies timeInSecounds into taskRequirement. Each check sums
 * statistics.vehicleStatistics.timeinRoverController until isCompleted latches. While the task is
 * assigned, invokeEvent listens to OnRoverControllerEnd and asks the owning technology to re-check
 * this recipe.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "UseRoverController", menuName = "TechTree/TechTreeTask/UseRoverController", order = 1)]
    public class TreeUseRoverControllerReceipe : TreeBaseReceipe
    {
        public int timeInSecounds;
        private GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = timeInSecounds;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {

            // The singleton is fetched again in case Init has not cached it yet.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            RefreshTaskValue(statistics.vehicleStatistics.timeinRoverController);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            int count = 0;

            // Sums the values of all records, casting each to int. Records of 30 and 45 give 75,
            // which meets a timeInSecounds of 60.
            foreach(var item in dict.GetAllValues()) {
                count += (int)item.value;
            }
            currentValue = count;
        }

        public bool CheckRequirement() {
            // The comparison is inclusive: exactly timeInSecounds seconds is enough.
            return timeInSecounds <= currentValue;
        }
        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnRoverControllerEnd += invokeEvent;
        }
        public override void unAssigneEvents() {
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnRoverControllerEnd -= invokeEvent;
        }
        /// <summary>
        /// The int argument is ignored; the total is re-summed from the statistics instead.
        /// </summary>
        public void invokeEvent(int a) {
            techToEvents.checkRecipe(this);
        }
    }
}
