/*
 * Keeps the same upgrade snapshots as QuadDataES2, but on the LightVehicleDataES2_V18 base, so the
 * constructor also takes a VehicleReset and forwards it.
 */
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.Rover;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Flattened inner of quad
/// </summary>
[System.Serializable]
public class QuadDataES2_V18 : LightVehicleDataES2_V18
{
    public DragBuilderStaticES2 rocketEngineUpgrade;
    public DragBuilderStaticES2 crateUpgrade;

    /// <summary>
    /// Lets ES2 create an empty instance and then fill it from the save.
    /// </summary>
    public QuadDataES2_V18()
    {

    }

    public QuadDataES2_V18(Transform quad, bool driving, LightVehicleBatteryController batteryController, QuadJetController jetController, UnitVitals unitVitals, QuadEnabler enabler, QuadBoardController boardController, QuadData quadData, VehicleReset vehicleReset, int id, bool isUnlocked) : base(quad, driving, batteryController, unitVitals, enabler, boardController, vehicleReset, id, isUnlocked)
    {
        // The rocket engine and crate upgrade states come from QuadData through each upgrade's
        // OnSave.
        rocketEngineUpgrade = quadData.RocketEngineUpgrade.OnSave();
        crateUpgrade = quadData.CrateUpgrade.OnSave();
    }
}
