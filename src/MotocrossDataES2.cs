using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Flattened Transform of motocross
/// </summary>
[System.Serializable]
public class MotocrossDataES2 : LightVehicleDataES2
{
    /// <summary>
    /// Empty constructor for ES2
    /// </summary>
    public MotocrossDataES2()
    {

    }

    /// <summary>
    /// Adds no fields of its own. Everything is stored by the LightVehicleDataES2 base.
    /// </summary>
    public MotocrossDataES2(Transform vehicle, bool driving, LightVehicleBatteryController batteryController, UnitVitals unitVitals, MotocrossEnabler enabler, QuadBoardController boardController, int id, bool isUnlocked) : base(vehicle, driving, batteryController, unitVitals, enabler, boardController, id, isUnlocked)
    {

    }
}
