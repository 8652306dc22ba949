/*
 * Extends the V20 save record with arrays of reset points, the positions and rotations for both
 * rover and trailer, which Load_V32 writes back into VehicleReset. The conversion constructor
 * copies every V20 field and allocates 10-slot arrays, since older saves have no points. The
 * capturing constructor chains to the V20 capture, sizes the position arrays from the live
 * VehicleReset and converts each point to a relative position. Rotation arrays are taken by
 * reference, with 10 default entries used when the source array is null.
 */
using Evlemex.OccupyMars.Rover;
using UnityEngine;

public class RoverDataES2_V32 : RoverDataES2_V20
{
    public Vector3[] RoverCords;
    public Vector3[] TrailerCords;
    public Quaternion[] RoverRotation;
    public Quaternion[] TrailerRotation;

    public RoverDataES2_V32() { }

    public RoverDataES2_V32(RoverDataES2_V20 oldData)
    {
        position = oldData.position;

        rotation = oldData.rotation;
        driving = oldData.driving;
        doorsOpen = oldData.doorsOpen;

        CrainOpenValue = oldData.CrainOpenValue;
        CrainRotation = oldData.CrainRotation;
        CrainHeight = oldData.CrainHeight;
        CrainHeight2 = oldData.CrainHeight2;
        GrabberOpenValue = oldData.GrabberOpenValue;
        EndHeight = oldData.EndHeight;
        EndRotation = oldData.EndRotation;

        endType = oldData.endType;
        activeLights = oldData.activeLights;
        rearCameraActive = oldData.rearCameraActive;
        craneCameraActive = oldData.craneCameraActive;

        dirtValue = oldData.dirtValue;
        hp = oldData.hp;
        repairHp = oldData.repairHp;
        semiTrailerHp = oldData.semiTrailerHp;
        isDestroyed = oldData.isDestroyed;
        trashPositions = oldData.trashPositions;
        trashRotations = oldData.trashRotations;

        itemsIsPickup = oldData.itemsIsPickup;
        oxygenStoreValue = oldData.oxygenStoreValue;
        powerStoreValue = oldData.powerStoreValue;
        oxygenUpgrade = oldData.oxygenUpgrade;
        powerUpgrade = oldData.powerUpgrade;
        // carryRigidbodies is already the V20 type here, so it is copied without conversion.
        carryRigidbodies = oldData.carryRigidbodies;

        RoverLocationToSetAfterReset = oldData.RoverLocationToSetAfterReset;
        RoverRotationToSetAfterReset = oldData.RoverRotationToSetAfterReset;
        TrailerLocationToSetAfterReset = oldData.TrailerLocationToSetAfterReset;
        TrailerRotationToSetAfterReset = oldData.TrailerRotationToSetAfterReset;
        CanResetRover = oldData.CanResetRover;
        CanResetTrailer = oldData.CanResetTrailer;
        LastRoverLocation = oldData.LastRoverLocation;
        LastRoverRotation = oldData.LastRoverRotation;
        LastTrailerLocation = oldData.LastTrailerLocation;
        LastTrailerRotation = oldData.LastTrailerRotation;
        IsLastRoverLocationAndRotationSet = oldData.IsLastRoverLocationAndRotationSet;
        IsLastTrailerLocationAndRotationSet = oldData.IsLastTrailerLocationAndRotationSet;


        // There are ten slots each, holding zero vectors and all-zero Quaternion structs, which
        // are not identity. Load_V32 then writes all ten positions into roverReset, so its arrays
        // need at least ten slots.
        RoverCords = new Vector3[10];
        TrailerCords = new Vector3[10];

        RoverRotation = new Quaternion[10];
        TrailerRotation = new Quaternion[10];
    }

    /// <summary>
    /// The base constructor captures every V20 field before the reset arrays are added.
    /// </summary>
    public RoverDataES2_V32(Transform rover, bool driving, CrainManipulation CM, RoverPanelController RPC, RoverDirtController RDC, VehicleReset roverReset, RoverData roverData) : 
        base(rover, driving, CM, RPC, RDC, roverReset, roverData)
    {
        // The position arrays match the live array lengths exactly, so the element count of a save
        // follows the VehicleReset it came from.
        RoverCords = new Vector3[roverReset.VehicleCords.Length];
        TrailerCords = new Vector3[roverReset.TrailerCords.Length];


        for (int i = 0; i < roverReset.VehicleCords.Length; i++)
        {
            RoverCords[i] = StandardCords.GetRelativePosition(roverReset.VehicleCords[i]);
        }

        for (int i = 0; i < roverReset.TrailerCords.Length; i++)
        {
            TrailerCords[i] =  StandardCords.GetRelativePosition(roverReset.TrailerCords[i]);
        }

        // These are the live rotation arrays and are not copied. A null array is replaced by ten
        // default entries, which matches the conversion constructor.
        RoverRotation = roverReset.VehicleRotation ?? new Quaternion[10];
        TrailerRotation = roverReset.TrailerRotation ?? new Quaternion[10];
    }
}
