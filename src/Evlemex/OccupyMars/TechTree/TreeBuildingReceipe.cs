/*
 * Tracks one named building through a statistic chosen by taskType: placed, finished, destroyed,
 * entered, or time stayed inside. taskType selects the dictionary in CheckReceipeConditions and
 * the GameEvents event in assigneEvents and unAssigneEvents, so all three switches must stay in
 * step when a type is added. Both handlers only forward the task to the owning technology's
 * checkRecipe, and the value is re-read from the statistics on each check.
 */
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using Statistics;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "BuildingTask", menuName = "TechTree/TechTreeTask/BuildingTask", order = 0)]
    public class TreeBuildingReceipe : TreeBaseReceipe
    {

        /// <summary>
        /// Each of the five BuildingRequirementType members has a case in every switch below. A new
        /// member without cases would leave currentValue unchanged and no event hooked.
        /// </summary>
        public TechTreeEnums.BuildingRequirementType taskType;

        GlobalStatistics statistics;

        public string buildName;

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

        /// <summary>
        /// Reads only the record for buildName. For StayIn, the value comes from
        /// buildingPlayerStayTime, so taskRequirement is compared against that statistic rather
        /// than a count.
        /// </summary>
        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {

            currentValue = dict.GetRecordValue(buildName).value;
        }

        public override bool CheckReceipeConditions()
        {

            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;

            // Completion is latched, so currentValue freezes at its last refreshed value.
            if (isCompleted) return true;

            switch (taskType)
            {
                case TechTreeEnums.BuildingRequirementType.Build:
                    RefreshTaskValue(statistics.buildingsStatistics.buildingsFinishedBuilding);
                    break;
                case TechTreeEnums.BuildingRequirementType.Destroy:
                    RefreshTaskValue(statistics.buildingsStatistics.buildingsDestroyed);
                    break;
                case TechTreeEnums.BuildingRequirementType.Enter:
                    RefreshTaskValue(statistics.buildingsStatistics.buildingEnterCount);
                    break;
                case TechTreeEnums.BuildingRequirementType.Place:
                    RefreshTaskValue(statistics.buildingsStatistics.buildingsStartedBuilding);
                    break;
                case TechTreeEnums.BuildingRequirementType.StayIn:
                    RefreshTaskValue(statistics.buildingsStatistics.buildingPlayerStayTime);
                    break;

            }

            // An unhandled taskType compares the previous currentValue, which stays 0 unless set
            // on the asset.
            isCompleted = currentValue >= taskRequirement;
            return isCompleted;
        }


        /// <summary>
        /// The event chosen for each type must correspond to the dictionary read for the same type
        /// in CheckReceipeConditions.
        /// </summary>
        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;

            switch (taskType)
            {
                case TechTreeEnums.BuildingRequirementType.Build:

                    GameEvents eventsBuild = MonoSingleton<GameEvents>.Instance;

                    eventsBuild.OnBuildingFinishedConstructing += invokeEvent;

                    break;
                case TechTreeEnums.BuildingRequirementType.Destroy:

                    GameEvents eventsDestroy = MonoSingleton<GameEvents>.Instance;

                    eventsDestroy.OnBuildingDestroyed += invokeEvent;
                    break;
                case TechTreeEnums.BuildingRequirementType.Enter:

                    GameEvents eventsEnter = MonoSingleton<GameEvents>.Instance;

                    eventsEnter.OnBuildingEnter += invokeEvent;
                    break;
                case TechTreeEnums.BuildingRequirementType.Place:

                    GameEvents eventsPlace = MonoSingleton<GameEvents>.Instance;

                    eventsPlace.OnBuildingStartConstructing += invokeEvent;
                    break;
                case TechTreeEnums.BuildingRequirementType.StayIn:

                    // OnBuildingStay passes a building id and a float. The (string, float)
                    // overload of invokeEvent is the one bound here, chosen by the event's
                    // delegate type.
                    GameEvents events = MonoSingleton<GameEvents>.Instance;

                    events.OnBuildingStay += invokeEvent;
                    break;
            }


        }

        /// <summary>
        /// taskType must be the same as when assigneEvents ran. Otherwise the handler is removed
        /// from a different event and the original subscription remains.
        /// </summary>
        public override void unAssigneEvents()
        {
            switch (taskType)
            {
                case TechTreeEnums.BuildingRequirementType.Build:

                    GameEvents eventsBuild = MonoSingleton<GameEvents>.Instance;

                    eventsBuild.OnBuildingFinishedConstructing -= invokeEvent;

                    break;
                case TechTreeEnums.BuildingRequirementType.Destroy:

                    GameEvents eventsDestroy = MonoSingleton<GameEvents>.Instance;

                    eventsDestroy.OnBuildingDestroyed -= invokeEvent;
                    break;
                case TechTreeEnums.BuildingRequirementType.Enter:

                    GameEvents eventsEnter = MonoSingleton<GameEvents>.Instance;

                    eventsEnter.OnBuildingEnter -= invokeEvent;
                    break;
                case TechTreeEnums.BuildingRequirementType.Place:

                    GameEvents eventsPlace = MonoSingleton<GameEvents>.Instance;

                    eventsPlace.OnBuildingStartConstructing -= invokeEvent;
                    break;
                case TechTreeEnums.BuildingRequirementType.StayIn:

                    GameEvents events = MonoSingleton<GameEvents>.Instance;

                    events.OnBuildingStay -= invokeEvent;
                    break;
            }
        }

        /// <summary>
        /// The id is not compared with buildName. Every building event triggers a recheck, and
        /// filtering happens by reading buildName's record.
        /// </summary>
        public void invokeEvent(string buildingId)
        {
            techToEvents.checkRecipe(this);
        }

        /// <summary>
        /// The stay time is ignored. The accumulated value comes from the statistics.
        /// </summary>
        public void invokeEvent(string buildingId, float stayTime)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
