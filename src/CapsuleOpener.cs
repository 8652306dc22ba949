/*
 * Capsule variant of the iris opener whose trigger handling and forced open/close work only after
 * SetUsage(true), which CapsuleLockEnd toggles. It saves and loads the automaticOpen flag per door
 * and building piece through DataManager events, subscribed only while enabled. The pressure text,
 * canvas, trigger-enter and sound hooks are overridden as empty, and tryOpenDoor goes straight to
 * tryOpenDoorMain.
 */
using Evlemex.OccupyMars.Core.Building.BuildingSystem;
using RootMotion;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.AI;

public class CapsuleOpener : IrisOpener
{
    List<bool> data = new List<bool>();
    /// <summary>
    /// Starts false, so the door ignores the player until SetUsage enables it.
    /// </summary>
    bool canUse = false;
    [SerializeField] private int doorId;
    private void OnEnable()
    {
        // OnDisable removes equal delegates, so enabling and disabling repeatedly does not stack
        // handlers.
        DataManager.OnLoadDataAfter2xBuildings += new DataManager.OnDataManagerEvent(OnLoad);
        DataManager.OnSaveData += new DataManager.OnDataManagerEvent(OnSave);
    }
    public override void Awake() { 
        base.Awake();
    }
    private void OnDisable()
    {
        DataManager.OnLoadDataAfter2xBuildings -= new DataManager.OnDataManagerEvent(OnLoad);
        DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(OnSave);
    }

    public override void OnTriggerStay(Collider other)
    {
        if (canUse == true)
        {
            base.OnTriggerStay(other);
        }
    }
    public override void OnTriggerExit(Collider other)
    {
        if (canUse == true)
        {
            base.OnTriggerExit(other);
        }
    }

    public void SetUsage(bool _canUse)
    {
        canUse = _canUse;
    }

    public void SetAutomatic(bool _isAutomatic) { 
        automaticOpen = _isAutomatic;
    }

    /// <summary>
    /// Saves a one-element list holding automaticOpen under a tag built from doorId and the
    /// building piece ID; for example, doorId 2 on piece 15 ends in CapsuleDoorData2B15. OnLoad
    /// must build the same tag. Failures are logged, not thrown.
    /// </summary>
    private void OnSave() {

        try
        {
            data.Clear();
            data.Add(automaticOpen);
            ES2.Save<bool>(data, "BuildingSpecificData?tag=" + "CapsuleDoorData" + doorId.ToString() + "B" + pieceParameters.BuildingPiece.ID.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }
    private void OnLoad() {
        try
        {
            // Nothing changes when no data exists under the tag, and only the first element is
            // read back.
            if (ES2.Exists("BuildingSpecificData?tag=" + "CapsuleDoorData" + doorId.ToString() + "B" + pieceParameters.BuildingPiece.ID.ToString()))
            {
                data = ES2.LoadList<bool>("BuildingSpecificData?tag=" + "CapsuleDoorData" + doorId.ToString() + "B" + pieceParameters.BuildingPiece.ID.ToString());
                automaticOpen = data[0];
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
     }

    public override void setPressureText()
    {

    }
    public override void tryOpenDoor()
    {
        tryOpenDoorMain();
    }

    /// <summary>
    /// Opens the occlusion portal only when the occlusionPortal flag is set.
    /// </summary>
    public override void openMainMethodSub()
    {
       if (occlusionPortal == true)
        {
            occPortal.Open();
        }
    }

    protected override void setActiveCanvas(bool isActive)
    {

    }

    protected override void OnTriggerEnter(Collider other)
    {
        
    }

    public override void forceOpenClose(Transform lHand) 
    {
        if (canUse == true)
        {
            base.forceOpenClose(lHand);
        }
    }

    protected override void TryPlaySound()
    {

    }

}
