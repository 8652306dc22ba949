/*
 * A task that reads no statistics and hooks no events. Its state changes only if something else
 * sets isCompleted, and it reports progress as 1 or 0.
 */
using Statistics;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;
namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "TestTask", menuName = "TechTree/TechTreeTask/TestTask", order = 2)]
    public class TreeTestTask:TreeBaseReceipe
    {
        public Dictionary<string, int> dict;

        public override void Init() {
            base.Init();
        }

        public override float GetCurrentTaskValue() {
            // Progress is 1 when the task is completed and 0 otherwise.
            return isCompleted ? 1 : 0;
        }

        public override bool CheckReceipeConditions()
        {
            // Nothing is recomputed; the stored flag is the whole answer.
            return isCompleted;
        }

        public override void assigneEvents(TechTreeTechnology tech) {

        }
        public override void unAssigneEvents() {

        }
    }
}
