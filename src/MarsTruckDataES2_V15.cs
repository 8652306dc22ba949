/*
 * Holds a snapshot of a mars truck for ES2 saves, extending LightVehicleDataES2 with upgrade,
 * enabler state and bucket fields. The base constructor records the shared vehicle data first,
 * then this constructor adds the truck-specific parts.
 */
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class MarsTruckDataES2_V15 : LightVehicleDataES2
{
    public DragBuilderStaticES2 oxygenUpgrade;
    public DragBuilderStaticES2 powerUpgrade;
    public float oxygenStoreValue;
    ///<summary> Marstruck enabler state, index </summary>
    public int state;
    public RoverBucketES2_V15 marsTruckBucket;

    public MarsTruckDataES2_V15()
    {
    }

    public MarsTruckDataES2_V15(Transform marsTruck, bool driving, LightVehicleBatteryController QBC, UnitVitals UVitals, MarsTruckEnabler enabler, QuadBoardController boardController, DragBuilderStatic oxygenUpgrade, DragBuilderStatic powerUpgrade, SingleWaterDevice oxygenDevice, RoverBucketES2_V15 marsTruckBucket, int id, bool isUnlocked)
        : base(marsTruck, driving, QBC, UVitals, enabler, boardController, id, isUnlocked)
    {
        this.oxygenUpgrade = oxygenUpgrade.OnSave();
        this.powerUpgrade = powerUpgrade.OnSave();

        // Stores the value returned by the current state's GetType, cast to int, as the state
        // index.
        this.state = (int)enabler.CurrentState.GetType();
        // The bucket is stored as the already-built object passed in, not produced here.
        this.marsTruckBucket = marsTruckBucket;
    }
}
