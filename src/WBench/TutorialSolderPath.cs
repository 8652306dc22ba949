/*
 * Tutorial step that breaks the table's path and outlines the PathPart that owns its object. It
 * completes once that part's line renderer is disabled.
 */
using cakeslice;
using UnityEngine;


namespace WBench {

    [CreateAssetMenu(fileName = "SolderPath", menuName = "WorkbenchTutorial/SolderPath", order = 14)]
    public class TutorialSolderPath : WorkbenchTutorialBaseStep
    {
        private PathPart path;
        private Outline pathOutline;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);
            (controller as WorkbenchTable).BreakPath();

            // Found on the object or one of its ancestors; that PathPart also needs an Outline
            // component, since the next line reads it.
            path = tutorialObject.GetComponentInParent<PathPart>();
            pathOutline = path.GetComponent<Outline>();
            pathOutline.enabled = true;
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
            if (!path.lineRenderer.enabled)
            {
                return true;
            }
            return false;
        }

        public override void OnStepFinished()
        {
            // Removes the path outline this step turned on, before the base cleanup runs.
            pathOutline.enabled = false;
            base.OnStepFinished();
        }
    }
}
