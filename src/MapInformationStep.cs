/*
 * Tutorial step that hides the tips panel, shows the mission message after a delay and finishes
 * when the tutorial panel is closed, optionally pulsing a named button meanwhile. With
 * exitPanelTutorial set, finishing also hands control back to the player. It lifts the blocked
 * keys, re-enables the character controller, returns the tutorial panels to the center and closes
 * them, and shows the tips panel again.
 */
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenuAttribute(fileName = "MapInformationStep", menuName = "NewTutorials/MapRadarTutorial/MapInformationStep", order = 9)]
public class MapInformationStep : TutorialBaseStep
{
    MapRadarTutorialHelper helper;
    [SerializeField] bool exitPanelTutorial;
    [SerializeField] bool highlightButton;
    [SerializeField] Color endColor;
    Color startColor;
    [SerializeField] string buttonName;
    Image targetButtonImage;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // The tutorial object and listener are stored directly on the step rather than through
        // base.Init.
        this.tutorialObject = tutorialObject;
        this.listener = listener;
       
        TargetManager.Instance.ClearMissionTargets();
        MonoSingleton<TipsController>.Instance.HidePanel();
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();
        helper.StartCoroutine(helper.ShowWithDelay(missionMessage));
        TutorialPanels.OnClosePanel += ToDo;
        // targetButtonImage is only assigned when highlightButton is set, and UpdateStep and
        // OnStepFinished touch it only under the same flag.
        if(highlightButton)
        {
            targetButtonImage = helper.FindButtonImage(buttonName);
            startColor = targetButtonImage.color;
        }

    }
    public override void UpdateStep()
    {
        base.UpdateStep();
        if (highlightButton)
            targetButtonImage.color = Color.Lerp(startColor, endColor, Mathf.PingPong(Time.unscaledTime * 2, 1));
    }


    void ToDo()
    {
        OnStepFinished();
    }
    public override void OnStepFinished()
    {
        TutorialPanels.OnClosePanel -= ToDo;
        if(exitPanelTutorial)
        {
            MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.TutorialHUD.RemoveBlockedKeys();
            MovmentInfo.Instance.ControlsInformation.Toggle(true);
            MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.DisablePauseMenuPanel();
            // Both the driven controller component and its inner m_Controller are turned back on.
            PlayerAnimatorController.Instance.CCDrivenController.enabled = true;
            PlayerAnimatorController.Instance.CCDrivenController.m_Controller.enabled = true;

            MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.TutorialPanels.ResetToCenter();
            MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.TutorialPanels.ClosePanel();
            MonoSingleton<TipsController>.Instance.ShowPanel();
        }
        if (highlightButton)
        {
            // The button color is put back before base.OnStepFinished runs.
            targetButtonImage.color = startColor; 
        }
        base.OnStepFinished();

    }
    public override bool CheckFinishCondition()
    {
        return false;
    }
}
