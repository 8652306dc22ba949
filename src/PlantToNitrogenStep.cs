/*
 * Runs a tutorial step that finishes when the fertilizer's displayed nitrogen value rises above
 * the value it showed when the step began. Init retargets the step to the greenhouse's Fertelizer
 * object and parses its actualNitrogen text as a baseline. CheckFinishCondition reparses that text
 * on every update.
 */
using Evlemex.OccupyMars.PlantSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "PlantToNitrogenStep", menuName = "NewTutorials/GrowingPlants/PlantToNitrogenStep", order = 9)]
public class PlantToNitrogenStep : TutorialBaseStep
{
    private GreenHouse greenHouse;
    private float currentNitrogen;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;
        tutorialObject =  greenHouse.fertelizer.gameObject;
        // float.Parse follows the current culture and throws if the text is not a number.
        currentNitrogen = float.Parse(tutorialObject.GetComponent<Fertelizer>().actualNitrogen.text);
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
        var currentValue = float.Parse(tutorialObject.GetComponent<Fertelizer>().actualNitrogen.text);
        // The comparison is strict: with a baseline of 3, a value of 3.5 finishes the step and 3
        // does not.
        if (currentNitrogen < currentValue)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
