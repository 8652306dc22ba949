/*
 * Tutorial step that ends when at least NeedToBeConnected plugs of a power hub are connected; the
 * hub comes from the tutorial object's support component, and its plugs are recounted on every
 * check.
 */
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "ConnectToHubManager", menuName = "NewTutorials/ConnectToHubManager", order = 9)]
public class ConnectToHubManager : TutorialBaseStep
{
    public PowerHubManager TargetHub;
    public int NeedToBeConnected = 1;
    int pugsconnected;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        TargetHub = tutorialObject.GetComponent<TutorialConnecthubSupport>().TargetHub;
        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();
        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        // Reset on each call so the count reflects only the current state; with NeedToBeConnected
        // 2 and plugs on, off, on, the count reaches 2 and the step finishes.
        pugsconnected = 0;
        foreach (BasePlugSocket Target in TargetHub.plugs)
        {
            if (Target.Connected) { pugsconnected += 1; }
        }
        return NeedToBeConnected <= pugsconnected;
    }
}
