/*
 * Tutorial step whose only finish condition is input: it ends on the frame the pause-menu action
 * is pressed, and Init only forwards to the base setup.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PressESCStep", menuName = "NewTutorials/PressESCStep", order = 9)]
public class PressESCStep : TutorialBaseStep
{
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
    }
    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        if (GameControllerSecond.RewiredInput.inputVarDefault.pauseMenuDown) { return true; }
        return false;
    }
}
