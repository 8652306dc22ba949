/*
 * Checks whether a device is fed by following its first plugged drag cable to the device at the
 * other end. It returns true only if that device's hourly value is above zero. A null anywhere
 * along the chain is caught and gives false.
 */
using System;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine;

public class SinglePowerDeviceHelper
{
    public static bool IsConnectedToPower(SinglePowerDevice singlePowerDevice)
    {
        try
        {
            if (singlePowerDevice.inHub.pluggedDragCable[0].secondDragCable.connectedHub.currentDeviceObj.GetComponent<SinglePowerDevice>().GetValuePerHourNow() > 0f)
                return true;
        }
        catch (NullReferenceException)
        {
        }
        return false;
    }
}
