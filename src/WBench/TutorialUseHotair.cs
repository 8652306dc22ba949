/*
 * Tutorial step that completes once the VariantPart on its object is no longer broken, or once its
 * current repair recipe needs only the Hand tool.
 */
using UnityEngine;


namespace WBench {

    [CreateAssetMenu(fileName = "UseHotair", menuName = "WorkbenchTutorial/UseHotair", order = 7)]
    public class TutorialUseHotair : WorkbenchTutorialBaseStep
    {
        private VariantPart currentPart;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            // The object must carry a VariantPart, or the finish check throws.
            currentPart = tutorialObject.GetComponent<VariantPart>();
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
            // Either test ends the step, so a part that is still broken passes as soon as its
            // current recipe's required tool is Hand.
            if (!currentPart.isBroken || currentPart.repairProfile.currentRecipe.requiredToolToRepair == WorkbenchEnums.ToolType.Hand)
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
