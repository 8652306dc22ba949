/*
 * Keeps the same truck fields as the V15 layout, but is built on LightVehicleDataES2_V18, whose
 * constructor also takes a VehicleReset.
 */
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Rover;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class MarsTruckDataES2_V18 : LightVehicleDataES2_V18
{
    public DragBuilderStaticES2 oxygenUpgrade;
    public DragBuilderStaticES2 powerUpgrade;
    public float oxygenStoreValue;
    ///<summary> Marstruck enabler state, index </summary>
    public int state;
    public RoverBucketES2_V15 marsTruckBucket;

    /// <summary>
    /// The parameterless constructor lets ES2 create an instance before filling its fields on load.
    /// </summary>
    public MarsTruckDataES2_V18()
    {
    }

    public MarsTruckDataES2_V18(Transform marsTruck, bool driving, LightVehicleBatteryController QBC, UnitVitals UVitals, MarsTruckEnabler enabler, QuadBoardController boardController, DragBuilderStatic oxygenUpgrade, DragBuilderStatic powerUpgrade, SingleWaterDevice oxygenDevice, RoverBucketES2_V15 marsTruckBucket, VehicleReset vehicleReset, int id, bool isUnlocked)
        : base(marsTruck, driving, QBC, UVitals, enabler, boardController, vehicleReset, id, isUnlocked)
    {
        // Each upgrade is captured as a DragBuilderStaticES2 through its own OnSave call.
        this.oxygenUpgrade = oxygenUpgrade.OnSave();
        this.powerUpgrade = powerUpgrade.OnSave();

        // The state index is the current enabler state's GetType result cast to int.
        this.state = (int)enabler.CurrentState.GetType();
        this.marsTruckBucket = marsTruckBucket;
    }
}
