/*
 * Spawns vehicles, either from prefabs for the light types or via the crane rover enabler for the
 * rover; in co-op, with a network spawner set, light vehicles are requested over the network and
 * no local reference is returned. It persists the rover built and spawned flags and the rover
 * spawn point position through ES2 on DataManager events: OnLoadData restores the built state,
 * then OnLoadDataAfter3xBuildings may reposition and spawn the rover. Cheat and context-menu
 * entries spawn in front of the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UMA;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.DialogSystem;
using Evlemex.OccupyMars.MarsCoop;

[Cheatable(true)]
public class VehiclesSpawner : MonoSingleton<VehiclesSpawner>
{
    #region VEHICLES PREFABS
    /// <summary>
    /// Each prefab's root needs a LightVehicleReferencesHolder, since the spawned object's
    /// component is used without a null check.
    /// </summary>
    [SerializeField]
    GameObject quadPrefab;
    [SerializeField]
    GameObject brokenQuadPrefab;
    [SerializeField]
    GameObject motocrossPrefab;
    [SerializeField]
    GameObject truckPrefab;

    #endregion VEHICLES PREFABS

    #region BUILDABLES

    /// <summary>
    /// Recipe name removed from the inventory once the rover is built.
    /// </summary>
    [SerializeField]
    string roverBuildableName;

    #endregion BUILDABLES

    #region DECLARATIONS

    // внутренние переменные
    Transform roverSpawn;

    /// <summary>
    /// Both flags are set to true together, and only in RoverWasBuild.
    /// </summary>
    bool roverBuilded;
    bool roverSpawned;
    /// <summary>
    /// Setting this bypasses RoverWasBuild, so roverSpawned, the recipe and the build event are
    /// left untouched.
    /// </summary>
    public bool RoverBuilded
    {
        get => roverBuilded;
        set => roverBuilded = value;
    }

    /// <summary>
    /// When set while co-op is active, the four light vehicle types are spawned through this
    /// network component instead.
    /// </summary>
    public Evlemex.OccupyMars.MarsCoop.NetworkVehiclesSpawner NetworkVehiclesSpawner { get; set; }

    #endregion DECLARATIONS

    /// <summary>
    /// Место спавна техники
    /// </summary>
    Vector3 SpawnPosition => GameControllerSecond.Instance.playerInputHandler.gameObject.transform.position + GameControllerSecond.Instance.playerInputHandler.gameObject.transform.forward * 5f + Vector3.up;
    /// <summary>
    /// Vehicles face the player's way; with SpawnPosition, a player at (2,0,3) facing +z spawns a
    /// vehicle at (2,1,8).
    /// </summary>
    Quaternion SpawnRotation => GameControllerSecond.Instance.playerInputHandler.gameObject.transform.rotation;

    #region DEV CONSOLE CHEATS
    [ContextMenu("Spawn Quad")]
    [Cheat("Spawns Quad", "Vehicles")]
    void SpawnQuad()
    {
        SpawnLightVehicle(VehicleType.Quad, SpawnPosition, SpawnRotation);
    }

    [ContextMenu("Spawn Broken Quad")]
    [Cheat("Spawns Broken Quad", "Vehicles")]
    void SpawnBrokenQuad()
    {
        SpawnLightVehicle(VehicleType.BrokenQuad, SpawnPosition, SpawnRotation);
    }

    [ContextMenu("Spawn Motocross")]
    [Cheat("Spawns Motocross", "Vehicles")]
    void SpawnMotocross()
    {
        SpawnLightVehicle(VehicleType.Motocross, SpawnPosition, SpawnRotation);
    }

    [ContextMenu("Spawn Truck")]
    [Cheat("Spawns Truck", "Vehicles")]
    void SpawnTruck()
    {
        SpawnLightVehicle(VehicleType.Truck, SpawnPosition, SpawnRotation);
    }
    /// <summary>
    /// The co-op branch does not cover Rover, so this cheat always takes the local rover path.
    /// </summary>
    [ContextMenu("Spawn Rover")]
    [Cheat("Spawns Rover", "Vehicles")]
    void SpawnRover()
    {
        SpawnLightVehicle(VehicleType.Rover, SpawnPosition, SpawnRotation);
    }
    #endregion

    /// <summary>
    /// Subscriptions are paired with removals in OnDisable and OnDestroy; removing an absent
    /// delegate is a no-op, so doing it twice does no harm.
    /// </summary>
    private void OnEnable()
    {
        DataManager.OnSaveData += SaveRoverState;
        DataManager.OnLoadData += LoadRoverState;
        DataManager.OnLoadDataAfter3xBuildings += LoadRoverWasSpawned;
    }

    private void OnDisable()
    {
        DataManager.OnSaveData -= SaveRoverState;
        DataManager.OnLoadData -= LoadRoverState;
        DataManager.OnLoadDataAfter3xBuildings -= LoadRoverWasSpawned;
    }

    #region SPAWN THINGS

    /// <summary>
    /// Returns null for co-op light vehicles, for the rover and for unmatched types; only locally
    /// spawned prefabs return their holder.
    /// </summary>
    public LightVehicleReferencesHolder SpawnLightVehicle(VehicleType vehicleType, Vector3 position, Quaternion rotation, bool snap = true) 
    {
        if (MarsCoopManager.CoopActive && NetworkVehiclesSpawner != null)
        {
            switch (vehicleType)
            {
                case VehicleType.Quad:
                case VehicleType.Motocross:
                case VehicleType.Truck:
                case VehicleType.BrokenQuad:
                    // The network command does the spawning, so callers must handle a null result.
                    NetworkVehiclesSpawner.CmdSpawnLightVehicle(vehicleType, position, rotation, snap);
                    return null;
            }
        }

        GameObject vehiclePrefab = null;
        switch (vehicleType)
        {
            case VehicleType.Quad:
                vehiclePrefab = quadPrefab;
                break;
            case VehicleType.BrokenQuad:
                vehiclePrefab = brokenQuadPrefab;
                break;
            case VehicleType.Motocross:
                vehiclePrefab = motocrossPrefab;
                break;
            case VehicleType.Truck:
                vehiclePrefab = truckPrefab;
                break;
            // No prefab is used here: vehiclePrefab stays null, so after placing the rover and
            // marking it built the method returns null.
            case VehicleType.Rover:
                CrainManipulation.Instance._roverEnabler.SpawnRoverDefaultTrailerPosition(position, rotation);
                CrainManipulation.Instance._roverEnabler.SetMaxBattery();
                RoverWasBuild();
                break;
        }

        if (vehiclePrefab != null)
        {
            LightVehicleReferencesHolder vehicle = Instantiate(vehiclePrefab, position, rotation).GetComponent<LightVehicleReferencesHolder>();
            // Snapping runs before the battery is filled; passing snap false keeps the exact given
            // position.
            if (snap)
            {
                vehicle.GetReference<LightVehicleData>().SnapToTerrainOnlyDown();
            }
            vehicle.GetReference<LightVehicleData>().SetMaxBattery();

            return vehicle;
        }

        return null;
    }

    #endregion

    /// <summary>
    /// Runs both for a fresh rover and on load, so the recipe removal and the OnRoverBuild event
    /// repeat on each load of a save with a built rover.
    /// </summary>
    private void RoverWasBuild()
    {
        roverBuilded = true;

        InventoryController.Instance.RemoveRecipe(roverBuildableName);

        GameEvents.Instance.CallOnRoverBuild();

        roverSpawned = true;
    }

    /// <summary>
    /// Must be called before saving or loading, since the rover save and load handlers read this
    /// transform.
    /// </summary>
    public void InitRoverSpawner(Transform roverSpawn)
    {
        this.roverSpawn = roverSpawn;
    }

    #region DATA MANAGER

    void SaveRoverState()
    {
        try {
            ES2.Save(roverBuilded, "GameData?tag=RoverBuilded");
            ES2.Save(roverSpawned, "GameData?tag=RoverSpawned");
            // Written last, so if roverSpawn is unset the two flags are already saved when the
            // exception is caught and logged.
            ES2.Save(roverSpawn.position, "GameData?tag=RoverSpawnedPosition");
        } catch (Exception ex) {
           Debug.LogError("Exception caught: " + ex.Message);
           Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    void LoadRoverState()
    {
        try
        {
            // A missing key and a stored false are both treated as not built, leaving the flags as
            // they are.
            if (ES2.Exists("GameData?tag=RoverBuilded") && ES2.Load<bool>("GameData?tag=RoverBuilded"))
            {
                RoverWasBuild();
            }
        } catch (Exception e) {
           Debug.LogError("Exception caught: " + e.Message);
           Debug.LogError("Stack Trace: " + e.StackTrace);
        }

    }

    void LoadRoverWasSpawned()
    {
        try
        {
            // Acts only when the saved spawned flag exists and is false; the saved position is
            // written onto the spawn point transform itself.
            if (ES2.Exists("GameData?tag=RoverSpawned") && !ES2.Load<bool>("GameData?tag=RoverSpawned"))
            {
                roverSpawn.position = ES2.Load<Vector3>("GameData?tag=RoverSpawnedPosition");

                // The rover spawns only when STARTING_EQUIPMENT is 0; otherwise just the spawn
                // point moves.
                if (Freeplay.Data.FreeplayStartConditions.STARTING_EQUIPMENT == 0)
                {
                    // Spawning the rover goes through RoverWasBuild, so both flags become true
                    // here.
                    SpawnLightVehicle(VehicleType.Rover, roverSpawn.position, roverSpawn.rotation);

                    // Turned non-kinematic only after the rover has been placed.
                    CrainManipulation.Instance._roverEnabler.ChangeIsKinematic(false);
                }
            }
        } catch (Exception e) {
           Debug.LogError("Exception caught: " + e.Message);
           Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    private void OnDestroy()
    {
        DataManager.OnSaveData -= SaveRoverState;
        DataManager.OnLoadData -= LoadRoverState;
        DataManager.OnLoadDataAfter3xBuildings -= LoadRoverWasSpawned;
    }

    #endregion DATA MANAGER
}
