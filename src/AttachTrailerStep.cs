/*
 * Tutorial step that finishes when the rover's trailer reaches a configured state. Init takes the
 * rover, its Trailer and the panel controller from the CrainManipulation singleton. Each frame,
 * UpdateStep toggles the attachHookEmis highlight and calls OnStepFinished once
 * CheckFinishCondition holds. With attach set, the step waits for a trailer of trailerType to be
 * connected and raised; with attach cleared, it waits only for the trailer to be lowered.
 */
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "AttachTrailerStep", menuName = "NewTutorials/HeavyRover/AttachTrailerStep", order = 9)]
public class AttachTrailerStep : TutorialBaseStep
{
    [SerializeField] Trailer.SemiTruckType trailerType;
    [SerializeField] bool attach;
    [SerializeField] string tipName;

    RoverEnabler rover;
    Trailer trailer;
    RoverPanelController panel;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
        trailer = rover.trailer.GetComponent<Trailer>();
        panel = MonoSingleton<CrainManipulation>.Instance.RPC;

        // When detaching, the hook highlight replaces the passed object as the step's tutorial
        // object and is shown straight away.
        if (!attach)
        {
            tutorialObject = panel.attachHookEmis;
            panel.attachHookEmis.SetActive(true);
            MonoSingleton<TutorialHelper>.Instance.HighlightButton(panel.attachHookEmis, false);
        }

        // An empty tipName shows no tip.
        if (tipName != "")
        {
            MonoSingleton<Evlemex.OccupyMars.UI.Notification.NotificationController>.Instance.ShowTip(tipName);
        }

        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        // In attach mode the highlight follows the connection: it is shown while the wanted type
        // is connected and hidden and reset otherwise. The active checks stop it being re-toggled
        // every frame.
        if (trailer.WhatIsConnected == trailerType && panel.attachHookEmis.active == false && attach)
        {
            panel.attachHookEmis.active = true;
            MonoSingleton<TutorialHelper>.Instance.HighlightButton(panel.attachHookEmis, false);
        }
        else if (trailer.WhatIsConnected != trailerType && panel.attachHookEmis.active == true && attach)
        {
            panel.attachHookEmis.active = false;
            MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(panel.attachHookEmis);
        }

        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    public override bool CheckFinishCondition()
    {
        // Attach mode needs the wanted type connected and the trailer up. Detach mode needs only
        // isUp false, whatever type is connected.
        if (attach && trailer.WhatIsConnected == trailerType && trailer.isUp)
        {
            return true;
        }
        else 
        if (!attach && !trailer.isUp)
        {
            return true;
        }

        return false;
    }

    public override void OnStepFinished()
    {
        // The hook button may still be highlighted, so its look is reset before the base class
        // finishes the step.
        MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(panel.attachHookEmis);
        base.OnStepFinished();
    }
}
