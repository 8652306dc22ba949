/*
 * Tutorial step that ends once a fused plug socket is connected; the socket comes from a helper
 * component on the tutorial object or one of its parents, and every update checks it.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Tutorial;
using UnityEngine;

[CreateAssetMenu(fileName = "ConnectToGreenhouse", menuName = "NewTutorials/ConnectToGreenhouse")]
public class ConnectToGreenhouse : TutorialBaseStep
{
    public PowerPlugSocketWithFuse targetPlug;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // GetComponentInParent also checks the object itself before walking up the hierarchy.
        targetPlug = tutorialObject.GetComponentInParent<PowerTutorialFuseHelper>().targetPlug;
        base.Init(tutorialObject, listener);
    }
    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition() { return targetPlug.Connected; }
}
