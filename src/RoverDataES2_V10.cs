/*
 * Holds the oldest rover save format as plain fields: transform, crane, lights, cameras, damage,
 * pickups, stores, upgrades and reset points. LoadGame reads it for save versions below 20 and
 * turns it into RoverDataES2_V20, which copies every field and only converts carryRigidbodies.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using UnityEngine;

public class RoverDataES2_V10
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
    /// This defaults to 6 slots, one per rover light by index.
    /// </summary>
    public bool[] activeLights = new bool[6];
    public bool rearCameraActive;
    public bool craneCameraActive;
    public float dirtValue;
    public float hp;
    public float semiTrailerHp;
    public float repairHp;
    public bool isDestroyed;
    /// <summary>
    /// These are filled only when the rover was destroyed and are index-aligned with
    /// trashRotations.
    /// </summary>
    public CordsES2[] trashPositions;
    public Vector3[] trashRotations;
    public List<bool> itemsIsPickup = new List<bool>();
    public float oxygenStoreValue;
    public float powerStoreValue;
    public DragBuilderStaticES2 oxygenUpgrade;
    public DragBuilderStaticES2 powerUpgrade;
    public CarryRigidbodiesES2 carryRigidbodies;
    /// <summary>
    /// The reset locations are stored as relative positions.
    /// </summary>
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
}
