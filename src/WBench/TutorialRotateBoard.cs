/*
 * Tutorial step that completes once the board-rotate input has been held in both directions, each
 * for more than 0.1 seconds in total.
 */
using UltimateSurvivalMod;
using UnityEngine;


namespace WBench {
    [CreateAssetMenu(fileName = "RotateBoard", menuName = "WorkbenchTutorial/RotateBoard", order = 2)]
    public class TutorialRotateBoard : WorkbenchTutorialBaseStep
    {
        /// <summary>
        /// Reset in Init and on finish, so each run of this instance starts counting from zero.
        /// </summary>
        public bool leftRotationHolded, rightRotationHolded;
        public float leftRotationDuration, rightRotationDuration;
        private float rotateDuration = 0.1f;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);
            
            leftRotationHolded = rightRotationHolded = false;
            leftRotationDuration = rightRotationDuration = 0f;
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
            // A negative axis counts as left and a positive one as right; zero adds to neither.
            // Time adds up across separate presses, so one unbroken hold is not required.
            if (GameControllerSecond.RewiredInput.inputVarWorkbench.rotateBoard < 0f)
            {
                leftRotationDuration += Time.deltaTime;
            }
            else if (GameControllerSecond.RewiredInput.inputVarWorkbench.rotateBoard > 0f)
            {
                rightRotationDuration += Time.deltaTime;
            }

            // The test is strictly greater than 0.1. At 0.02 s per frame, five frames give 0.1 and
            // do not pass, while six give 0.12 and do.
            leftRotationHolded = leftRotationDuration > rotateDuration;
            rightRotationHolded = rightRotationDuration > rotateDuration;

            return (leftRotationHolded && rightRotationHolded);
        }

        public override void OnStepFinished()
        {
            leftRotationHolded = rightRotationHolded = false;
            leftRotationDuration = rightRotationDuration = 0f;
            base.OnStepFinished();
        }
    }
}
