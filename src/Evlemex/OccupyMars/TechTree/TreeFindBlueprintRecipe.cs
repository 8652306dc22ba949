/*
 * Tracks a task that completes once a chosen tech board is no longer reported by BlueprintHolder,
 * with progress shown as 0 or 1. The owning technology rechecks it on each OnBlueprintFounded
 * event. techToEvents doubles as the subscribed flag, so repeated assign or unassign calls do
 * nothing, and events arriving after unsubscribing are ignored.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "FindBlueprintTask", menuName = "TechTree/TechTreeTask/FindBlueprintTask")]
    public class TreeFindBlueprintRecipe : TreeBaseReceipe
    {
        [SerializeField] TechBoard blueprintNedded;

        /// <Summary>
        /// //works in oposite to the filter, blueprintIsNotLocked
        /// </Summary>
        public override bool CheckReceipeConditions() {
            if (isCompleted)
                return isCompleted;
            // The result is negated: the task is done once CheckIfBlueprintExists returns false
            // for blueprintNedded, and isCompleted then stays true.
            isCompleted = !BlueprintHolder.Instance.CheckIfBlueprintExists(blueprintNedded);
            if (isCompleted) {
                currentValue = 1;
            }
            else {
                currentValue = 0;
            }
            return isCompleted;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override void assigneEvents(TechTreeTechnology tech) {
            // Guard against a second subscription, which would otherwise add InvokeEvent to the
            // event twice.
            if (techToEvents != null) return;
            techToEvents = tech;
            MonoSingleton<GameEvents>.Instance.OnBlueprintFounded += InvokeEvent;
        }

        public override void unAssigneEvents() {
            if (techToEvents == null) return;
            // Clearing the reference before unsubscribing lets a later assigneEvents subscribe
            // again and makes late events return early.
            techToEvents = null;
            MonoSingleton<GameEvents>.Instance.OnBlueprintFounded -= InvokeEvent;
        }

        public void InvokeEvent(TechBoard a) {
            if (techToEvents == null) return;
            techToEvents.checkRecipe(this);
        }

        /// <summary>
        /// Prefixes the translated task description with the blocked or unlocked label, chosen by
        /// isCompleted as last set by a check.
        /// </summary>
        public override string GetFullDescription() {
            string description = "";
            if (!isCompleted) {
                description = Language.Get(KeyTranslation.BlueprintTechtreeBlueprintBlockView) + ": " + Language.Get(receipeDescription);
            }
            else {
                description = Language.Get(KeyTranslation.BlueprintTechtreeBlueprintUnlockedView) + ": " + Language.Get(receipeDescription);
            }
            return description;
        }

        /// <summary>
        /// Calls UnlockSelectedBlueprint only while the holder still reports the board. The task
        /// itself completes on a later check only if the holder then stops reporting it.
        /// </summary>
        public void UnlockBlueprintIfNotUnlocked() {
            if (BlueprintHolder.Instance.CheckIfBlueprintExists(blueprintNedded)) {
                BlueprintHolder.Instance.UnlockSelectedBlueprint(blueprintNedded);
            }
        }
    }
}
