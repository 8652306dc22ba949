/*
 * Runs a tutorial step that finishes once the food processing unit's shelf is no longer empty.
 * Init caches the FoodProcessingUnit on the given object, and UpdateStep checks shelfIsEmpty on
 * every update.
 */
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "PrintFoodStep", menuName = "NewTutorials/GrowingPlants/PrintFoodStep", order = 9)]
public class PrintFoodStep : TutorialBaseStep
{
    private FoodProcessingUnit foodProcessingUnit;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        foodProcessingUnit = tutorialObject.GetComponent<FoodProcessingUnit>();
        base.Init(tutorialObject, listener);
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
        if (!foodProcessingUnit.shelfIsEmpty())
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
