/*
 * Tracks a task that completes once the boardsRepaired table statistic lists at least itemCount
 * keys. OnBoardRepaired events go through the owning technology back into CheckReceipeConditions.
 * That method refreshes currentValue from the statistics and latches isCompleted when the
 * threshold is met.
 */
using Sirenix.OdinInspector;
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "DiffBoardsTask", menuName = "TechTree/TechTreeTask/DiffBoardsTask", order = 1)]
    public class TreeDifBoardsReceipe : TreeBaseReceipe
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
            if (statistics == null)
            {
                statistics = MonoSingleton<GlobalStatistics>.Instance;
            }
            if (isCompleted)
                return isCompleted;
            RefreshTaskValue(statistics.tableStatistics.boardsRepaired);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            // Progress is the number of keys returned by GetAllKeys, and the values stored under
            // them play no part; for example, two keys holding 3 and 1 give 2.
            currentValue = dict.GetAllKeys().Count;
        }

        public bool CheckRequirement()
        {
            // The test is inclusive: with an itemCount of 0, the task completes on its first
            // check.
            return itemCount <= currentValue;
        }

        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;
            MonoSingleton<GameEvents>.Instance.OnBoardRepaired += invokeEvent;
        }

        public override void unAssigneEvents()
        {
            MonoSingleton<GameEvents>.Instance.OnBoardRepaired -= invokeEvent;
        }

        /// <summary>
        /// The string passed by OnBoardRepaired is ignored, so every repair triggers a recheck.
        /// </summary>
        public void invokeEvent(string a)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
