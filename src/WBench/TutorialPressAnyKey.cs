/*
 * Tutorial step that completes on the first update where any button on the default input map is
 * pressed down.
 */
using UnityEngine;


namespace WBench {
    [CreateAssetMenu(fileName = "PressAnyKey", menuName = "WorkbenchTutorial/PressAnyKey", order = 22)]
    public class TutorialPressAnyKey : WorkbenchTutorialBaseStep
    {
        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification,
            GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);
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
            // Read only on updates; Init does not check it, so the press must come after the step
            // has started.
            return UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.anyButtonDown;
        }

        public override void OnStepFinished()
        {
            base.OnStepFinished();
        }
    }
}
