/*
 * Places one broken quad vehicle at the spawner nearest the player's spawn point and keeps a saved
 * flag recording that it happened. Each spawner adds itself to a shared list in Start, and
 * SpawnBrokenQuad scans that list and calls SpawnQuad on the closest one. Without co-op the quad
 * is spawned directly and the flag is saved at once. In co-op a network command spawns it and an
 * RPC callback returns the reference. When a load finishes, a stored false causes a fresh spawn,
 * while a missing key counts as already spawned.
 */
using UnityEngine;
using Evlemex.OccupyMars.MarsCoop;
using System.Collections.Generic;
using System.Collections;

public class BrokenQuadSpawner : MonoBehaviour
{
    [SerializeField] GameObject BrokenQuadObject = default;

    /// <summary>
    /// Shared by every instance: each spawner adds itself in Start and removes itself in OnDestroy,
    /// so SpawnBrokenQuad only chooses among live spawners.
    /// </summary>
    private static List<BrokenQuadSpawner> brokenQuadSpawners;
    private LightVehicleReferencesHolder quad;
    private static bool brokenQuadSpawned = false;
    private static Transform playerSpawnPosition;
    private string savingID = "BrokenQuadWasSpawned";

    #region unity_methods
    /// <summary>
    /// Stores the transform that LoadQuadState later passes to SpawnBrokenQuad, so it must be set
    /// before a load finishes.
    /// </summary>
    public static void InitBrokenQuadSpawner(Transform playerSpawnPosition_)
    {
        playerSpawnPosition = playerSpawnPosition_;
    }

    private void Start()
    {
        if(brokenQuadSpawners == null)
        {
            brokenQuadSpawners = new List<BrokenQuadSpawner>();
        }
        brokenQuadSpawners.Add(this);
        DataManager.OnSaveData += SaveQuadState;
        DataManager.OnLoadFinish += LoadQuadState;
    }

    public static void SpawnBrokenQuad(Transform playerSpawnPosition)
    {
        // The large start value lets any real distance replace it. With no registered spawners
        // closestIndex stays -1 and nothing spawns.
        float curDistance = 999999999999;
        float curDistanceTemp = 0;

        int closestIndex = -1;

        for (int i = 0; i < brokenQuadSpawners.Count; i++)
        {
            curDistanceTemp = Vector3.Distance(brokenQuadSpawners[i].transform.position, playerSpawnPosition.position);
            if(curDistanceTemp < curDistance)
            {
                curDistance = curDistanceTemp;
                closestIndex = i;
            }
        }

        if(closestIndex > -1)
        {
            brokenQuadSpawners[closestIndex].SpawnQuad();
        }
    }

    private void SpawnQuad()
    {
        // In co-op, quad is set only when the RPC callback fires. This path sets
        // brokenQuadSpawned but does not save.
        if (MarsCoopManager.CoopActive)
        {
            brokenQuadSpawned = true;
            // The handler is subscribed before the command is sent, so it is in place when the
            // spawn reply arrives. It unsubscribes itself after storing the quad.
            UltimateSurvival.MonoSingleton<VehiclesSpawner>.Instance.NetworkVehiclesSpawner.OnVehicleSpawnedRpc += OnCoopVehicleSpawned;
            UltimateSurvival.MonoSingleton<VehiclesSpawner>.Instance.NetworkVehiclesSpawner.CmdSpawnStartingDestroyedQuad(transform.position, transform.rotation);
        }
        else
        {
            quad = UltimateSurvival.MonoSingleton<VehiclesSpawner>.Instance.SpawnLightVehicle(VehicleType.BrokenQuad, transform.position, transform.rotation, false);
            brokenQuadSpawned = true;
            // After five seconds the quad is moved back onto this spawner's position.
            StartCoroutine(CheckQuadPosition());
            SaveQuadState();
        }      
    }

    private void OnCoopVehicleSpawned(LightVehicleReferencesHolder lightVehicleReferencesHolder)
    {
        quad = lightVehicleReferencesHolder;
        UltimateSurvival.MonoSingleton<VehiclesSpawner>.Instance.NetworkVehiclesSpawner.OnVehicleSpawnedRpc -= OnCoopVehicleSpawned;
    }

    private IEnumerator CheckQuadPosition()
    {
        yield return new WaitForSeconds(5f);
        quad.transform.position = transform.position;
    }

    private void OnDestroy()
    {
        brokenQuadSpawners.Remove(this);
        DataManager.OnSaveData -= SaveQuadState;
        DataManager.OnLoadFinish -= LoadQuadState;
        brokenQuadSpawned = false;
    }

    #endregion

    #region ES2_methods
    private void SaveQuadState()
    {
        // Once true is stored it is kept, so a later save while the flag is false leaves the
        // stored true in place.
        if (CheckIfTrueSaveExists()) return;

        ES2.Save<bool>(brokenQuadSpawned, "GameData?tag=" + savingID);
    }

    private bool CheckIfTrueSaveExists()
    {
        if (ES2.Exists("GameData?tag=" + savingID) && ES2.Load<bool>("GameData?tag=" + savingID))
        {
            return true;
        }
        return false;
    }

    private void LoadQuadState()
    {
        // The flag is static, so after the first instance spawns the quad, the handlers of the
        // other instances return here.
        if (brokenQuadSpawned || !DataManager.isLoadData)
            return;

        if (ES2.Exists("GameData?tag=" + savingID))
        {
            brokenQuadSpawned = ES2.Load<bool>("GameData?tag=" + savingID);

            if (!brokenQuadSpawned)
            {
                SpawnBrokenQuad(playerSpawnPosition);
            } 
        }
        else
        {
            brokenQuadSpawned = true;
        }
    }
    #endregion
}
