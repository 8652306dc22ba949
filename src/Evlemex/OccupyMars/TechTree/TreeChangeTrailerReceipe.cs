/*
 * Completes when the trailerChange statistic holds at least itemCount records. The OnTrailerChange
 * event is bound straight to the base class's parameterless invokeEvent, which hands the task to
 * the technology's checkRecipe.
 */
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using Statistics;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "ChangeTrailer", menuName = "TechTree/TechTreeTask/ChangeTrailerTask", order = 1)]
    public class TreeChangeTrailerReceipe : TreeBaseReceipe
    {
        public int itemCount;

        GlobalStatistics statistics;

        public override void Init()
        {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            // Keeps the base requirement equal to itemCount, which CheckRequirement uses directly.
            taskRequirement = itemCount;
        }

        public override float GetCurrentTaskValue()
        {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions()
        {

            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;

            if (isCompleted) return true;

            RefreshTaskValue(statistics.vehicleStatistics.trailerChange);

            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            // Counts records, not their values. Two records holding 5 and 1 give 2.
            currentValue = dict.GetAllValues().Count;
        }

        public bool CheckRequirement()
        {
            return itemCount <= currentValue;
        }




        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;

            GameEvents events = MonoSingleton<GameEvents>.Instance;

            events.OnTrailerChange += invokeEvent;
        }

        /// <summary>
        /// Removes the handler but leaves techToEvents set.
        /// </summary>
        public override void unAssigneEvents()
        {
            GameEvents events = MonoSingleton<GameEvents>.Instance;

            events.OnTrailerChange -= invokeEvent;
        }
    }
}
