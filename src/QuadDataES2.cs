/*
 * Provides a quad save layout on LightVehicleDataES2 that adds snapshots of the rocket engine and
 * crate upgrades. These are taken from QuadData after the base records the shared vehicle data.
 */
using Evlemex.OccupyMars.DragBuilder;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Flattened inner of quad
/// </summary>
[System.Serializable]
public class QuadDataES2 : LightVehicleDataES2
{
    public DragBuilderStaticES2 rocketEngineUpgrade;
    public DragBuilderStaticES2 crateUpgrade;

    public QuadDataES2()
    {

    }

    public QuadDataES2(Transform quad, bool driving, LightVehicleBatteryController batteryController, QuadJetController jetController, UnitVitals unitVitals, QuadEnabler enabler, QuadBoardController boardController, QuadData quadData, int id, bool isUnlocked) : base(quad, driving, batteryController, unitVitals, enabler, boardController, id,isUnlocked)
    {
        // Each upgrade is converted with its own OnSave, so the stored fields are
        // DragBuilderStaticES2 values rather than scene components.
        rocketEngineUpgrade = quadData.RocketEngineUpgrade.OnSave();
        crateUpgrade = quadData.CrateUpgrade.OnSave();
    }
}
