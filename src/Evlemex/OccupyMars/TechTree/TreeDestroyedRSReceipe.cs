/*
 * Tracks a task that completes once destroyedResourceSource holds at least itemCount records,
 * whatever the resource. Each DestroyedResourceSource event makes the owning technology call back
 * into CheckReceipeConditions. That method refreshes the count and latches isCompleted once the
 * threshold is met.
 */
using Sirenix.OdinInspector;
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "DestroyedRSTask", menuName = "TechTree/TechTreeTask/DestroyedRSTask", order = 1)]
    public class TreeDestroyedRSReceipe : TreeBaseReceipe
	{
        public int itemCount;

        GlobalStatistics statistics;


        public override void Init()
		{
			base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = itemCount;
		}

        public override float GetCurrentTaskValue()
        {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions()
        {
            // The singleton is fetched again when the cached reference is null, so a check still
            // works if Init has not cached it.
            if(statistics == null) {
                statistics = MonoSingleton<GlobalStatistics>.Instance;
            }
            if (isCompleted)
                return isCompleted;
            RefreshTaskValue(statistics.resourcesStatistics.destroyedResourceSource);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            // Counts all records rather than summing their values: two records holding 4 and 7
            // give a progress of 2, not 11.
            currentValue = dict.GetAllValues().Count;
        }

        public bool CheckRequirement() {
            // The test is inclusive, so an itemCount of 0 completes on the first check.
            return itemCount <= currentValue;
        }

        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            MonoSingleton<GameEvents>.Instance.DestroyedResourceSource += invokeEvent;
        }

        public override void unAssigneEvents() {
            MonoSingleton<GameEvents>.Instance.DestroyedResourceSource -= invokeEvent;
        }

        public void invokeEvent(string a) {
            techToEvents.checkRecipe(this);
        }
    }
}
