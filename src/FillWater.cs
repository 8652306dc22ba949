/*
 * A tutorial step asset that finishes when the Button on the tutorial object is clicked. The click
 * listener added in Init sets wasClicked, and UpdateStep polls it.
 */
using Evlemex.OccupyMars.UI;
using UltimateSurvivalMod;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "PickupItemOptionalStep", menuName = "NewTutorials/BasicBuilding/FillWaterStep", order = 24)]
    public class FillWater : TutorialBaseStep
    {
    bool wasClicked = false;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
        {
        base.Init(tutorialObject, listener);
        // wasClicked becomes true only through this listener or a direct ChangeToTrue call.
        tutorialObject.GetComponent<Button>().onClick.AddListener(() => ChangeToTrue());
    }
    public override void UpdateStep()
        {
        base.UpdateStep();
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }
    public void ChangeToTrue()
        {
        wasClicked = true;
    }
    public override bool CheckFinishCondition()
    {
        return wasClicked;
    }
}
