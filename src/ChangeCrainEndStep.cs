/*
 * Tutorial step that waits for the player to switch the crane to a configured end type. Init finds
 * the matching ChangeRoverBit near the panel's change button, makes it the tutorial target and
 * shows an optional tip. UpdateStep polls the static ChangeRoverBit.actualUseEnd until it matches,
 * and OnStepFinished then restores the panel's hook button before the base finish.
 */
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using UnityEngine;

[CreateAssetMenu(fileName = "ChangeCrainEndStep", menuName = "NewTutorials/HeavyRover/ChangeCrainEndStep", order = 9)]
public class ChangeCrainEndStep : TutorialBaseStep
{
    [SerializeField]
    CrainEnd crainEndType;
    [SerializeField]
    string tipName;
    RoverEnabler rover;
    RoverPanelController panel;
    ChangeRoverBit roverBit;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
        panel = MonoSingleton<CrainManipulation>.Instance.RPC;
        // Must run after panel is assigned, since FindRoverBit searches from it.
        roverBit = FindRoverBit(crainEndType);
        tutorialObject = roverBit.gameObject;
        if (tipName != "")
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);

        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    ChangeRoverBit FindRoverBit(CrainEnd endType)
    {
        // Passing true includes inactive children, so a bit on a hidden panel is still found; the
        // first one whose connectType matches is returned.
        foreach (var roverBit in panel._ChangeRoverBit.transform.parent.GetComponentsInChildren<ChangeRoverBit>(true))
            if (roverBit.connectType == endType)
                return roverBit;

        return null;
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition())
            OnStepFinished();
    }

    public override bool CheckFinishCondition()
    {
        if (ChangeRoverBit.actualUseEnd == crainEndType)
            return true;
        // A transportMode target is also met when Hook is the end in use.
        if (crainEndType == CrainEnd.transportMode && ChangeRoverBit.actualUseEnd == CrainEnd.Hook)
            return true;
        return false;
    }

    public override void OnStepFinished()
    {
        MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(panel.attachHookEmis);
        base.OnStepFinished();
    }
}
