/*
 * Tutorial step that lets its object be interacted with and grabbed. It completes once the grab
 * controller holds nothing.
 */
using UnityEngine;

namespace WBench {

    [CreateAssetMenu(fileName = "LeaveItem", menuName = "WorkbenchTutorial/LeaveItem", order = 13)]
    public class TutorialLeftItem : WorkbenchTutorialBaseStep
    {
        private BaseInteractableWorkbench interac;
        
        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            interac = tutorialObject.GetComponent<BaseInteractableWorkbench>();
            interac.canInteract = true;
            // Turns on grabbing in addition to interaction for this object.
            interac.canGrab = true;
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
            // The step completes whenever no object is grabbed, so if nothing is held when it
            // starts, it finishes on its first update. The controller must be a WorkbenchTable.
            if ((controller as WorkbenchTable).grabController.currentGrabbedObject != null)
            {
                return false;
            }
            return true;
        }

        public override void OnStepFinished()
        {
            base.OnStepFinished();
        }
    }
}
