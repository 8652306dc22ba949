/*
 * Tutorial step that waits for the rover door to reach a target state. Init places a mission
 * marker either above the rover door or on the DoorOpener named leverName among the children of
 * the rover's parent. The marker is destroyed when the step finishes.
 */
using UnityEngine;
using UltimateSurvival;

[CreateAssetMenuAttribute(fileName = "OpenRoverDoorStep", menuName = "NewTutorials/Shredder/OpenRoverDoorStep", order = 9)]
public class OpenRoverDoorStep : TutorialBaseStep {
    private RoverEnabler rover;
    [SerializeField]
    private bool targetStatus = true;
    [SerializeField]
    private bool useDoorLever;
    [SerializeField]
    private string leverName;

    public override void Init(GameObject tutorialObject, NewTutorialController listener) {            
        rover = FindObjectOfType<RoverEnabler>();
        DoorOpener lever = FindRoverLever();
        if (!useDoorLever) {
            tutorialObject = MonoSingleton<TutorialHelper>.Instance.CreateObjectForMissionPoint(rover.roverDoor.transform, new Vector3(0, 1, 0));
        } else if(lever != null) {
            tutorialObject = MonoSingleton<TutorialHelper>.Instance.CreateObjectForMissionPoint(lever.transform, new Vector3(0, 0, 0));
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
        // When the target is open, the step also finishes if the player is already inside the
        // rover; when the target is closed, only a closed door finishes it.
        if (targetStatus) {
            if (rover.roverDoor.Open || rover.isInside) {
                return true;
            }
        } else {
            if (rover.roverDoor.Open == targetStatus) {
                return true;
            }
        }
        return false;
    }

    private DoorOpener FindRoverLever() {
        foreach (DoorOpener doorOpener in rover.transform.parent.GetComponentsInChildren<DoorOpener>()) {
            if (doorOpener.gameObject.name == leverName) {
                return doorOpener;
            }
        }
        return null;
    }

    public override void OnStepFinished() {
        MonoSingleton<TutorialHelper>.Instance.DestroyObjectForMissionPoint();
        base.OnStepFinished();            
    }
}
