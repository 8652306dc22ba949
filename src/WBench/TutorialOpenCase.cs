/*
 * Tutorial step that completes once the CaseInteractableWorkbench on its object reports that it is
 * open.
 */
using UnityEngine;


namespace WBench {

    [CreateAssetMenu(fileName = "OpenCase", menuName = "WorkbenchTutorial/OpenCase", order = 10)]
    public class TutorialOpenCase : WorkbenchTutorialBaseStep
    {
        private CaseInteractableWorkbench caseToOpen;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            // The object must carry a CaseInteractableWorkbench, or the finish check throws on the
            // null reference.
            caseToOpen = tutorialObject.GetComponent<CaseInteractableWorkbench>();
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
            // Polled on each update, so a case that is already open when the step starts finishes
            // the step on the first update.
            if (caseToOpen.isOpen)
            {
                return true;
            }
            return false;
        }

        public override void OnStepFinished()
        {
            base.OnStepFinished();
        }
    }
}
