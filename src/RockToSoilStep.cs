/*
 * Runs a tutorial step that finishes when the fertilizer's displayed soil amount reaches 10. Init
 * retargets the step to the greenhouse's Fertelizer object. UpdateStep shows the fertilizer soil
 * tip the first time that component is enabled, then parses the actualEarth text on every update.
 */
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

[CreateAssetMenuAttribute(fileName = "RockToSoilStep", menuName = "NewTutorials/GrowingPlants/RockToSoilStep", order = 9)]
public class RockToSoilStep : TutorialBaseStep
{
    private GreenHouse greenHouse;
    bool isTipDisplayed;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;
        tutorialObject =  greenHouse.fertelizer.gameObject;
        isTipDisplayed = false;
        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep()
    {
        // isTipDisplayed limits the tip to a single showing per Init, even while the component
        // stays enabled.
        if (!isTipDisplayed && tutorialObject.GetComponent<Fertelizer>().enabled)
        {
            isTipDisplayed = true;
            MonoSingleton<NotificationController>.Instance.ShowTip("PlantsGrowingFertilizerSoil");
        }
        base.UpdateStep();
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        var currentSoil = float.Parse(tutorialObject.GetComponent<Fertelizer>().actualEarth.text);
        // The threshold is inclusive: 10 finishes the step and 9.9 does not.
        if (currentSoil >= 10)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
