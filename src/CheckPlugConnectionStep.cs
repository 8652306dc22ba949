/*
 * Tutorial step that waits for a chosen power socket to become plugged or unplugged. Init resolves
 * the socket from the PlugType, either on the rover found through the crane manipulation singleton
 * or on the tutorial's kilopower, and makes it the target. UpdateStep then polls
 * CheckFinishCondition, and the connect flag decides which state counts as done.
 */
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.Notification;

[CreateAssetMenuAttribute(fileName = "CheckPlugConnectionStep", menuName = "NewTutorials/HeavyRover/CheckPlugConnectionStep", order = 9)]
public class CheckPlugConnectionStep : TutorialBaseStep
{
    [SerializeField]
    PlugType plug;
    [SerializeField]
    bool connect;
    [SerializeField]
    string tipName;

    PowerPlugSocket plugSocket;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // The rover root is the parent of the RoverEnabler's transform, and the socket is searched
        // under its PowerHubManager.
        GameObject rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.parent.gameObject;
        switch (plug)
        {
            case PlugType.ROVERPOWER:
                var roverPowerHubManager = rover.GetComponentInChildren<PowerHubManager>();
                plugSocket = roverPowerHubManager.GetComponentInChildren<PowerPlugSocket>();
                tutorialObject = plugSocket.gameObject;
                break;
            case PlugType.KILOPOWER:
                var kilopower = HeavyRoverTutorialSetup.kilopower;
                var kilopowerPowerHubManager = kilopower.GetComponentInChildren<PowerHubManager>();
                plugSocket = kilopowerPowerHubManager.GetComponentInChildren<PowerPlugSocket>();
                tutorialObject = plugSocket.gameObject;
                break;
            // Other plug types leave tutorialObject as it was passed in.
            default:
                break;
        }

        if (tipName != "")
            MonoSingleton<NotificationController>.Instance.ShowTip(tipName);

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
        // When connect is true the step waits for Connected, and when it is false it waits for
        // Connected to go false, so one asset type covers both plugging in and pulling out.
        if (connect)
            return plugSocket.Connected;
        else
            return !plugSocket.Connected;
    }

    public enum PlugType
    {
        ROVERPOWER,
        ROVEROXYGEN,
        KILOPOWER
    }
}
