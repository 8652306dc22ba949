/*
 * Completes once the tablet-repair statistic, read from the record named "Tablet", reaches
 * taskRequirement. Each OnTabletRepaired event passes the task to the technology's checkRecipe.
 * CheckReceipeConditions then refreshes currentValue from the global statistics and latches
 * isCompleted.
 */
using Statistics;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "TabletRepairTask", menuName = "TechTree/TechTreeTask/TabletRepairTask", order = 0)]
    public class TreeBlueprintRepairReciple : TreeBaseReceipe
    {


        GlobalStatistics statistics;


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

        public override bool CheckReceipeConditions()
        {
            // Fetches the statistics singleton lazily, so a check works even if Init has not run.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;

            // Once completed, currentValue is no longer refreshed and keeps its last value.
            if (isCompleted) return true;

            RefreshTaskValue(statistics.tableStatistics.tabletRepaired);

            isCompleted = CheckRequirement();
            return isCompleted;
        }


        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            currentValue = dict.GetRecordValue("Tablet").value;
        }

        public bool CheckRequirement()
        {
            return currentValue >= taskRequirement;
        }


        /// <summary>
        /// An overload that matches the one-string signature of OnTabletRepaired. The argument is
        /// ignored, because progress is re-read from the statistics on the check.
        /// </summary>
        public void invokeEvent(string a)
        {
            techToEvents.checkRecipe(this);
        }

        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;

            GameEvents events = MonoSingleton<GameEvents>.Instance;

            events.OnTabletRepaired += invokeEvent;
        }

        /// <summary>
        /// Removes the same handler that assigneEvents added. techToEvents is left set.
        /// </summary>
        public override void unAssigneEvents()
        {
            GameEvents events = MonoSingleton<GameEvents>.Instance;

            events.OnTabletRepaired -= invokeEvent;
        }
    }
}
