/*
 * Tutorial step that caches the RoverEntryCheck on the tutorial object in Init, then polls it on
 * every UpdateStep and hands off to the base finish handling once it reports the player has
 * entered.
 */
using UnityEngine;
using UltimateSurvival;

[CreateAssetMenu(fileName = "BasicRoverMovementStep", menuName = "NewTutorials/BasicMovement/BasicRoverMovementStep", order = 9)]
public class BasicRoverMovementStep : TutorialBaseStep {
    private RoverEntryCheck colliderObj;
    
    public override void Init(GameObject tutorialObject, NewTutorialController listener) {
        // Fetched before base.Init so the component is already cached when the first UpdateStep
        // polls it.
        colliderObj = tutorialObject.GetComponent<RoverEntryCheck>();
        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep() {
        base.UpdateStep();
        if (CheckFinishCondition()) {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition() {
        if (colliderObj.IsPlayerEntered) {
            return true;
        }
        else {
            return false;
        }
    }

    public override void OnStepFinished() {
        base.OnStepFinished();
    }
} 
