/*
 * Contract for a switchable device that exposes its power usage controller and raises an event on
 * each activation or deactivation.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public interface IPoweredDevice
    {
        event Action OnDeviceActivated;
        event Action OnDeviceDeactivated;
        DevicePowerUsageController PowerUsageController { get; }
        void Activate(bool activate);
        bool IsActivated { get; }
    }
}
