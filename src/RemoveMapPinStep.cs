/*
 * Tutorial step that finishes once the helper's test pin stops being tracked, that is, when its
 * tracking color becomes NONE.
 */
using Evlemex.OccupyMars.Minimap;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
[CreateAssetMenu(fileName = "RemoveMapPinStep", menuName = "NewTutorials/MapRadarTutorial/RemoveMapPinStep", order = 9)]

public class RemoveMapPinStep : TutorialBaseStep
{
    MapRadarTutorialHelper helper;
    [SerializeField] MapPin pin;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        TargetManager.Instance.ClearMissionTargets();
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();
        // Copies helper.createdPin, which InitTestPin assigns; any serialized value in pin is
        // overwritten here.
        pin = helper.createdPin;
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
        // Polled each frame from UpdateStep, which finishes the step as soon as this turns true.
        return pin.TrackButtonColor == TrackButtonColor.NONE;
    }
    public override void OnStepFinished()
    {
        base.OnStepFinished();
    }
}
