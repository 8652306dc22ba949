/*
 * Controls the MapMagic terrain generator for freeplay games. It seeds the generator's noise from
 * the freeplay start conditions, lets it generate, and saves and restores its position.
 * SetupFreeplayTerrain seeds and refreshes the generator, then starts a coroutine that waits for
 * generation to finish. That coroutine disables the generator, moves it back to the origin and
 * clears DataManager's MapMagicWorkingFreeplay flag. SaveTarrain is attached to
 * DataManager.OnSaveData from Start to OnDestroy, and LoadFreeplayTarrain reads its saved position
 * back along with the start conditions.
 */
using System.Collections;
using System.Collections.Generic;
using Freeplay.Data;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class MapMagicData : MonoBehaviour
{
    [Space(10)]
    [Header("Nadpisywanie MapMagica do pracy w edytorze")]
    public bool GenereateInfiniteTerrain = true;
    public int GenerateRange = 1200;
    public int RemoveRange = 1500;
    public int EnableRnage = 800;



    [SerializeField] FreeplayTerrainTypes freeplayTerrainTypes;

    private void Start()
    {
        DataManager.OnSaveData += SaveTarrain;
    }

    [ContextMenu("NowySave")]
    public void SetupFreeplayTerrain()
    {
        GameControllerSecond.Instance.MapMagicObject.graph.random = new Den.Tools.Noise(FreeplayStartConditions.SEED_NUMBER, 32768);
        GameControllerSecond.Instance.MapMagicObject.Refresh();
        GameControllerSecond.Instance.MapMagicObject.enabled = true;
        StartCoroutine(FreeplaySetupMapMagicPositionEnumerator());
    }

    private void SetTerrainHeight()
    {
        Vector3 pos = GameControllerSecond.Instance.MapMagicObject.transform.position;
        float offset = 2.5f;
        // GetDistance returns -1 when nothing is hit. The object's y is set from the hit distance
        // plus the offset, not relative to its current height: a hit 10 below gives y = 12.5, and
        // with no hit below, a hit 4 above gives y = -6.5.
        float pozDolu = GetDistance(Vector3.down);
        if (Mathf.Approximately(pozDolu, -1))
        {
            pozDolu = GetDistance(Vector3.up);
            GameControllerSecond.Instance.MapMagicObject.transform.position = new Vector3(pos.x, -pozDolu - offset, pos.z);
        }
        else
        {
            GameControllerSecond.Instance.MapMagicObject.transform.position = new Vector3(pos.x, pozDolu + offset, pos.z);
        }
    }

    private float GetDistance(Vector3 direction)
    {
        // Casts from the local player up to 1000 units, hitting only colliders on the MAPMAGIC
        // layer.
        if (Physics.Raycast(GameController.LocalPlayer.transform.position, direction, out RaycastHit hit, 1000f, 1 << Values.LayerValue.MAPMAGIC))
        {
            return hit.distance;
        }
        else
        {
            return -1;
        }
    }

    private void SaveTarrain()
    {
        // Skips the save when the terrain object is missing or destroyed, since Unity's object
        // check treats those as false.
        if (GameControllerSecond.Instance.MapMagicObject)
            ES2.Save(GameControllerSecond.Instance.MapMagicObject.transform.position, "EnviroData?tag=MapMagicPos");
    }

    [ContextMenu("Load")]
    public void LoadFreeplayTarrain()
    {
        // Reads indices 0, 1 and 6, so the saved list must hold at least seven entries or indexing
        // throws.
        List<int> ints = new List<int>(ES2.LoadList<int>("GameData?tag=FreeplayStartConditions"));

        FreeplayStartConditions.TERRAIN_TYPES = ints[0];
        FreeplayStartConditions.WEALTH_RESOURCES = ints[1];
        FreeplayStartConditions.SEED_NUMBER = ints[6];
        // The seed must be applied before the Refresh below so regeneration uses the loaded seed.
        GameControllerSecond.Instance.MapMagicObject.graph.random = new Den.Tools.Noise(FreeplayStartConditions.SEED_NUMBER, 32768);

        GameControllerSecond.Instance.MapMagicObject.transform.position = ES2.Load<Vector3>("EnviroData?tag=MapMagicPos");


        GameControllerSecond.Instance.MapMagicObject.enabled = true;
        GameControllerSecond.Instance.MapMagicObject.Refresh();
    }

    public IEnumerator FreeplaySetupMapMagicPositionEnumerator()
    {
        // Waits one frame first so IsGenerating can report the generation that Refresh started.
        yield return null;
        while (GameControllerSecond.Instance.MapMagicObject.IsGenerating())
        {
            yield return null;
        }
        GameControllerSecond.Instance.MapMagicObject.enabled = false;
        yield return null;
       

        GameControllerSecond.Instance.MapMagicObject.transform.position = Vector3.zero;
        DataManager.Instance.MapMagicWorkingFreeplay = false;
    }

    private void OnDestroy()
    {
        DataManager.OnSaveData -= SaveTarrain;
    }

    public SingleTerrainType GetFreeplayTerrainType()
    {
        // TERRAIN_TYPES is used directly as an index, so a value outside allTerrainTypes throws.
        return freeplayTerrainTypes.allTerrainTypes[FreeplayStartConditions.TERRAIN_TYPES];
    }


}
