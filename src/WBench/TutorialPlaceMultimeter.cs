/*
 * Tutorial step that completes once the tip object of the PathEndingPoint that owns its object is
 * deactivated.
 */
using UnityEngine;


namespace WBench {

    [CreateAssetMenu(fileName = "PlaceMultimeter", menuName = "WorkbenchTutorial/PlaceMultimeter", order = 15)]
    public class TutorialPlaceMultimeter : WorkbenchTutorialBaseStep
    {
        private PathEndingPoint pathEnding;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            // Searches the object and then its ancestors, so the tutorial object can be a child of
            // the path ending.
            pathEnding = tutorialObject.GetComponentInParent<PathEndingPoint>();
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
            // activeSelf reads the tip's own flag, so an inactive parent on its own does not
            // finish the step.
            if (!pathEnding.tip.activeSelf)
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
