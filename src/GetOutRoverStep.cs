/*
 * Mirror of the get-in step. Init can switch away from the third-person camera, marks the rover
 * chair with a mission point and shows an optional tip. UpdateStep finishes once rover.isInside
 * becomes false, destroying the marker.
 */
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;

[CreateAssetMenuAttribute(fileName = "GetOutRoverStep", menuName = "NewTutorials/Shredder/GetOutRoverStep", order = 9)]
public class GetOutRoverStep : TutorialBaseStep {
    [SerializeField]
    private string tipName;
    private RoverEnabler rover;
    [SerializeField]
    private bool changeCamera;

    public override void Init(GameObject tutorialObject, NewTutorialController listener) {
        // The camera is toggled only while the third-person camera object is active, so a player
        // already in the other view is not switched back.
        if (changeCamera) {
            if (UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.TPPCameraScript.gameObject.activeSelf) {
                UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.changeCamera();
            }
        }
        rover = FindObjectOfType<RoverEnabler>();
        tutorialObject = MonoSingleton<TutorialHelper>.Instance.CreateObjectForMissionPoint(rover.RoverChair.transform, new Vector3(0, 0.5f, 0));
        if (tipName != "") {
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);
        }
        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    public override void UpdateStep() {
        base.UpdateStep();
        if (CheckFinishCondition()) {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition() {
        // If the player is already outside when the step starts, the step finishes on its first
        // update.
        if (!rover.isInside) {
            return true;
        } else {
            return false;
        }
    }

    public override void OnStepFinished() {
        MonoSingleton<TutorialHelper>.Instance.DestroyObjectForMissionPoint();
        base.OnStepFinished();
    }
}
