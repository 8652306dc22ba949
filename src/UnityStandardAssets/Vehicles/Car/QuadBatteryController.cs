/*
 * Quad battery variant; it inherits all of its battery, solar and screen behaviour from
 * LightVehicleBatteryController.
 */
using System;

using UnityEngine;

using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

namespace UnityStandardAssets.Vehicles.Car
{
    [Serializable]
    public class QuadBatteryController : LightVehicleBatteryController
    {
        
    }
}
