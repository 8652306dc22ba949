/*
 * Provides a truck save layout on the LightVehicleDataES2_V18 base with only the power upgrade,
 * enabler state index, bucket and hood flag. It has no oxygen fields, and its constructor takes no
 * oxygen parameters.
 */
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.Rover;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class MarsTruckDataES2_V30 : LightVehicleDataES2_V18
{
    public DragBuilderStaticES2 powerUpgrade;
    public int state;
    public RoverBucketES2_V15 marsTruckBucket;

    public bool isHoodOpened;

    public MarsTruckDataES2_V30()
    {
    }

    public MarsTruckDataES2_V30(Transform marsTruck, bool driving, LightVehicleBatteryController QBC, UnitVitals UVitals, MarsTruckEnabler enabler, QuadBoardController boardController, DragBuilderStatic powerUpgrade, RoverBucketES2_V15 marsTruckBucket, VehicleReset vehicleReset, int id, bool isUnlocked)
        : base(marsTruck, driving, QBC, UVitals, enabler, boardController, vehicleReset, id, isUnlocked)
    {
        // The power upgrade state is captured through the upgrade's own OnSave.
        this.powerUpgrade = powerUpgrade.OnSave();
        this.state = (int)enabler.CurrentState.GetType();
        this.marsTruckBucket = marsTruckBucket;
        // The hood flag comes from the hood's DoorOpener at snapshot time.
        isHoodOpened = enabler.Hood.DoorOpener.isOpen;
    }
}
