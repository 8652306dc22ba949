/*
 * A tutorial step asset that lets the player grab one specific workbench object and finishes as
 * soon as that object is the one held. Init enables grabbing on the tutorial object. UpdateStep
 * compares it against the workbench grab controller's current object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UltimateSurvival;

namespace WBench
{
    [CreateAssetMenuAttribute(fileName = "GrabPart", menuName = "WorkbenchTutorial/GrabPart", order = 8)]
    public class TutorialGrabPart : WorkbenchTutorialBaseStep
    {
        private BaseInteractableWorkbench targetItem;

        public override void Init(BaseTable controller, TextMeshPro infoCanvas, TextMeshPro infoCanvas2,
            NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            targetItem = tutorialObject.GetComponent<BaseInteractableWorkbench>();

            // Both flags are set here, so the target becomes grabbable only when this step starts.
            targetItem.canGrab = true;
            targetItem.canInteract = true;
        }

        public override void UpdateStep()
        {
            base.UpdateStep();
            if (CheckFinishCondition())
                OnStepFinished();
        }

        public override bool CheckFinishCondition()
        {
            // This is a reference comparison, so grabbing any other object does not complete the
            // step; the controller must be a WorkbenchTable.
            return (controller as WorkbenchTable).grabController.currentGrabbedObject == targetItem; ;
        }

        public override void OnStepFinished()
        {
            base.OnStepFinished();
        }
    }
}
