/*
 * Tutorial step that completes on the frame the workbench input reports the hide-monitor button
 * pressed down.
 */
using UltimateSurvivalMod;
using UnityEngine;


namespace WBench {

    [CreateAssetMenu(fileName = "HideMonitor", menuName = "WorkbenchTutorial/HideMonitor", order = 1)]
    public class TutorialHideMonitor : WorkbenchTutorialBaseStep
    {
        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);
            // Logs the instance ID, which differs for each copy the controller instantiates from
            // the asset.
            Debug.Log(GetInstanceID());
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
            // Read on each update, so the step ends on the first frame the press is seen; a press
            // made before Init does not count.
            if (GameControllerSecond.RewiredInput.inputVarWorkbench.hideMonitorDown)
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
