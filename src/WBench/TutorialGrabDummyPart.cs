/*
 * A tutorial step asset that makes the tutorial object's DummyPart interactable, with a hit
 * outline. It finishes once the part reports that it has been switched. Init turns interaction on,
 * and UpdateStep polls isSwitched.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UltimateSurvival;

namespace WBench
{
    [CreateAssetMenuAttribute(fileName = "GrabDummy", menuName = "WorkbenchTutorial/GrabDummy", order = 11)]
    public class TutorialGrabDummyPart : WorkbenchTutorialBaseStep
    {
        private DummyPart part;

        public override void Init(BaseTable controller, TextMeshPro infoCanvas, TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
        {
            base.Init(controller, infoCanvas, infoCanvas2, notification, tutorialObject, listener);

            part = tutorialObject.GetComponent<DummyPart>();
            // Interaction and the outline are switched on here, so the dummy part only responds
            // once this step begins.
            part.interactable.canInteract = true;
            part.interactable.createOutlineAtHit = true;
        }

        public override void UpdateStep()
        {
            base.UpdateStep();
            if (CheckFinishCondition())
                OnStepFinished();
        }

        public override bool CheckFinishCondition()
        {
            return part.isSwitched;
        }

        public override void OnStepFinished()
        {
            base.OnStepFinished();
        }
    }
}
