/*
 * Tutorial step that centers the base map camera on the helper's target building. It then opens
 * that building's detailed info once and shows the mission message, and finishes when the tutorial
 * panel is closed, hiding the detailed info again.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CheckBuildingOnMapStep", menuName = "NewTutorials/MapRadarTutorial/CheckBuildingOnMapStep", order = 9)]

public class CheckBuildingOnMapStep : TutorialBaseStep
{
    MapRadarTutorialHelper helper;
    public UltimateSurvival.PieceVitals targetBuildingVitals;
    bool isCameraInPos;
    Vector3 buildingPos;
    
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        TargetManager.Instance.ClearMissionTargets();
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();
        helper.basePanel.BaseMap.FocusCameraOnTarget(helper.targetBuilding.transform);

        // The target point keeps the building's x and z but takes the camera's configured height,
        // so the distance check below measures only horizontal offset while the camera sits at
        // that height.
        buildingPos = new Vector3(helper.targetBuilding.transform.position.x, helper.baseMap.CameraPositionY, helper.targetBuilding.transform.position.z);
    }
    public  override void UpdateStep()
    {
        base.UpdateStep();
        if (Vector3.Distance(helper.baseMap.BaseMapCamera.Camera.transform.position, buildingPos) > 1  && !isCameraInPos)
        {
            isCameraInPos = true;
            helper.basePanel.setMapDetailedInfo(helper.targetBuilding); 
            helper.StartCoroutine(helper.ShowWithDelay(missionMessage));
            TutorialPanels.OnClosePanel += ToDo;
        }
    }
    public void ToDo()
    {
        OnStepFinished();
    }
    public override bool CheckFinishCondition()
    {
        return false;
    }
    public override void OnStepFinished()
    {
        // Detailed info is hidden and the handler removed before the base step finishes.
        helper.basePanel.hideDetailedInfo();
        TutorialPanels.OnClosePanel -= ToDo;
        base.OnStepFinished();
    }
}
