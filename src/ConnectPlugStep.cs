/*
 * Tutorial step that ends as soon as one plug socket is connected; Init copies the socket from the
 * tutorial object's support component before the base setup, and every update checks it again.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine;

[CreateAssetMenu(fileName = "ConnectPlug", menuName = "NewTutorials/ConnectPlug", order = 9)]
public class ConnectPlugStep : TutorialBaseStep
{
    public PowerPlugSocket TargetPlug;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        TargetPlug = tutorialObject.GetComponent<TutorialConnectPlugSupport>().TargetPlug;
        base.Init(tutorialObject, listener);
    }


    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition() { return TargetPlug.Connected; }
}
