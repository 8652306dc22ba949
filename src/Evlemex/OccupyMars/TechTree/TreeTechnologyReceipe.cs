/*
 * Completes when OnTechnologyResearched reports the technology named in technologyName.
 * TrySetCompleted sets isCompleted and calls invokeEvent. Checks only report that flag, and the
 * requirement is fixed at 1. While the task is assigned, TrySetCompleted is subscribed to
 * OnTechnologyResearched, and unAssigneEvents removes it.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "FindWaterSpot", menuName = "TechTree/TechTreeTask/TreeTechnologyTask", order = 1)]
    public class TreeTechnologyReceipe : TreeBaseReceipe
    {
        [SerializeField] private string technologyName;
        private GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = 1;
        }

        public override float GetCurrentTaskValue()
        {
            // CheckReceipeConditions never writes currentValue here, so the returned progress is
            // whatever currentValue already holds.
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions()
        {

            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            // Because CheckRequirement returns isCompleted, this path always yields false; only
            // TrySetCompleted can make the task complete.
            return CheckRequirement();
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            currentValue = dict.GetAllValues().Count;
        }

        public bool CheckRequirement()
        {
            return isCompleted;
        }

        private void TrySetCompleted(string technologyName)
        {
            // Uses C# string equality, which is ordinal and case-sensitive; research of any other
            // technology is ignored.
            if (this.technologyName != technologyName)
                return;
            
            // The flag is set before invokeEvent runs, so any check made during that call already
            // reports completion.
            isCompleted = true;
            invokeEvent();
        }
        
        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnTechnologyResearched += TrySetCompleted;
        }
        public override void unAssigneEvents()
        {
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnTechnologyResearched -= TrySetCompleted;
        }
    }
}
