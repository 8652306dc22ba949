/*
 * A consumption task. requirementType picks what is counted: either the consumptions recorded
 * under consumeName, or the combined consumptions of four fruit names. Values come from
 * statistics.playerStatistics.consumed, and reading stops once isCompleted latches.
 * taskRequirement is not assigned in this class, so the comparisons use the value it already
 * holds. Both requirement types listen to OnConsumed and forward to the owning technology.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "PlayerTask", menuName = "TechTree/TechTreeTask/PlayerTask", order = 4)]
    public class TreePlayerRecipe : TreeBaseReceipe
    {
        [SerializeField]
        private TechTreeEnums.PlayerRequirementType requirementType;

        public TechTreeEnums.PlayerRequirementType RequirementType { get => requirementType; }

        public string consumeName;

        private GlobalStatistics statistics;

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
        }

        public override bool CheckReceipeConditions() {

            // The singleton is fetched again in case Init has not cached it yet.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            // Any other requirementType returns false and leaves currentValue and isCompleted
            // untouched.
            switch (requirementType) {
                case TechTreeEnums.PlayerRequirementType.consume:
                    // The assignment both stores and returns the result, which latches completion
                    // for the next call.
                    return isCompleted = consumeCondition();
                case TechTreeEnums.PlayerRequirementType.consumeFruit:
                    return isCompleted = consumeFruitCondition();
                default:
                    return false;
            }

            }
        public bool consumeCondition() {
            // Only the record named by consumeName counts toward the requirement.
            currentValue = statistics.playerStatistics.consumed.GetRecordValue(consumeName).value;
            return currentValue >= taskRequirement;
        }
        public bool consumeFruitCondition() {
            // The sum is kept as a ulong: eating 2 Tomato and 3 Corn gives currentValue 5. Names
            // outside these four add nothing.
            ulong value = 0;

            value += statistics.playerStatistics.consumed.GetRecordValue("Tomato").value;
            value += statistics.playerStatistics.consumed.GetRecordValue("Potato").value;
            value += statistics.playerStatistics.consumed.GetRecordValue("Beetroot").value;
            value += statistics.playerStatistics.consumed.GetRecordValue("Corn").value;

            currentValue = value;
            return currentValue >= taskRequirement;
        }

        public override void assigneEvents(TechTreeTechnology tech) {

            techToEvents = tech;

            // Both supported types hook the same event. For any other type nothing is subscribed,
            // although techToEvents is still stored.
            switch (requirementType) {
                case TechTreeEnums.PlayerRequirementType.consume:
                    MonoSingleton<GameEvents>.Instance.OnConsumed += invokeEvent;
                    break;
                case TechTreeEnums.PlayerRequirementType.consumeFruit:
                    MonoSingleton<GameEvents>.Instance.OnConsumed += invokeEvent;
                    break;
            }

        }

        public override void unAssigneEvents() {
            // Mirrors assigneEvents, so a handler is removed only for the types that added one.
            switch (requirementType) {
                case TechTreeEnums.PlayerRequirementType.consume:
                    MonoSingleton<GameEvents>.Instance.OnConsumed -= invokeEvent;
                    break;
                case TechTreeEnums.PlayerRequirementType.consumeFruit:
                    MonoSingleton<GameEvents>.Instance.OnConsumed -= invokeEvent;
                    break;
            }
        }

        /// <summary>
        /// The consumed name and count are ignored; the owning technology re-checks, and the recipe
        /// recounts from the statistics.
        /// </summary>
        public void invokeEvent(string consumedName, ulong count) {
            techToEvents.checkRecipe(this);
        }


    }
}
