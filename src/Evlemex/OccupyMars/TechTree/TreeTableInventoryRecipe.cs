/*
 * Completes when the remote panel of the owning technology's tech tree panel reports at least
 * itemCount of itemname. It reads no global statistics and does not latch: every check recomputes
 * the count and can set isCompleted back to false. While the task is assigned,
 * OnTechTreeInventoryExit triggers a re-check.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "ItemsTask", menuName = "TechTree/TableTask/ItemsTask", order = 1)]
    public class TreeTableInventoryRecipe : TreeBaseReceipe
    {
        public string itemname;
        public int itemCount;

        public override void Init() {
            base.Init();
            taskRequirement = itemCount;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {
            // Without a bound technology, or outside remote mode, the check returns false and
            // leaves currentValue and isCompleted unchanged.
            if (techToEvents == null || !techToEvents.PanelTechTree.InRemoteMode) return false;

            // The panel's count replaces the previous value on every check, so it can go down as
            // well as up.
            currentValue = techToEvents.PanelTechTree.RemotePanel.getItemCount(itemname);
            isCompleted = CheckRequirement();
            return isCompleted;
        }


        private bool CheckRequirement() {
            // taskRequirement was copied from itemCount in Init; the comparison is inclusive.
            return currentValue >= taskRequirement;
        }

        public override void assigneEvents(TechTreeTechnology tech) {

            techToEvents = tech;
            GameEvents e = MonoSingleton<GameEvents>.Instance;
            e.OnTechTreeInventoryExit += invokeEvent;
        }

        public override void unAssigneEvents() {
            GameEvents e = MonoSingleton<GameEvents>.Instance;
            e.OnTechTreeInventoryExit -= invokeEvent;
        }

    }
}
