/*
 * Tutorial step that ends once one power device reports enough supply; Init reads the device from
 * the tutorial object's support component and each update polls it.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine;

[CreateAssetMenu(fileName = "ConnectElectricityToDevice", menuName = "NewTutorials/ConnectElectricity", order = 9)]
public class ConnectElectricityStep : TutorialBaseStep
{
    public SinglePowerDevice TargetDevice;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        // Runs after base.Init, so the serialized field is replaced with the device set on the
        // scene object.
        TargetDevice = tutorialObject.GetComponent<TutorialPowerDeviceStepSupport>().TargetDevice;
    }


    public override void UpdateStep()
    {
        base.UpdateStep();
        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        return TargetDevice.isEnoughValue();
    }
}
