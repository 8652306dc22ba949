/*
 * Tutorial step with no scene target that finishes on the frame the first hotbar key is pressed,
 * as read from the input wrapper.
 */
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "GetCableStep", menuName = "NewTutorials/GetCableStep", order = 9)]
public class GetCableStep : TutorialBaseStep
{
    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.hotbar1Down) { return true; } //hotbar1
        return false;
    }
}
