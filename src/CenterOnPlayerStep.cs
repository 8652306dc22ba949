/*
 * Pulses the minimap's focus-on-player button until the minimap camera gets within 2 units of the
 * player, then finishes the step. Init caches the button's image and its starting color.
 * UpdateStep animates the color each frame and checks the finish condition. OnStepFinished puts
 * the starting color back.
 */
using Evlemex.OccupyMars.Minimap;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "CenterOnPlayerStep", menuName = "NewTutorials/MapRadarTutorial/CenterOnPlayerStep", order = 9)]
public class CenterOnPlayerStep : TutorialBaseStep
{
    private BaseMap baseMap;
    private string btnName = "FocusOnPlayerBtn";
    private MapRadarTutorialHelper helper;
    private Image targetButtonImage;
    private Color startColor;
    public Color endColor;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        // Clears mission targets so the step begins with none set.
        TargetManager.Instance.ClearMissionTargets();
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();
        baseMap = helper.basePanel.BaseMap;
        targetButtonImage = helper.FindButtonImage(btnName).GetComponent<Image>();
        startColor = targetButtonImage.color;
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        // PingPong over doubled unscaled time rises from 0 to 1 in half a second and falls back in
        // the next half. For example, at 0.25 s the factor is 0.5, a mid color. Unscaled time
        // keeps it animating when the time scale is 0.
        targetButtonImage.color = Color.Lerp(startColor, endColor, Mathf.PingPong(Time.unscaledTime*2, 1));
        if (CheckFinishCondition())
            OnStepFinished();
    }

    public override bool CheckFinishCondition()
    {
        // Uses the full 3D distance, so a height difference between the camera and the player
        // counts toward the 2-unit limit.
        return Vector3.Distance(baseMap.BaseMapCamera.Camera.transform.position, baseMap.PlayerPosition) <= 2;
    }

    public override void OnStepFinished()
    {
        base.OnStepFinished();
        // Restores the color captured in Init so the button doesn't stay tinted.
        targetButtonImage.color = startColor;
    }
}
