/*
 * Tutorial step that pulses the button named InfoBtn. It finishes a little over one unscaled
 * second after the base panel reports a non-null info panel coroutine.
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "MapInfoPanelStep", menuName = "NewTutorials/MapRadarTutorial/MapInfoPanelStep", order = 9)]
public class MapInfoPanelStep : TutorialBaseStep
{
    MapRadarTutorialHelper helper;
    bool wasShown;
    float timer;
    Image infoBtn;
    Color startColor;
    public Color endColor;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        TargetManager.Instance.ClearMissionTargets();
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();
        infoBtn = helper.FindButtonImage("InfoBtn");
        startColor = infoBtn.color;
    }
    public override void UpdateStep()
    {
        base.UpdateStep();
        // wasShown latches: once set, it stays true even if the coroutine reference later goes
        // back to null.
        if (helper.basePanel.GetInfoPanelCor() != null && !wasShown)
        {
            wasShown = true;
        }
        if (wasShown)
        {
            // Unscaled delta time keeps the countdown running while the game is paused.
            timer += Time.unscaledDeltaTime;
        }

        infoBtn.color = Color.Lerp(startColor, endColor, Mathf.PingPong(Time.unscaledTime * 2, 1));


        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }
    public override bool CheckFinishCondition()
    {
        // The first frame on which the accumulated time since the panel appeared exceeds one
        // second ends the step.
        if (timer > 1 && wasShown)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public override void OnStepFinished()
    {
        base.OnStepFinished();
        infoBtn.color = startColor;
    }
}
