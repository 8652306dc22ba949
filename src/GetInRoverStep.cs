/*
 * Tutorial step that asks the player to get into the rover. Init finds the scene's RoverEnabler,
 * enables it, places a mission marker above the rover chair and optionally shows a tip. UpdateStep
 * then polls rover.isInside, and once it is true the marker is destroyed before the base finish
 * runs.
 */
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;

[CreateAssetMenuAttribute(fileName = "GetInRoverStep", menuName = "NewTutorials/Shredder/GetInRoverStep", order = 9)]
public class GetInRoverStep : TutorialBaseStep {
    [SerializeField]
    private string tipName;
    private RoverEnabler rover;

    public override void Init(GameObject tutorialObject, NewTutorialController listener) {
        rover = FindObjectOfType<RoverEnabler>();
        rover.enabled = true;
        // The marker replaces the passed tutorial object, so base.Init works with a point half a
        // unit above the chair rather than the caller's object.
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
        if (rover.isInside) {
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
