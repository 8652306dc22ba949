/*
 * Tutorial step that finishes when the player presses cancel or the first hotbar key, with no
 * scene target to check.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PressButtonStep", menuName = "NewTutorials/PressButtonStep", order = 9)]
public class PressButtonStep : TutorialBaseStep
{
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // Passes null in place of the given object, so the base setup receives no tutorial object
        // for this step.
        base.Init(null, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        if (GameControllerSecond.RewiredInput.inputVarDefault.cancelDown || GameControllerSecond.RewiredInput.inputVarPlayerMovement.hotbar1Down) { return true; } //cancel or hotbar1
        return false;
    }
}
