/*
 * Tutorial step that waits for one map-pin action chosen by whichAction: creating a pin, setting a
 * tracking color on a pin, or adding a pin to the pins list. Init records the count that the
 * chosen action is measured against. CheckFinishCondition, polled every frame from UpdateStep,
 * compares against that count.
 */
using Evlemex.OccupyMars.Minimap;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenuAttribute(fileName = "MapRadarPinStep", menuName = "NewTutorials/MapRadarTutorial/MapRadarPinStep", order = 9)]

public class MapRadarPinStep : TutorialBaseStep
{
    MapRadarTutorialHelper helper;
    [SerializeField] ActionType whichAction;
    int startPinId;
    int mapPinsElementsCount;
    BaseMap baseMap;
    [SerializeField] MapPin createdPin;

    enum ActionType
    {
        CREATE_PIN,
        CHANGE_PIN_COLOR,
        ADD_PIN_TO_LIST,
    }
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        TargetManager.Instance.ClearMissionTargets();
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();
        baseMap = helper.basePanel.BaseMap;
        switch (whichAction)
        {
            case ActionType.CREATE_PIN:
                // Snapshot of the pin count: with 2 pins at start, the step finishes once a third
                // exists.
                startPinId = baseMap.MapPins.Count;
                break;
            // Nothing to record here, because this case inspects the current pins directly.
            case ActionType.CHANGE_PIN_COLOR:
                    break;
            case ActionType.ADD_PIN_TO_LIST:
                mapPinsElementsCount = baseMap.MapPinsList.Elements.Count;
                break;
        }     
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
        switch (whichAction)
        {
            case ActionType.CREATE_PIN:
                return baseMap.MapPins.Count > startPinId;

            case ActionType.CHANGE_PIN_COLOR:
                int i = 0;

                foreach (MapPin pin in baseMap.MapPins)
                {
                    // Any pin other than the helper's test pin that has a tracking color counts.
                    // The test pin is excluded because InitTestPin already makes it yellow.
                    if (pin.TrackButtonColor != TrackButtonColor.NONE && pin != helper.createdPin)
                    {
                        return true;
                    }
                    Debug.Log(i + " " + pin);
                    i++;
                }   
                break;

            case ActionType.ADD_PIN_TO_LIST:
                // Growth of the list's Elements count past the Init snapshot ends the step.
                return baseMap.MapPinsList.Elements.Count > mapPinsElementsCount;

        }
        return false;
    }
}
