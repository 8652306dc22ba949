/*
 * Plain record of a vehicle's saved state: its upgrades, the reset and last-known poses for the
 * vehicle and its trailer, the current pose, and its condition values. Its Easy Save handler
 * writes these 32 fields in declaration order.
 */
using System;
using Evlemex.OccupyMars.DragBuilder;
using UnityEngine;

/// <summary>
/// Class to store non-monobehaviour state.
/// </summary>
[Serializable]
public class QuadDataES2_V18 {

    #region upgrades

    public DragBuilderStaticES2 rocketEngineUpgrade;

    public DragBuilderStaticES2 crateUpgrade;

    #endregion
        
    #region for reset player pos
    public Vector3 VehicleLocationToSetAfterReset;//from spawn
    public Quaternion VehicleRotationToSetAfterReset;

    public Vector3 TrailerLocationToSetAfterReset;//from spawn
    public Quaternion TrailerRotationToSetAfterReset;
    public bool CanResetVehicle;//set from spawn and from respawn
    public bool CanResetTrailer;
    public Vector3 LastVehicleLocation;
    public Quaternion LastVehicleRotation;
    public Vector3 LastTrailerLocation;
    public Quaternion LastTrailerRotation;
    public bool IsLastVehicleLocationAndRotationSet;//respawn sets vehivle permaments
    public bool IsLastTrailerLocationAndRotationSet;
    #endregion

    /// <summary>
    /// The current pose, kept separate from the reset and last-known poses above.
    /// </summary>
    public Vector3 position;
    public Quaternion rotation;

    public bool driving;
    public bool lightsTurnedOn;

    public float batteryLevel;

    public float dirtValue;
    public float smogValue;
    public float iceValue;

    public float hp;
    public float repairHp;
    public bool isDestroyed;

    /// <summary>
    /// Vector3 arrays; the rotations are stored as Vector3 here, unlike the Quaternion rotation
    /// fields.
    /// </summary>
    public Vector3[] trashPositions;
    public Vector3[] trashRotations;

    public bool isBoardInstalled;
    public bool isBoardBroken;

    /// <summary>
    /// Held as a string, while the record's own id is an int.
    /// </summary>
    public string attachedToAnotherVehicleId;

    public int id;

    public bool isUnlocked;
}
