/*
 * Provides a motocross save layout that adds nothing to LightVehicleDataES2_V18; all its data is
 * recorded by the base constructor.
 */
using Evlemex.OccupyMars.Rover;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Flattened Transform of motocross
/// </summary>
public class MotocrossDataES2_V18 : LightVehicleDataES2_V18
{
    /// <summary>
    /// Empty constructor for ES2
    /// </summary>
    public MotocrossDataES2_V18()
    {

    }

    /// <summary>
    /// Passes every argument through unchanged, including the VehicleReset that the V18 base needs.
    /// </summary>
    public MotocrossDataES2_V18(Transform vehicle, bool driving, LightVehicleBatteryController batteryController, UnitVitals unitVitals, MotocrossEnabler enabler, QuadBoardController boardController, VehicleReset vehicleReset, int id, bool isUnlocked) : base(vehicle, driving, batteryController, unitVitals, enabler, boardController, vehicleReset, id, isUnlocked)
    {

    }
}
