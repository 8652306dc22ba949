/*
 * Serialized list of power devices, assigned in the inspector.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System.Collections.Generic;
using UnityEngine;
public class PowerDevicesHolder : MonoBehaviour
{
    public List <SinglePowerDevice> DevicesList;
}
