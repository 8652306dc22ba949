/*
 * Tutorial step that finishes once the player interacts with the greenhouse monitor. Init reads
 * the monitor from the TutorialPlantsReferenceHelper on the tutorial object, activates it and
 * listens to its DoOnInteract event. The callback only sets a flag; UpdateStep polls
 * CheckFinishCondition, which drops the listener the first time it returns true.
 */
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.TechnologiesSystem.Misc;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Tutorial.PlantsGrowing.PlantsGrowingSteps
{
    [CreateAssetMenu(
        fileName = "InteractPanelStep",
        menuName = "NewTutorials/GrowingPlants/InteractPanelStep",
        order = 9)]
    public class InteractWithControlPanel : TutorialBaseStep
    {
        private bool isInteracting;
        private StatusPanel incubatorsPanel;
        private GreenHouse greenHouse;
        private TutorialPlantsReferenceHelper tutorialPlantsReferenceHelper;
        private Monitor2 monitor;

        public override void Init(GameObject tutorialObject, NewTutorialController listener)
        {
            tutorialPlantsReferenceHelper = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>();
            greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;
            incubatorsPanel = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().StatusPanel;
            monitor = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().Monitor;
            monitor.gameObject.SetActive(true);
            monitor.DoOnInteract.AddListener(SetIsInteracting);
            // Reset on every Init because the step is an asset whose fields outlive a single run.
            isInteracting = false;
            // The monitor, not the helper object, is what base.Init receives as the step's object.
            tutorialObject = monitor.gameObject;
            base.Init(tutorialObject, listener);
            UpdateQuestDisplayerText();
        }

        public override void UpdateStep()
        {
            base.UpdateStep();
            if (CheckFinishCondition())
            {
                OnStepFinished();
            }
        }

        private void SetIsInteracting()
        {
            isInteracting = true;
        }

        /// <summary>
        /// Has a side effect: the first true result also unsubscribes SetIsInteracting.
        /// </summary>
        public override bool CheckFinishCondition()
        {
            if (isInteracting)
            {
                monitor.DoOnInteract.RemoveListener(SetIsInteracting);
                return true;
            }
            return false;
        }
    }
}
