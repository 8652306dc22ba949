/*
 * A tutorial step asset that finishes when the workbench zoom camera reaches the profile number
 * set in status. Init locates the camera once. Each UpdateStep call then compares its current
 * profile number and finishes the step as soon as the two match.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UltimateSurvival;

namespace WBench
{
    [CreateAssetMenu(fileName = "ChangeMonitorDisplay", menuName = "WorkbenchTutorial/ChangeMonitorDisplay", order = 3)]
    public class TutorialChangeMonitorDisplay : WorkbenchTutorialBaseStep
    {
        /// <summary>
        /// Profile number the camera must reach; it is set per asset in the inspector.
        /// </summary>
        public int status;

        private ZoomCameraWorkbench zoomCamera;

        public override void Init(BaseTable controller, TextMeshPro infoCanvas, TextMeshPro infoCanvas2,
            NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);
            // Looked up once, so the step depends on a ZoomCameraWorkbench being present in the
            // scene when Init runs.
            zoomCamera = FindObjectOfType<ZoomCameraWorkbench>();
        }

        public override void UpdateStep()
        {
            base.UpdateStep();
            if (CheckFinishCondition())
                OnStepFinished();
        }

        public override bool CheckFinishCondition()
        {
            return zoomCamera.currentProfileNumber == status;
        }

        public override void OnStepFinished()
        {
            base.OnStepFinished();

        }
    }
}
