/*
 * Tutorial step that completes once the CapsuleCollider on its object has been disabled by other
 * code.
 */
using UnityEngine;

namespace WBench {

    [CreateAssetMenu(fileName = "OneSpot", menuName = "WorkbenchTutorial/OneSpot", order = 7)]
    public class TutorialOneSpot : WorkbenchTutorialBaseStep
    {
        private Collider currentPart;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            // The object must carry a CapsuleCollider; otherwise GetComponent returns null and the
            // finish check throws.
            currentPart = tutorialObject.GetComponent<CapsuleCollider>();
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
            // Checked on each update; the step ends on the first update after the collider's
            // enabled flag turns false.
            if (!currentPart.enabled)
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
