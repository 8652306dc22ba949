/*
 * Tutorial step that makes its object interactable with an outline on hit. It completes once the
 * table's grab controller holds a tool of the configured type.
 */
using UltimateSurvival;
using UnityEngine;


namespace WBench {

    [CreateAssetMenu(fileName = "GrabTool", menuName = "WorkbenchTutorial/GrabTool", order = 6)]
    public class TutorialGrabTool : WorkbenchTutorialBaseStep
    {
        /// <summary>
        /// Tool type the grabbed tool must match; set on the asset.
        /// </summary>
        public WorkbenchEnums.ToolType requredTool;

        public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            BaseInteractableWorkbench interactable = this.tutorialObject.GetComponent<BaseInteractableWorkbench>();
            interactable.canInteract = true;
            interactable.createOutlineAtHit = true;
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
            // The controller must be a WorkbenchTable; otherwise the as cast yields null and this
            // line throws.
            if ((controller as WorkbenchTable).grabController.currentGrabbedObject == null) {
                return false;
            }
            // The type check comes first, and && stops before the cast for anything that is not a
            // tool, so the ToolInteractableWorkbench cast only runs on tools.
            if ((controller as WorkbenchTable).grabController.currentGrabbedObject.TypeOfInteractable == WorkbenchEnums.InteractableType.Tool && 
            ((controller as WorkbenchTable).grabController.currentGrabbedObject as ToolInteractableWorkbench).typeOfTool == requredTool)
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
