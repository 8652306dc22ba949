/*
 * Tutorial step that outlines its object on hit. It completes once the table's input raycast hits
 * the first broken part of the current variant.
 */
using UnityEngine;


namespace WBench {

    [CreateAssetMenu(fileName = "LookAtPart", menuName = "WorkbenchTutorial/LookAtPart", order = 4)]
    public class TutorialLookAtPart : WorkbenchTutorialBaseStep
    {
        private BaseInteractableWorkbench part;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            part = this.tutorialObject.GetComponent<BaseInteractableWorkbench>();
            part.canInteract = true;
            part.createOutlineAtHit = true;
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
            // Compares against brokenParts[0] of the current variant, not the tutorial object's
            // own component. That list must be non-empty and the controller must be a
            // WorkbenchTable.
            if ((controller as WorkbenchTable).inputController.hitObject == (controller as WorkbenchTable).currentVariant.brokenParts[0].interactable)
            {
                return true;
            }
            return false;
        }

        public override void OnStepFinished()
        {
            // Only the hit outline is turned off when the step finishes; the object stays
            // interactable.
            part.createOutlineAtHit = false;
            base.OnStepFinished();
        }
    }
}
