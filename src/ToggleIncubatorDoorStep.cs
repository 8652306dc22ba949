/*
 * Runs a tutorial step that finishes once a Drawer on the tutorial object is in the state
 * targetValue. Init passes the object to base.Init and then caches its Drawer, and UpdateStep
 * compares Drawer.Open with targetValue on every update.
 */
using Evlemex.OccupyMars.BuildingRoomSystem.Tools;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenuAttribute(fileName = "ToggleIncubatorDoorStep", menuName = "NewTutorials/GrowingPlants/ToggleIncubatorDoorStep", order = 9)]
public class ToggleIncubatorDoorStep : TutorialBaseStep
{
    /// <summary>
    /// Value that Drawer.Open must equal for the step to finish.
    /// </summary>
    [SerializeField] private bool targetValue;
    private Drawer doorOpener;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        doorOpener = tutorialObject.GetComponent<Drawer>();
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
        if (doorOpener.Open == targetValue)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
