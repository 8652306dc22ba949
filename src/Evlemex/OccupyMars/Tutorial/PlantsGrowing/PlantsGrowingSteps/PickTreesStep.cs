/*
 * Tutorial step that ends when the greenhouse shelf holding plantSpecialName has no plants left.
 * Init scans the greenhouse shelves and points the step at the matching shelf. It finishes at once
 * if every shelf with a plant container is already empty; otherwise UpdateStep polls the shelf's
 * plant count.
 */
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.TechnologiesSystem.Misc;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Tutorial.PlantsGrowing.PlantsGrowingSteps
{
    [CreateAssetMenu(
       fileName = "PickTreesStep",
       menuName = "NewTutorials/GrowingPlants/PickTreesStep",
       order = 9)]
    public class PickTreesStep : TutorialBaseStep
    {
        [SerializeField] private string plantSpecialName;
        private GreenHouse greenHouse;
        private GameObject originContainer;
        private Shelf shelfTarget;
        private bool allShelvesEmpty;

        public override void Init(GameObject tutorialObject, NewTutorialController listener)
        {
            greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;
            allShelvesEmpty = true;
            shelfTarget = null;
            // Only shelves with a BasePlantsContainer are counted, and if several match the name
            // the last one is used. allShelvesEmpty stays true only if each such shelf has 0
            // plants; counts of 0 and 3 make it false.
            foreach (Shelf shelf in greenHouse.shelfs)
            {
                BasePlantsContainer plantsContainer;
                if (shelf.TryGetComponent(out plantsContainer))
                {
                    if (plantsContainer.mySpecieName == plantSpecialName)
                    {
                        shelfTarget = shelf;
                        tutorialObject = shelf.gameObject;
                    }
                    allShelvesEmpty = allShelvesEmpty && shelf.plantsCount == 0;
                }
            }
            // tutorialObject is the matched shelf here, or the original object when nothing
            // matched; originContainer keeps that same object.
            base.Init(tutorialObject, listener);
            originContainer = tutorialObject;

            // With nothing to pick, the step finishes here instead of waiting for the first
            // UpdateStep.
            if (allShelvesEmpty)
            {
                OnStepFinished();
            }
        }

        public override void UpdateStep()
        {
            if (CheckFinishCondition())
            {
                OnStepFinished();
            }
        }

        /// <summary>
        /// Done once the matched shelf holds no plants, or at once when no shelf matched.
        /// </summary>
        public override bool CheckFinishCondition()
        {
            return shelfTarget == null || shelfTarget.plantsCount == 0;
        }
    }
}
