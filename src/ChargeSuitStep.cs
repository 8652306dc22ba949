/*
 * Tutorial step that points the player at the kilopower plug socket and finishes once the suit has
 * been charged. Init drops suit energy to 55 and listens for energy changes, and CheckSuitValue
 * finishes the step and unsubscribes when the value reaches the threshold.
 */
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

[CreateAssetMenuAttribute(fileName = "ChargeSuitStep", menuName = "NewTutorials/HeavyRover/ChargeSuitStep", order = 9)]
public class ChargeSuitStep : TutorialBaseStep
{
    PowerPlugSocket plugSocket;
    float energy;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        var kilopower = HeavyRoverTutorialSetup.kilopower;
        var powerHubManager = kilopower.GetComponentInChildren<PowerHubManager>();
        plugSocket = powerHubManager.GetComponentInChildren<PowerPlugSocket>();
        tutorialObject = plugSocket.gameObject;
        base.Init(tutorialObject, listener);

        MonoSingleton<PlayerAndSuitParams>.Instance.energy.Set(55);
        // The threshold is one above the value just set, so a change from 55 to 56 is enough to
        // pass.
        energy = 56;

        MonoSingleton<PlayerAndSuitParams>.Instance.energy.AddChangeListener(CheckSuitValue);
    }
    public override void UpdateStep()
    {
        base.UpdateStep();
    }

    void CheckSuitValue()
    {
        if (MonoSingleton<PlayerAndSuitParams>.Instance.energy.GetLastValue() >= energy)
        {
            OnStepFinished();
            MonoSingleton<PlayerAndSuitParams>.Instance.energy.RemoveChangeListener(CheckSuitValue);

        }
    }

    public override bool CheckFinishCondition()
    {
        // Always false, so polling never ends this step; only the energy listener does.
        return false;
    }
}
