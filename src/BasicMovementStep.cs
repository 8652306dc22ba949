/*
 * Tutorial step that finishes once the player enters a trigger. Init reads the PlayerEntryCheck
 * from the tutorial object, and UpdateStep polls its flag each frame.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "BasicMovementStep", menuName = "NewTutorials/BasicMovement/BasicMovementStep", order = 9)]
public class BasicMovementStep : TutorialBaseStep
{
    public PlayerEntryCheck colliderObj;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // This overwrites any inspector value. The tutorial object must carry a PlayerEntryCheck,
        // since CheckFinishCondition reads it without a null check.
        colliderObj = tutorialObject.GetComponent<PlayerEntryCheck>();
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
        if (colliderObj.IsPlayerEntered)
        {
            return true;
        }

        return false;
    }
}
