/*
 * Tutorial step that finishes once the base map camera has moved more than distanceToMove from
 * where it was when the step began.
 */
using Evlemex.OccupyMars.Minimap;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "MoveMapAroundStep", menuName = "NewTutorials/MapRadarTutorial/MoveMapAroundStep", order = 9)]

public class MoveMapAroundStep : TutorialBaseStep
{
    public float distanceToMove = 40;
    BaseMap baseMap;
    Vector3 startPos;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        TargetManager.Instance.ClearMissionTargets();
        baseMap= tutorialObject.GetComponent<MapRadarTutorialHelper>().basePanel.BaseMap;
        // Snapshot taken at Init; every later camera position is measured against it.
        startPos = baseMap.BaseMapCamera.Camera.transform.position;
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
        // Straight-line distance over all three axes: moving 30 on x and 40 on z gives 50, which
        // passes the default of 40.
        if (Vector3.Distance(baseMap.BaseMapCamera.Camera.transform.position, startPos) > distanceToMove)
        {
            return true;
        }
        else
        {
            return false;
        }    
    }
}
