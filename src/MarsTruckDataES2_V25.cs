/*
 * Provides a truck save layout on the LightVehicleDataES2_V18 base that adds whether the hood is
 * open. The constructor fills the base vehicle data, the upgrade snapshots, the enabler state
 * index, the bucket and the hood flag.
 */
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Rover;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class MarsTruckDataES2_V25 : LightVehicleDataES2_V18
{
    public DragBuilderStaticES2 oxygenUpgrade;
    public DragBuilderStaticES2 powerUpgrade;
    public float oxygenStoreValue;
    ///<summary> Marstruck enabler state, index </summary>
    public int state;
    public RoverBucketES2_V15 marsTruckBucket;

    /// <summary>
    /// Taken from the hood's DoorOpener when the snapshot is built.
    /// </summary>
    public bool isHoodOpened;

    /// <summary>
    /// Needed so ES2 can create an empty instance to fill on load.
    /// </summary>
    public MarsTruckDataES2_V25()
    {
    }

    public MarsTruckDataES2_V25(Transform marsTruck, bool driving, LightVehicleBatteryController QBC, UnitVitals UVitals, MarsTruckEnabler enabler, QuadBoardController boardController, DragBuilderStatic oxygenUpgrade, DragBuilderStatic powerUpgrade, SingleWaterDevice oxygenDevice, RoverBucketES2_V15 marsTruckBucket, VehicleReset vehicleReset, int id, bool isUnlocked)
        : base(marsTruck, driving, QBC, UVitals, enabler, boardController, vehicleReset, id, isUnlocked)
    {
        this.oxygenUpgrade = oxygenUpgrade.OnSave();
        this.powerUpgrade = powerUpgrade.OnSave();
        // The oxygen store value is set to zero in every snapshot built by this constructor.
        this.oxygenStoreValue = 0f;
        this.state = (int)enabler.CurrentState.GetType();
        this.marsTruckBucket = marsTruckBucket;
        isHoodOpened = enabler.Hood.DoorOpener.isOpen;
    }
}
