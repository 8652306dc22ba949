/*
 * Rover save record of format V20, and the base of RoverDataES2_V32. One constructor upgrades a
 * V10 record by copying its fields and converting only carryRigidbodies. Another captures live
 * scene state from the rover transform, crane, panel, dirt, reset and RoverData components. Arrays
 * and lists are assigned by reference in both constructors, so the record shares them with its
 * source.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.Rover;
using UnityEngine;

public class RoverDataES2_V20
{
    public CordsES2 position;
    public Quaternion rotation;
    public bool driving;
    public bool doorsOpen;
    public float CrainOpenValue;
    public float CrainRotation;
    public float CrainHeight;
    public float CrainHeight2;
    public float GrabberOpenValue;
    public float EndHeight;
    public float EndRotation;
    public int endType;
    /// <summary>
    /// This holds 6 entries, and the capturing constructor writes one per light in RPC.lights, so
    /// at most 6 lights fit.
    /// </summary>
    public bool[] activeLights = new bool[6];
    public bool rearCameraActive;
    public bool craneCameraActive;
    public float dirtValue;
    public float hp;
    public float semiTrailerHp;
    public float repairHp;
    public bool isDestroyed;
    public CordsES2[] trashPositions;
    public Vector3[] trashRotations;
    public List<bool> itemsIsPickup = new List<bool>();
    public float oxygenStoreValue;
    public float powerStoreValue;
    public DragBuilderStaticES2 oxygenUpgrade;
    public DragBuilderStaticES2 powerUpgrade;
    public CarryRigidbodiesES2_V20 carryRigidbodies;
    public Vector3 RoverLocationToSetAfterReset;
    public Quaternion RoverRotationToSetAfterReset;
    public Vector3 TrailerLocationToSetAfterReset;
    public Quaternion TrailerRotationToSetAfterReset;
    public bool CanResetRover;
    public bool CanResetTrailer;
    public Vector3 LastRoverLocation;
    public Quaternion LastRoverRotation;
    public Vector3 LastTrailerLocation;
    public Quaternion LastTrailerRotation;
    public bool IsLastRoverLocationAndRotationSet;
    public bool IsLastTrailerLocationAndRotationSet;

    /// <summary>
    /// This is the constructor RoverDataES2_V32's conversion constructor calls implicitly.
    /// </summary>
    public RoverDataES2_V20() { }

    /// <summary>
    /// All fields except carryRigidbodies are copied directly. carryRigidbodies is wrapped in
    /// CarryRigidbodiesES2_V20 because its type differs between the formats.
    /// </summary>
    public RoverDataES2_V20(RoverDataES2_V10 oldData)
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
        // These arrays and lists are the same instances as in oldData and are not duplicated.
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
        carryRigidbodies = new CarryRigidbodiesES2_V20(oldData.carryRigidbodies);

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
    }

    public RoverDataES2_V20(Transform rover, bool driving, CrainManipulation CM, RoverPanelController RPC, RoverDirtController RDC, VehicleReset roverReset, RoverData roverData)
    {
        // The position goes through GetCordsPosition and is wrapped in CordsES2. Load_V4 reads it
        // back through GetRelativePosition.
        position = new CordsES2(StandardCords.GetCordsPosition(rover.position));
        rotation = rover.rotation;
        this.driving = driving;

        CrainOpenValue = CM.CrainOpenValue;
        CrainRotation = CM.CrainRotation;
        CrainHeight = CM.CrainHeight;
        CrainHeight2 = CM.CrainHeight2;
        GrabberOpenValue = CM.GrabberOpenValue;
        EndHeight = CM.EndHeight;
        EndRotation = CM.EndRotation;

        // Oxygen is read through RPC.roverData and energy through the battery controller on the
        // crane's RoverEnabler.
        oxygenStoreValue = RPC.roverData.OxygenDevice.getActualStore();
        powerStoreValue = CM._roverEnabler.batteryController.GetCurrentEnergyInRover();

        // The end type comes from the static ChangeRoverBit.actualUseEnd and not from a rover
        // instance.
        endType = (int)ChangeRoverBit.actualUseEnd;

        int index = 0;
        // Each light's enabled flag is written at its position in RPC.lights. For example, if
        // lights 0 and 3 are on, the array holds true at indexes 0 and 3.
        foreach (RoverPanelController.RoverLight light in RPC.lights)
        {
            if (light.enabled)
            {
                activeLights[index] = true;
            }
            else
            {
                activeLights[index] = false;
            }
            index++;
        }
        rearCameraActive = RPC.backCameraPanel.activeSelf;
        craneCameraActive = RPC.craneCameraEnabled;

        dirtValue = RDC.dirtLevel;
        // The enabler is searched for including inactive children under the vehicle.
        var vehicleEnabler = CM.vehicleCont.GetComponentInChildren<RoverEnabler>(true);
        var vehicleVitals = CM.vehicleCont.GetComponent<UnitVitals>();
        var trailerVitals = CM.trailer.GetComponent<UnitVitals>();


        doorsOpen = vehicleEnabler.roverDoor.Open;
        hp = vehicleVitals.Entity.Health.Get();
        semiTrailerHp = trailerVitals.Entity.Health.Get();

        // For a destroyed rover, both trash arrays are sized to trashAfterDestroy.Count. repairHp
        // comes from the trash objects that have a RoverRepairer, and the last one wins. When the
        // rover is not destroyed, the arrays are empty and repairHp keeps its default of 0.
        if (vehicleEnabler.isDestroyed)
        {
            isDestroyed = true;
            trashPositions = new CordsES2[vehicleEnabler.trashAfterDestroy.Count];
            trashRotations = new Vector3[vehicleEnabler.trashAfterDestroy.Count];
            int i = 0;
            foreach (GameObject trash in vehicleEnabler.trashAfterDestroy)
            {
                trashPositions[i] = new CordsES2(StandardCords.GetCordsPosition(trash.transform.position));
                trashRotations[i] = trash.transform.eulerAngles;
                if (trash.GetComponent<RoverRepairer>())
                {
                    repairHp = trash.GetComponent<RoverRepairer>().hp;
                }
                i++;
            }
        }
        else
        {
            isDestroyed = false;
            trashPositions = new CordsES2[] { };
            trashRotations = new Vector3[] { };
        }

        // This is the live list from RoverData, held by reference and not as a copy.
        itemsIsPickup = rover.GetComponent<RoverData>().itemsIsPickup;

        oxygenUpgrade = roverData.OxygenUpgrade.OnSave();
        powerUpgrade = roverData.PowerUpgrade.OnSave();
        carryRigidbodies = roverData.CarryRigidbodies.OnSave();

        // The reset data is captured last, after all other fields.
        SetDataFromResetRover(roverReset);
    }

    /// <summary>
    /// Positions are converted with GetRelativePosition, and LoadDataFromResetRover converts them
    /// back with GetCordsPosition. Rotations and flags are copied unchanged.
    /// </summary>
    private void SetDataFromResetRover(VehicleReset roverReset)
    {
        RoverLocationToSetAfterReset = StandardCords.GetRelativePosition(roverReset.VehicleLocationToSetAfterReset);
        RoverRotationToSetAfterReset = roverReset.VehicleRotationToSetAfterReset;
        TrailerLocationToSetAfterReset = StandardCords.GetRelativePosition(roverReset.TrailerPositionToSetAfterReset);
        TrailerRotationToSetAfterReset = roverReset.TrailerRotationToSetAfterReset;
        CanResetRover = roverReset.CanResetVehicle;
        CanResetTrailer = roverReset.CanResetTrailer;
        LastRoverLocation = StandardCords.GetRelativePosition(roverReset.LastVehicleLocation);
        LastRoverRotation = roverReset.LastVehicleRotation;
        LastTrailerLocation = StandardCords.GetRelativePosition(roverReset.LastTrailerLocation);
        LastTrailerRotation = roverReset.LastTrailerRotation;
        IsLastRoverLocationAndRotationSet = roverReset.IsLastVehicleLocationAndRotationSet;
        IsLastTrailerLocationAndRotationSet = roverReset.IsLastTrailerLocationAndRotationSet;
    }
}
