/*
 * Tracks buildings built inside another building through the buildedInside statistic. There, the
 * records under a host name each carry an inner name and a count. requirementType picks the
 * measure: distinct inner names, the count for one named inner building, or the total of all
 * counts. Condition writes the result into currentValue and compares it with taskRequirement. The
 * host and inner names are hidden from the inspector and start as empty strings.
 */
using System.Collections.Generic;
using Statistics;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "BuildInsidTask", menuName = "TechTree/TechTreeTask/BuildInsidTask", order = 2)]
    public class TreeBuildInsideRecipe : TreeBaseReceipe
    {
        [SerializeField]
        TechTreeEnums.BuildInsideType requirementType;

        [HideInInspector] public string insideWhoBuildName = "";
        [HideInInspector] public string whatInsideBuildName = "";
        public TechTreeEnums.BuildInsideType RequirementType { get => requirementType; }
        GlobalStatistics statistics;

        public override float GetCurrentTaskValue()
        {
            CheckReceipeConditions();
            return currentValue;
        }

        /// <summary>
        /// Unlike some tasks, Init leaves taskRequirement as set on the asset.
        /// </summary>
        public override void Init()
        {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
        }

        public override bool CheckReceipeConditions()
        {

            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;

            // Completion is latched, so currentValue is not updated afterwards.
            if (isCompleted) return true;

            isCompleted = Condition(statistics.buildingsStatistics.buildedInside);

            return isCompleted;
        }

        /// <summary>
        /// Worked example for records (A,2), (B,1), (A,4) under insideWhoBuildName. diffrent gives
        /// 2, same with whatInsideBuildName set to A gives 6, and all (the else branch) gives 7.
        /// </summary>
        public bool Condition(DictionaryLists<DictionaryListsStringUlongPair> dictonary)
        {
            if (requirementType == TechTreeEnums.BuildInsideType.diffrent)
            {
                // Counts are ignored here; only the number of distinct inner names matters.
                var temp = dictonary.GetRecordsValue(insideWhoBuildName);
                var dictList = new List<string>();
                for (int i = 0; i < temp.Count; i++)
                {
                    if (!dictList.Contains(temp[i].stringValue))
                    {
                        dictList.Add(temp[i].stringValue);
                    }
                }

                currentValue = dictList.Count;
                return currentValue >= taskRequirement;
            }
            else if (requirementType == TechTreeEnums.BuildInsideType.same)
            {

                var temp = dictonary.GetRecordsValue(insideWhoBuildName);

                ulong counter = 0;

                for (int i = 0; i < temp.Count; i++)
                {
                    // Only records whose inner name exactly equals whatInsideBuildName contribute.
                    if (temp[i].stringValue == whatInsideBuildName)
                    {
                        counter += temp[i].ulongValue;
                    }
                }
                currentValue = counter;

                return currentValue >= taskRequirement;
            }
            else
            {

                var temp = dictonary.GetRecordsValue(insideWhoBuildName);
                ulong counter = 0;

                for (int i = 0; i < temp.Count; i++)
                {

                    counter += temp[i].ulongValue;

                }
                currentValue = counter;

                return currentValue >= taskRequirement;
            }


        }

        /// <summary>
        /// Any build-inside event triggers a recheck, whatever host or inner building it names.
        /// </summary>
        public override void assigneEvents(TechTreeTechnology tech)
        {
            techToEvents = tech;

            GameEvents events = MonoSingleton<GameEvents>.Instance;
            events.OnBuildedInside += invokeEvent;
        }

        public override void unAssigneEvents()
        {
            GameEvents events = MonoSingleton<GameEvents>.Instance;
            events.OnBuildedInside -= invokeEvent;
        }

        /// <summary>
        /// Both event strings are ignored, because Condition re-reads the statistics by the
        /// configured names.
        /// </summary>
        public void invokeEvent(string a, string b)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
