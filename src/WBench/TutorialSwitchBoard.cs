/*
 * Tutorial step that completes once the table's board rotation reaches the flip state set by
 * needflip on the asset.
 */
using UnityEngine;


namespace WBench {

    [CreateAssetMenu(fileName = "SwitchBoard", menuName = "WorkbenchTutorial/SwitchBoard", order = 23)]
    public class TutorialSwitchBoard : WorkbenchTutorialBaseStep
    {
        private WorkbenchTable currentController;
        private RotationWorkbench currentVariantRotation;
        /// <summary>
        /// The target flip state: true waits for the board to be flipped, false waits for it to be
        /// unflipped.
        /// </summary>
        public bool needflip;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            // The controller must be a WorkbenchTable; the rotation reference is cached once, here
            // in Init.
            currentController = controller as WorkbenchTable;
            currentVariantRotation = currentController.boardRotation;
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
            // This is an equality test, so if the board already matches at the start, the step
            // finishes on its first update.
            if (currentVariantRotation.isfliped == needflip)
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
