/*
 * A tutorial step asset that finishes once the part linked to the tutorial object's VariantShadow
 * is no longer marked as put away, meaning it has been fitted. UpdateStep polls that flag through
 * the shadow.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace WBench
{
    [CreateAssetMenuAttribute(fileName = "FitNewPart", menuName = "WorkbenchTutorial/FitNewPart", order = 12)]
    public class TutorialFitNewPart : WorkbenchTutorialBaseStep
    {
        private VariantShadow shadow;

        public override void Init(BaseTable controller, TextMeshPro infoCanvas, TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);
            // tutorialObject has to carry a VariantShadow, and the part is read through it on
            // every check.
            shadow = tutorialObject.GetComponent<VariantShadow>();
            Debug.Log(shadow);
        }

        public override void UpdateStep()
        {
            base.UpdateStep();
            if (CheckFinishCondition())
                OnStepFinished();
        }

        public override bool CheckFinishCondition()
        {
            return !shadow.part.partPutAway;
        }

        public override void OnStepFinished()
        {
            base.OnStepFinished();
        }
    }
}
