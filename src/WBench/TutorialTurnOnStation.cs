/*
 * Tutorial step that makes its station interactable and outlined on hit. It completes once that
 * station reports being turned on, then switches interaction and the outline off again.
 */
using UnityEngine;

namespace WBench {
    [CreateAssetMenu(fileName = "TurnOnStation", menuName = "WorkbenchTutorial/TurnOnStation", order = 5)]
    public class TutorialTurnOnStation : WorkbenchTutorialBaseStep
    {
        private BaseStation station;
        private BaseInteractableWorkbench interactable;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            interactable = tutorialObject.GetComponent<BaseInteractableWorkbench>();
            interactable.canInteract = true;
            interactable.createOutlineAtHit = true;
            // The object's interactable must be a StationInteractable; otherwise the cast gives
            // null and this line throws.
            station = (interactable as StationInteractable).station;

            // Checks at once, so a station that is already on finishes the step inside Init. In
            // that case the listener moves on to the next step before Init returns.
            UpdateStep();
        }

        public override void UpdateStep()
        {
            base.UpdateStep();

            if (CheckFinishCondition())
            {
                OnStepFinished();
            }
        }

        public override bool CheckFinishCondition()
        {
            if (station.isTurnedOn == true)
            {
                return true;
            }

            return false;
        }

        public override void OnStepFinished()
        {
            interactable.canInteract = false;
            interactable.createOutlineAtHit = false;

            base.OnStepFinished();
        }
    }
}
