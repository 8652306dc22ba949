/*
 * Tutorial step that waits for the player to switch on one rover panel light. Init activates and
 * highlights the first emissive button of the light at lightIndex, shows up to two tips in order
 * and makes that button the target. UpdateStep polls the light's enabled flag, and OnStepFinished
 * returns the button to its default look before the base finish.
 */
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PressRoverTopButtonStep", menuName = "NewTutorials/HeavyRover/PressRoverTopButtonStep", order = 9)]
public class PressRoverTopButtonStep : TutorialBaseStep
{
    [SerializeField]
    int lightIndex;
    [SerializeField]
    string tipName1;
    [SerializeField]
    string tipName2;
    RoverEnabler rover;
    RoverPanelController panel;
    
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
        panel = MonoSingleton<CrainManipulation>.Instance.RPC;
        // lightIndex must be a valid index into panel.lights, and the same index is read again in
        // CheckFinishCondition.
        tutorialObject = panel.lights[lightIndex].lightButtonsEmis[0];
        tutorialObject.SetActive(true);
        MonoSingleton<TutorialHelper>.Instance.HighlightButton(tutorialObject, false);

        if (tipName1 != "")
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName1);
        if (tipName2 != "")
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName2);

        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition())
            OnStepFinished();
    }

    public override bool CheckFinishCondition()
    {
        return panel.lights[lightIndex].enabled;
    }

    public override void OnStepFinished()
    {
        MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(tutorialObject);

        base.OnStepFinished();
    }
}
