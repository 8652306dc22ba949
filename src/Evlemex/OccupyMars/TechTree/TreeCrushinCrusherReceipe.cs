/*
 * Sums every record value in the totalResourcesCount statistic and completes when that sum reaches
 * itemCount. Each OnResourceChange event triggers a recheck through the technology's checkRecipe,
 * and the event's arguments are not used.
 */
using Statistics;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "CrushinCrusher", menuName = "TechTree/TechTreeTask/CrushinCrusherTask", order = 1)]
    public class TreeCrushinCrusherReceipe : TreeBaseReceipe
    {
        public int itemCount;

        GlobalStatistics statistics;

        public override void Init()
        {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            // Keeps taskRequirement equal to itemCount for display. CheckRequirement compares
            // against itemCount.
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

            RefreshTaskValue(statistics.resourcesStatistics.totalResourcesCount);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        /// <summary>
        /// Sums values rather than counting records. Records holding 4 and 10 give 14, where a
        /// count would give 2.
        /// </summary>
        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            int total = 0;

            foreach(var record in dict.GetAllValues())
            {
                // Each ulong is cast to int, which is unchecked by default, so a value or running
                // total beyond int.MaxValue wraps instead of saturating.
                total += (int)record.value;
            }

            currentValue = total;
        }

        public bool CheckRequirement()
        {
            return itemCount <= currentValue;
        }




        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;

            GameEvents events = MonoSingleton<GameEvents>.Instance;

            events.OnResourceChange += invokeEvent;
        }

        public override void unAssigneEvents()
        {
            GameEvents events = MonoSingleton<GameEvents>.Instance;

            events.OnResourceChange -= invokeEvent;
        }

        /// <summary>
        /// The resource, amount and flag are ignored, because the total is re-read from the
        /// statistics on the check.
        /// </summary>
        public void invokeEvent(RockResources a, int b, bool c)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
