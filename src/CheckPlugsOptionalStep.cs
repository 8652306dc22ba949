/*
 * Tutorial step that waits until two configured power sockets are both plugged in. Init resolves
 * both sockets, and each UpdateStep marks the first still-unplugged one as a mission target.
 * Finishing skips time, fills the rover battery and clears rover panel notifications before the
 * base finish.
 */
using UltimateSurvival;
using UnityEngine;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

[CreateAssetMenuAttribute(fileName = "CheckPlugsOptionalStep", menuName = "NewTutorials/HeavyRover/CheckPlugsOptionalStep", order = 9)]
public class CheckPlugsOptionalStep : TutorialBaseStep
{
    [SerializeField]
    CheckPlugConnectionStep.PlugType plug1, plug2;

    PowerPlugSocket plugSocket1, plugSocket2;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        plugSocket1 = GetPlug(plug1);
        plugSocket2 = GetPlug(plug2);

        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();

        // The passed-in object's target is removed, and markers for this step come from UpdateStep
        // instead.
        TargetManager.RemoveTransformTarget(tutorialObject.transform);
    }

    /// <summary>
    /// Same lookup as in CheckPlugConnectionStep: ROVERPOWER searches under the rover root,
    /// KILOPOWER searches under the tutorial kilopower, and every other type returns null.
    /// </summary>
    PowerPlugSocket GetPlug(CheckPlugConnectionStep.PlugType plug)
    {
        GameObject rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.parent.gameObject;
        PowerPlugSocket pps = null;
        switch (plug)
        {
            case CheckPlugConnectionStep.PlugType.ROVERPOWER:
                pps = rover.GetComponentInChildren<PowerHubManager>().GetComponentInChildren<PowerPlugSocket>();
                break;
            case CheckPlugConnectionStep.PlugType.KILOPOWER:
                var kilopower = HeavyRoverTutorialSetup.kilopower;
                pps = kilopower.GetComponentInChildren<PowerHubManager>().GetComponentInChildren<PowerPlugSocket>();
                break;
            default:
                break;
        }

        return pps;
    }

    void TimeSkip()
    {
        CameraBlend.instance.Init(false, null, 10);
        GameControllerSecond.unistorm.calculateDaysForce();
        FindObjectOfType<HelmetGUI>().OnChanged_Day();
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        // plugSocket2 is marked only once plugSocket1 is connected, which guides the player
        // through the sockets in order.
        if (!plugSocket1.Connected)
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(plugSocket1.transform, TargetType.Mission);
        else if (!plugSocket2.Connected)
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(plugSocket2.transform, TargetType.Mission);

        if (CheckFinishCondition())
            OnStepFinished();
    }

    public override bool CheckFinishCondition()
    {
        return plugSocket1.Connected && plugSocket2.Connected;
    }

    public override void OnStepFinished()
    {
        TimeSkip();
        MonoSingleton<CrainManipulation>.Instance._roverEnabler.batteryController.SetBatteryToMaximum(true);
        MonoSingleton<CrainManipulation>.Instance._roverEnabler.Crain.RPC.removeAllNotification();
        base.OnStepFinished();
    }
}
