/*
 * A tutorial step asset that finishes once the part the player was holding at Init is put away.
 * Init takes that part from the workbench grab controller. UpdateStep then polls the part's
 * partPutAway flag.
 */
using TMPro;
using UnityEngine;
using UltimateSurvival;

namespace WBench
{
    [CreateAssetMenu(fileName = "RelocatePart", menuName = "WorkbenchTutorial/RelocatePart", order = 9)]
    public class TutorialDropPart : WorkbenchTutorialBaseStep
    {
        private VariantPart currentPart;

        public override void Init(BaseTable controller, TextMeshPro infoCanvas, TextMeshPro infoCanvas2,
            NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            var localController = controller as WorkbenchTable;
            // Init must run while a VariantPart is grabbed and the controller is a WorkbenchTable;
            // the part captured here stays fixed for the whole step.
            currentPart = localController.grabController.currentGrabbedObject.GetComponent<VariantPart>();
        }

        public override void UpdateStep()
        {
            base.UpdateStep();
            if (CheckFinishCondition())
                OnStepFinished();
        }

        public override bool CheckFinishCondition()
        {
            return currentPart.partPutAway;
        }

        public override void OnStepFinished()
        {
            base.OnStepFinished();
        }
    }
}
