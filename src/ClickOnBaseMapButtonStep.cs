/*
 * Tutorial step that pulses a base-panel button found by name and finishes on the first click of
 * that button. With initPin set, it also creates the helper's test pin, centers the map on it and
 * makes its sprite pulse in size until the step ends. OnStepFinished removes the click listener
 * and restores both the button color and the pin scale.
 */
using Evlemex.OccupyMars.Minimap;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ClickOnBaseMapButtonSte", menuName = "NewTutorials/MapRadarTutorial/ClickOnBaseMapButtonStep", order = 9)]

public class ClickOnBaseMapButtonStep : TutorialBaseStep
{
    MapRadarTutorialHelper helper;
    [SerializeField] string BasePanelObjectName;
    Button targetButton;
    Image targetButtonImage;
    Color startColor;
    public Color endColor;
    bool wasClicked;
    [SerializeField] bool initPin;
    float t;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        TargetManager.Instance.ClearMissionTargets();
        helper = tutorialObject.GetComponent<MapRadarTutorialHelper>();
        // The image is found by GameObject name under basePanel. startColor is saved here so
        // OnStepFinished can restore it after the pulsing.
        if (BasePanelObjectName != null)
        {
            targetButtonImage = helper.FindButtonImage(BasePanelObjectName);
            targetButton = targetButtonImage.GetComponent<Button>();
            startColor = targetButtonImage.color;
        }
        
        if(targetButton != null)
        {
            targetButton.onClick.AddListener(SetToTrue);

        }
        // InitTestPin must run before the focus call, because it is what assigns
        // helper.createdPin.
        if(initPin)
        {
            helper.InitTestPin();
            helper.basePanel.BaseMap.FocusCameraOnTarget(helper.createdPin.transform);
        }    
        
    }
    public override void UpdateStep()
    {
        base.UpdateStep();
        targetButtonImage.color = Color.Lerp(startColor, endColor, Mathf.PingPong(Time.unscaledTime * 2, 1));
        if (initPin)
        {
            // Scale swings from 1 to 3 and back every two seconds: at unscaledTime 0.5, t is 1 and
            // the x and y scale are 2.
            t = Time.unscaledTime * 2;
            helper.createdPin.Sprite.transform.localScale = new Vector3(Mathf.PingPong(t, 2) + 1, Mathf.PingPong(t, 2) + 1, 1);
        }

        if (CheckFinishCondition())
        {
            OnStepFinished();
        }    
    }

    public override bool CheckFinishCondition()
    {
        return wasClicked;
    }
    /// <summary>
    /// Button listener; UpdateStep sees the flag on its next call and finishes the step.
    /// </summary>
    void SetToTrue()
    {
        wasClicked = true;
    }
    public override void OnStepFinished()
    {
        base.OnStepFinished();
        targetButton.onClick.RemoveListener(SetToTrue);
        targetButtonImage.color = startColor;
        if(initPin)
        {
            helper.createdPin.Sprite.transform.localScale = Vector3.one;
        }    
    }
}
