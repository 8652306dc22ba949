/*
 * Saves and restores the open and usable state of a set of Door components through ES2. The save
 * key is a constant prefix plus either the serialized id field or this object's world position.
 * DoorData subscribes Save and Load to DataManager events in Start and removes them in OnDestroy.
 * Save snapshots the doors into DoorDataES2, and ES2UserType_DoorDataES2 writes its two bool
 * arrays in a fixed order. SetDoorsToSerialize links doors to this object and refuses doors
 * already linked elsewhere, while RemoveDoorDataReferences undoes such links. Load relies on the
 * door list having the same length and order as when it was saved.
 */
using ES2Types;
using System;
using System.Collections.Generic;
using UltimateSurvival.Building;
using UnityEngine;

public class DoorData : MonoBehaviour
{
    [SerializeField]
    List<Door> doorsToSerialize;
    List<Door> DoorsToSerialize
    {
        get
        {
            // Creates the list lazily so callers never see null, including when the serialized
            // field was never filled.
            if (doorsToSerialize == null)
            {
                doorsToSerialize = new List<Door>();
            }
            return doorsToSerialize;
        }
        set
        {
            doorsToSerialize = value;
        }
    }
    [Header("If empty - global position of this object is used as an id. Else - the id itself.")]
    [SerializeField] string id;

    const string identifier = "GameData?tag=Door";

    void Start()
    {
        // These subscriptions are paired with the removals in OnDestroy so the events never call
        // into a destroyed object.
        DataManager.OnSaveData += Save;
        DataManager.OnLoadDataAfter2xBuildings += Load;
    }

    private void OnDestroy()
    {
        DataManager.OnSaveData -= Save;
        DataManager.OnLoadDataAfter2xBuildings -= Load;
    }

    string ComposeID()
    {
        string res = identifier;
        // With no explicit id the key follows the transform position, so moving the object between
        // save and load changes the key and the old save is not found.
        if (string.IsNullOrEmpty(id))
        {
            res += StandardCords.GetSaveString(transform.position);
        }
        else
        {
            res += id;
        }
        return res;
    }

    void Save()
    {
        try
        {
            // With no doors the exception is caught below and only logged, so nothing is written
            // for this key.
            if (DoorsToSerialize.Count == 0)
            {
                throw new Exception("No Door components to serialize");
            }
            ES2.Save(new DoorDataES2(DoorsToSerialize), ComposeID());
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    void Load()
    {
        string id = ComposeID();
        if (!ES2.Exists(id))
        {
            return;
        }

        DoorDataES2 doorsES2 = ES2.Load<DoorDataES2>(id);
        // A count mismatch, such as 3 saved entries against 4 current doors, means the indices no
        // longer line up, so the whole load is skipped and the doors keep their scene state.
        if (doorsES2.canUse.Length != DoorsToSerialize.Count)
        {
            return;
        }

        for (int i = 0; i < DoorsToSerialize.Count; i++)
        {
            // Each door has its own try block, so one failing door does not stop the rest.
            try
            {
                Door containerUnit = DoorsToSerialize[i];
                containerUnit.canUse = doorsES2.canUse[i];
                // Rotation is only applied when the saved state differs from the current one.
                if (containerUnit.IsOpen != doorsES2.isOpen[i])
                {
                    containerUnit.SetRotationAfterLoad(doorsES2.isOpen[i]);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }
    }

    public void SetDoorsToSerialize(Door[] value)
    {
        if (value == null)
        {
            return;  
        }

        // Clearing first means that if the check below throws, this object is left with no doors.
        DoorsToSerialize = new List<Door>();

        int alreadyInserted = 0;
        foreach (var item in value)
        {
            // A door already linked to any DoorData, including this one, is counted as inserted.
            if (item.doorData != null)
            {
                ++alreadyInserted;
            }
        }
        if (alreadyInserted != 0)
        {
            // Throwing leaves every passed door unlinked to this object; the message counts the
            // linked doors, for example 2 out of 5.
            throw new Exception(string.Format("{0} out of {1} Door ", alreadyInserted, value.Length) +
                "components already have DoorData connected. These references have to be removed via DoorData in prefab mode (RemoveDoorDataReferences button).");
        }

        DoorsToSerialize = new List<Door>(value);
        foreach (var item in DoorsToSerialize)
        {
            item.doorData = this;
        }
        Debug.Log("Door references set.");
    }

    public void RemoveDoorDataReferences(Door[] foundDoors)
    {
        // Empties this object's list; each found door that points at any DoorData is then removed
        // from that owner's list and unlinked.
        DoorsToSerialize = new List<Door>();
        foreach (var item in foundDoors)
        {
            if (item.doorData != null)
            {
                item.doorData.DoorsToSerialize.Remove(item);
                item.doorData = null;
            }
        }
        Debug.Log("Connected Door references removed.");
    }
}

public class DoorDataES2
{
    /// <summary>
    /// These are parallel arrays: index i holds the state of the i-th door in list order at save
    /// time.
    /// </summary>
    public bool[] isOpen;
    public bool[] canUse;

    public DoorDataES2()
    {

    }

    public DoorDataES2(List<Door> doors)
    {
        isOpen = new bool[doors.Count];
        canUse = new bool[doors.Count];
        for (int i = 0; i < doors.Count; i++)
        {
            isOpen[i] = doors[i].IsOpen;
            canUse[i] = doors[i].canUse;
        }
    }
}

public class ES2UserType_DoorDataES2 : ES2Type
{
    public ES2UserType_DoorDataES2() : base(typeof(DoorDataES2))
    {
    }

    public override void Write(object obj, ES2Writer writer)
    {
        DoorDataES2 data = (DoorDataES2)obj;
        // Read must consume the arrays in this same order, isOpen then canUse.
        writer.Write(data.isOpen);
        writer.Write(data.canUse);
    }

    public override object Read(ES2Reader reader)
    {
        DoorDataES2 data = new DoorDataES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        DoorDataES2 data = (DoorDataES2)c;
        data.isOpen = reader.ReadArray<bool>();
        data.canUse = reader.ReadArray<bool>();
    }
}
