/*
 * Tutorial step that finishes when the helper's map status equals targetMapStatus, optionally
 * pulsing the back button's color meanwhile and restoring it on finish.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

[CreateAssetMenu(fileName = "TutorialMapCheck", menuName = "NewTutorials/MapRadarTutorial/TutorialMapCheck", order = 15)]
public class TutorialMapCheck : TutorialBaseStep
{
    [SerializeField] private bool targetMapStatus = true;
    [SerializeField] private bool HighlightExitButton;
    [SerializeField] private Color endColor;
    [SerializeField] private bool change;
    private Color startColor;
    private Image targetButtonImage;
    private MapRadarTutorialHelper helper;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();

        if (HighlightExitButton)
        {
            targetButtonImage = helper.FindButtonImage("BackButton");
            // Saved so OnStepFinished can put the original color back.
            startColor = targetButtonImage.color;
        }

        if (change)
        {
            // With change set, the player's tutorial-menu flag is cleared when the step starts.
            GameController.LocalPlayer.GetComponent<PlayerInputHandler>().IsDuringTutorialMenu = false;
        }
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (HighlightExitButton)
        {
            // PingPong of twice the unscaled time cycles 0 to 1 and back each second, so 0.25 s
            // gives halfway; unscaled time keeps it moving while time scale is 0.
            targetButtonImage.color = Color.Lerp(startColor, endColor, Mathf.PingPong(Time.unscaledTime * 2f, 1));
        }

        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        return helper.currentMapStatus == targetMapStatus;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();

        if (HighlightExitButton)
        {
            targetButtonImage.color = startColor;
        }
    }
}
