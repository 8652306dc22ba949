using MapMagic;
using Evlemex.OccupyMars.Minimap;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ChangeMapSectionStep", menuName = "NewTutorials/MapRadarTutorial/ChangeMapSectionStep", order = 9)]

public class ChangeMapSectionStep : TutorialBaseStep
{
    MapRadarTutorialHelper helper;
    public GameControllerSecond.ActualBaseStatus targetStatus;
    Image sectionButtonImage;
    Color startColor;
    public Color endColor;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        TargetManager.Instance.ClearMissionTargets();
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();
        helper.baseMap.FocusCameraOnPlayer();
        // The button image is looked up before startColor is read, and startColor is captured
        // before UpdateStep first tints the button. GetSectionButtonImage returns null when no
        // mapSection pair matches targetStatus.
        sectionButtonImage = GetSectionButtonImage();
        startColor = sectionButtonImage.color;
        helper.basePanel.changeActualBaseStatus(GetSectionButtonImage().GetComponent<BasePanelButton>());
        helper.StartCoroutine(helper.ShowWithDelay(missionMessage));
        TutorialPanels.OnClosePanel += ToDo;
    }
    public override void UpdateStep()
    {
        base.UpdateStep();
        // PingPong over unscaledTime * 2 moves the blend from 0 to 1 and back once per second,
        // regardless of time scale. At unscaledTime 0.25 or 0.75 the color sits halfway.
        sectionButtonImage.color = Color.Lerp(startColor, endColor, Mathf.PingPong(Time.unscaledTime * 2, 1));
    }

    public override bool CheckFinishCondition()
    {
        // Always false; the panel-close event finishes this step instead.
        return false;
    }
    void ToDo()
    {
        OnStepFinished();
    }
    public override void OnStepFinished()
    {
        TutorialPanels.OnClosePanel -= ToDo;
        base.OnStepFinished();
        sectionButtonImage.color = startColor;
    }
    Image GetSectionButtonImage()
    {
        
        // Returns the Image of the first pair whose BaseStatus equals targetStatus.
        foreach (BasePanel.BaseStatusButtonPair possib in helper.basePanel.mapSection)
        {
            if (possib.BaseStatus == targetStatus)
            {
                return possib.Button.GetComponent<Image>();
            }
        }
        return null;
    }

}
