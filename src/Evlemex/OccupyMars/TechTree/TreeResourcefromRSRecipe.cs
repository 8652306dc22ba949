/*
 * Completes when the amount of resources gained from resource sources reaches itemCount. Init
 * copies itemCount into taskRequirement. Each check reads
 * statistics.resourcesStatistics.resourcesGainedFromRS until isCompleted latches. While the task
 * is assigned, invokeEvent listens to ResourcefromRSGain and asks the owning technology to
 * re-check this recipe.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "ResourceSourceTask", menuName = "TechTree/TechTreeTask/ResourceSourceTask", order = 1)]
    public class TreeResourcefromRSRecipe : TreeBaseReceipe
    {
        public int itemCount;
        private GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = itemCount;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {

            // The singleton is fetched again in case Init has not cached it yet.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            RefreshTaskValue(statistics.resourcesStatistics.resourcesGainedFromRS);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {  
            // Reads one fixed record key, "ResourceGained"; the event arguments play no part in
            // the value.
            currentValue = dict.GetRecordValue("ResourceGained").value;
        }

        public bool CheckRequirement() {
            // The comparison is inclusive: itemCount 10 is met by a value of 10.
            return itemCount <= currentValue;
        }
        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.ResourcefromRSGain += invokeEvent;
        }
        public override void unAssigneEvents() {
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.ResourcefromRSGain -= invokeEvent;
        }
        /// <summary>
        /// Both string arguments are ignored; only the re-check matters.
        /// </summary>
        public void invokeEvent(string a,string b) {
            techToEvents.checkRecipe(this);
        }
    }
}
