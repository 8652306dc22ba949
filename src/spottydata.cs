/*
 * Saves, deletes and restores robots through ES2, keeping each robot as one tagged entry in the
 * SpottyData file and its inventory under a matching container id. Each instance subscribes to
 * DataManager.OnSaveData so that every save rewrites its entry. It deletes that entry when the
 * robot is destroyed in a loaded scene. The static Load coroutine spawns one robot per saved tag,
 * one per frame, and re-saves each entry under a name built from the new object's instance id.
 */
using UnityEngine;
using UltimateSurvival;
using System;
using System.Collections.Generic;
using System.Collections;
public class SpottyData : MonoBehaviour
{

    [SerializeField] private SpottyAI spottyAI;

    public static void Add(SpottyAI spotty)
    {
        SpottyDataES2 spottyDataES2 = new SpottyDataES2(spotty);
        string saveName = GetSpottySaveName(spotty);
        ES2.Save(spottyDataES2, saveName);
        // The container id is the save tag's name-plus-instance-id string followed by SpottyInv,
        // so the loader can rebuild it from the tag alone.
        spotty.ContainerData.id = spotty.gameObject.name.Replace("(Clone)", "") + spotty.gameObject.GetInstanceID().ToString() + "SpottyInv";
        spotty.ContainerData.save();
    }

    public static void Remove(SpottyAI spotty)
    {
        // Removal is skipped while data is loading, so robots destroyed during a load do not
        // delete saved entries.
        if(DataManager.isLoadData) {
            return;
        }

        string saveName = GetSpottySaveName(spotty);
        if(ES2.Exists(saveName)) ES2.Delete(saveName);
    }

    public static IEnumerator Load()
    {
        if(!ES2.Exists("SpottyData")) yield break;

        ES2Data ES2Data = ES2.LoadAll("SpottyData");
        string[] tags = ES2Data.GetTags();
        ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
        // Every saved robot is spawned from this one prefab; robotID and robotName are applied to
        // it afterwards.
        GameObject prefab = Resources.Load("Robots/SpottyRemi") as GameObject;
        for (int i = 0; i < tags.Length; i++)
        {
            LoadSpottyES2(database, tags[i], prefab);
            // Yielding after each robot spreads the spawning over frames, one robot per frame.
            yield return null;
        }

    }

    private static void LoadSpottyES2(ItemDatabase database, string tag, GameObject prefab)
    {
        try
        {
            SpottyDataES2 spottyES2 = ES2.Load<SpottyDataES2>("SpottyData?tag=" + tag);
            // The old tag is deleted because the spawned object gets a new instance id and is
            // saved again under that name at the end. The inventory is still loaded with the old
            // tag, which is the id it was saved under.
            ES2.Delete("SpottyData?tag=" + tag);
            SpottyAI spottyAI = SpawnSpotty(database, spottyES2, prefab);
            string saveName = GetSpottySaveName(spottyAI);
            spottyAI.ContainerData.id = tag + "SpottyInv";
            spottyAI.ContainerData.load();
            ES2.Save(spottyES2, saveName);
        }
        catch (Exception ex)
        {
            // The error is logged and the loop in Load continues with the next tag.
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    private static string GetSpottySaveName(SpottyAI spotty)
    {
        return "SpottyData?tag=" + spotty.gameObject.name.Replace("(Clone)", "") + spotty.gameObject.GetInstanceID().ToString();
    }

    private static SpottyAI SpawnSpotty(ItemDatabase database, SpottyDataES2 fromES2, GameObject prefab)
    {
        GameObject spottyGO = GameObject.Instantiate(prefab);
        Vector3 position = StandardCords.GetRelativePosition(fromES2.position);
        spottyGO.transform.position = new Vector3(position.x, position.y, position.z);
        spottyGO.transform.rotation = fromES2.rotation;
        SpottyAI spottyAI = spottyGO.GetComponent<SpottyAI>();
        // Init receives the saved state index, so CurrentState is already set when the task fields
        // below are restored for it.
        spottyAI.Init(true, fromES2.currentState);
        spottyAI.CurrentHP = fromES2.currentHP;
        spottyAI.CurrentBattery = fromES2.currentBattery;
        spottyAI.RobotType.RobotID = fromES2.robotID;
        spottyAI.RobotType.RobotName = fromES2.robotName;
        (spottyAI.FSM.CurrentState as FSM.Spotty.SpottyState).UpdateTaskInRobotPanel();
        // Updates the robot task panel's name text only when the panel shows this robot's type.
        if(UltimateSurvivalMod.GameControllerSecond.RobotTaskPanel.currentRobot == spottyAI.RobotType) UltimateSurvivalMod.GameControllerSecond.RobotTaskPanel.robotName.text = fromES2.robotName;
        if(spottyAI.FSM.CurrentState is FSM.Spotty.MineState)
        {
            ItemData targetItems;
            // Mine and BringItem read only the first saved id, which matches what the
            // SpottyDataES2 constructor stores for those states.
            database.FindItemById(fromES2.targetItemsID[0], out targetItems);
            spottyAI.Mine.TargetItemData = targetItems;
            spottyAI.Mine.RocksAmount = fromES2.targetItemAmount;
            spottyAI.Mine.MineRockChance = fromES2.targetItemChance;
        }
        else if(spottyAI.FSM.CurrentState is FSM.Spotty.BringItemState)
        {
            ItemData targetItems;
            database.FindItemById(fromES2.targetItemsID[0], out targetItems);
            spottyAI.BringItem.TargetItemData = targetItems;
            spottyAI.BringItem.TargetAmount = fromES2.targetItemAmount;
        }
        else if(spottyAI.FSM.CurrentState is FSM.Spotty.PickupState)
        {
            List<ItemData> targetItemsList = new List<ItemData>();
            foreach (int targetItemId in fromES2.targetItemsID)
            {
                ItemData targetItems;
                database.FindItemById(targetItemId, out targetItems);
                targetItemsList.Add(targetItems);
            }
            spottyAI.Pickup.TargetItemsData = targetItemsList;
        }
        return spottyAI;
    }

    private bool isQuitting;

    void OnApplicationQuit()
    {
        isQuitting = true;
    }

    void Start()
    {
        DataManager.OnSaveData += InitSave;
    }

    void OnDestroy()
    {
        // Destroying the robot deletes its save entry, except during loading, scene unload or quit.
        if(!isQuitting && gameObject.scene.isLoaded) DeInitSave();
        // Unsubscribing keeps the static event from calling InitSave on a destroyed robot.
        DataManager.OnSaveData -= InitSave;
    }


    [ContextMenu("SAVE")]
    public void InitSave()
    {
        try{
            // Removing first clears any previous entry under this name and instance id before Add
            // writes the new one. Exceptions are logged instead of reaching the code that raised
            // OnSaveData.
            Remove(spottyAI);
            Add(spottyAI);
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }

    }

    public void DeInitSave()
    {
        Remove(spottyAI);
    }

}
