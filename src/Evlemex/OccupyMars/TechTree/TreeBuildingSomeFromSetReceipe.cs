/*
 * Completes when the finished-building counts for a set of building names add up to
 * taskRequirement. On each OnBuildingFinishedConstructing event, the task is passed to the
 * technology's checkRecipe. CheckReceipeConditions then sums the buildingsFinishedBuilding record
 * of every name in buildName.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using Statistics;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "BuildingSomeFromSetTask", menuName = "TechTree/TechTreeTask/BuildingSomeFromSetTask", order = 0)]
    public class TreeBuildingSomeFromSetReceipe : TreeBaseReceipe
    {
        public int numberOfBuildingInSet = 1;
        /// <summary>
        /// Hidden from the inspector, so the names are not editable there even though the list is
        /// serialized.
        /// </summary>
        [HideInInspector] public List<string> buildName = new List<string>();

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

        /// <summary>
        /// Example: names A and B finished 2 and 3 times give 5, however that is split between
        /// them. An empty list gives 0.
        /// </summary>
        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            ulong total = 0;

            // A name listed twice is added twice.
            for(int i = 0; i < buildName.Count; i++)
            {
                total += dict.GetRecordValue(buildName[i]).value;
            }

            currentValue = total;
        }

        public override bool CheckReceipeConditions()
        {

            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;

            // Completion is latched, so the sum is not recomputed afterwards.
            if (isCompleted) return true;

            RefreshTaskValue(statistics.buildingsStatistics.buildingsFinishedBuilding);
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

            GameEvents events = MonoSingleton<GameEvents>.Instance;

            events.OnBuildingFinishedConstructing += invokeEvent;
        }

        public override void unAssigneEvents()
        {
   
            GameEvents events = MonoSingleton<GameEvents>.Instance;

            events.OnBuildingFinishedConstructing -= invokeEvent;
        }

        /// <summary>
        /// The building id is ignored. Any finished building triggers a recheck of the whole set.
        /// </summary>
        public void invokeEvent(string a)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
