/*
 * Tutorial step that ends only when every device in a list reports enough supply; the list is
 * taken from the tutorial object's PowerDevicesHolder at init.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PowerDevices", menuName = "NewTutorials/PowerDevices", order = 9)]
public class PowerDevicesStep : TutorialBaseStep
{
    public List<SinglePowerDevice> TargetDevices;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        TargetDevices = tutorialObject.GetComponent<PowerDevicesHolder>().DevicesList;
        base.Init(tutorialObject, listener);
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition()) { OnStepFinished(); }
    }

    public override bool CheckFinishCondition()
    {
        // Stops at the first device that lacks supply; an empty list finishes the step at once.
        foreach (var device in TargetDevices)
        {
            if (device.isEnoughValue() == false)
            {
                return false;
            }
        }
        return true;
    }
}
