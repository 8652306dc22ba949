/*
 * Extends LightVehicleDataES2 with the reset state of a vehicle and its trailer. That state covers
 * the pose to restore after a reset, whether each may be reset, and the last recorded pose, with
 * flags telling whether it was set. The full constructor passes the shared vehicle data to the
 * base constructor and then copies the reset state. The empty constructor leaves every added field
 * at its default.
 */
using Evlemex.OccupyMars.Rover;
using UnityEngine;

public class LightVehicleDataES2_V18 : LightVehicleDataES2
{
    [Header("Vehicle Reset references")]
    public Vector3 VehicleLocationToSetAfterReset;
    public Quaternion VehicleRotationToSetAfterReset;
    public Vector3 TrailerLocationToSetAfterReset;
    public Quaternion TrailerRotationToSetAfterReset;
    public bool CanResetVehicle, CanResetTrailer;
    public Vector3 LastVehicleLocation;
    public Quaternion LastVehicleRotation;
    public Vector3 LastTrailerLocation;
    public Quaternion LastTrailerRotation;
    public bool IsLastVehicleLocationAndRotationSet, IsLastTrailerLocationAndRotationSet;

    public LightVehicleDataES2_V18()
    {

    }

    public LightVehicleDataES2_V18(Transform vehicle, bool driving, UnityStandardAssets.Vehicles.Car.LightVehicleBatteryController batteryController, UnitVitals unitVitals, LightVehicleEnabler enabler, UnityStandardAssets.Vehicles.Car.QuadBoardController boardController, VehicleReset vehicleReset, int id, bool isUnlocked)
        : base(vehicle, driving, batteryController, unitVitals, enabler, boardController, id, isUnlocked)
    {
        // This runs after the base constructor, so the reset fields are filled last, and
        // vehicleReset must not be null.
        SetDataFromResetVehicle(vehicleReset);
    }

    private void SetDataFromResetVehicle(VehicleReset vehicleReset)
    {
        // Only positions go through StandardCords.GetRelativePosition. Rotations and flags are
        // copied unchanged, so positions are stored in whatever form that method returns, while
        // rotations stay as read.
        this.VehicleLocationToSetAfterReset = StandardCords.GetRelativePosition(vehicleReset.VehicleLocationToSetAfterReset);
        this.VehicleRotationToSetAfterReset = vehicleReset.VehicleRotationToSetAfterReset;
        this.TrailerLocationToSetAfterReset = StandardCords.GetRelativePosition(vehicleReset.TrailerPositionToSetAfterReset);
        this.TrailerRotationToSetAfterReset = vehicleReset.TrailerRotationToSetAfterReset;
        this.CanResetVehicle = vehicleReset.CanResetVehicle;
        this.CanResetTrailer = vehicleReset.CanResetTrailer;
        this.LastVehicleLocation = StandardCords.GetRelativePosition(vehicleReset.LastVehicleLocation);
        this.LastVehicleRotation = vehicleReset.LastVehicleRotation;
        this.LastTrailerLocation = StandardCords.GetRelativePosition(vehicleReset.LastTrailerLocation);
        this.LastTrailerRotation = vehicleReset.LastTrailerRotation;
        this.IsLastVehicleLocationAndRotationSet = vehicleReset.IsLastVehicleLocationAndRotationSet;
        this.IsLastTrailerLocationAndRotationSet = vehicleReset.IsLastTrailerLocationAndRotationSet;
    }
}
