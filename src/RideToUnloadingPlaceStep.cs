/*
 * Tutorial step that waits until the player is inside the scene's LimoOnTrigger zone while Trailer
 * reports it is on the drop zone. Init subscribes to the trigger's enter and exit events to track
 * whether the player is inside, and marks the trigger with a mission point three units below it.
 */
using UnityEngine;
using UltimateSurvival;

[CreateAssetMenuAttribute(fileName = "RideToUnloadingPlaceStep", menuName = "NewTutorials/Shredder/RideToUnloadingPlaceStep", order = 9)]
public class RideToUnloadingPlaceStep : TutorialBaseStep {
    private RoverEnabler rover;
    private LimoOnTrigger unloadingTrigger;
    private bool isPlayerEntered;

    public override void Init(GameObject tutorialObject, NewTutorialController listener) {
        rover = FindObjectOfType<RoverEnabler>();
        unloadingTrigger = FindObjectOfType<LimoOnTrigger>();
        unloadingTrigger.OnEnter.AddListener(PlayerEntered);
        unloadingTrigger.OnExit.AddListener(PlayerExit);
        tutorialObject = MonoSingleton<TutorialHelper>.Instance.CreateObjectForMissionPoint(unloadingTrigger.transform, new Vector3(0, -3, 0));
        isPlayerEntered = false;
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    public void PlayerEntered() {
        isPlayerEntered = true;
    }

    public void PlayerExit() {
        isPlayerEntered = false;
    }

    public override void UpdateStep() {
        base.UpdateStep();
        if (CheckFinishCondition()) {
            OnStepFinished();
        }
    }    

    public override bool CheckFinishCondition() {
        // Both conditions must hold on the same frame, and leaving the trigger clears the entry
        // flag again.
        if (isPlayerEntered && Trailer.isOnDropZone) {
            return true;
        } else {
            return false;
        }            
    }

    public override void OnStepFinished() {
        MonoSingleton<TutorialHelper>.Instance.DestroyObjectForMissionPoint();
        base.OnStepFinished();
        // Zeroes the rover rigidbody's velocity after the step finishes, so the vehicle stops at
        // the unloading place.
        rover.vehicleController.vehicleRigidbody.velocity = new Vector3(0, 0, 0);
    }
}
