using System;
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    /// <summary>
    /// Contract for a device whose power draw goes through a DevicePowerUsageController.
    /// </summary>
    public interface IPoweredDevice
    {
        event Action OnDeviceActivated;
        event Action OnDeviceDeactivated;
        DevicePowerUsageController PowerUsageController { get; }
        void Activate(bool activate);
        bool IsActivated { get; }
    }
}
