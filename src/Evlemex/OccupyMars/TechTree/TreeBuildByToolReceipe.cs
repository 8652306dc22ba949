/*
 * Counts buildings finished by hand or by rover and completes when that count reaches itemCount.
 * The tool field selects both the statistics dictionary read in CheckReceipeConditions and the
 * event hooked in assigneEvents, so the two stay matched. tool must not change between
 * assigneEvents and unAssigneEvents, or the removal targets the other event.
 */
using Statistics;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "BuildByTool", menuName = "TechTree/TechTreeTask/BuildByToolTask", order = 1)]
    public class TreeBuildByToolReceipe : TreeBaseReceipe
    {

        public enum Tool
        {
            Rover,
            Hand
        }

        public Tool tool;

        public int itemCount;

        GlobalStatistics statistics;

        public override void Init()
        {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            // Copies itemCount into the base requirement so displays agree with CheckRequirement,
            // which compares against itemCount directly.
            taskRequirement = itemCount;
        }

        public override float GetCurrentTaskValue()
        {
            CheckReceipeConditions();
            return currentValue;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            // Counts the records GetAllValues returns, not their stored values. Three records
            // holding 2, 1 and 5 give 3, not 8.
            currentValue = dict.GetAllValues().Count;
        }

        public override bool CheckReceipeConditions()
        {
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;

            // Completion is latched, so later checks skip the statistics read.
            if (isCompleted) return true;

            if (tool == Tool.Hand)
            {

                RefreshTaskValue(statistics.buildingsStatistics.buildingsFinishedBuilding);
                isCompleted = CheckRequirement();
            }
            else
            {

                RefreshTaskValue(statistics.buildingsStatistics.buildingFinishedByRover);
                isCompleted = CheckRequirement();
            }
            return isCompleted;
        }

        public bool CheckRequirement()
        {
            return itemCount <= currentValue;
        }

      



        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;

            if(tool == Tool.Hand)
            {
                GameEvents events = MonoSingleton<GameEvents>.Instance;

                events.OnBuildingFinishedConstructing += invokeEvent;
            } else
            {
                GameEvents events = MonoSingleton<GameEvents>.Instance;

                events.OnBuildingFinishedByRover += invokeEvent;
            }
        }

        /// <summary>
        /// Chooses the event by the current tool value, mirroring assigneEvents.
        /// </summary>
        public override void unAssigneEvents()
        {

            if (tool == Tool.Hand)
            {
                GameEvents events = MonoSingleton<GameEvents>.Instance;

                events.OnBuildingFinishedConstructing -= invokeEvent;
            }
            else
            {
                GameEvents events = MonoSingleton<GameEvents>.Instance;

                events.OnBuildingFinishedByRover -= invokeEvent;
            }
        }

        /// <summary>
        /// The event's string argument is ignored. Any finished building triggers a recheck, and
        /// the count comes from the statistics.
        /// </summary>
        public void invokeEvent(string a)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
