/*
 * Saves and restores an elevator's current floor, player-inside flag and circuit-board health
 * through ES2, under a key made of a fixed prefix plus a string built from the object's world
 * position. Start hooks OnLoad and OnSave to DataManager events, and OnDestroy unhooks them.
 * Loading runs only when the key exists, and both load and save log any exception instead of
 * passing it on.
 */
using Evlemex.OccupyMars.CircuitBoardController;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static DataManager;

public class ElevatorData : MonoBehaviour
{
    [SerializeField] private ElevatorEnabler enabler;
    /// <summary>
    /// The getter falls back to searching the children when the inspector field is empty and throws
    /// if none is found; Load and OnSave catch that throw and log it.
    /// </summary>
    public ElevatorEnabler Enabler
    {
        get
        {
            if (enabler == null) enabler = gameObject.GetComponentInChildren<ElevatorEnabler>();
            if (enabler == null) throw new Exception("No ElevatorEnabler found.");

            return enabler;
        }
    }

    [SerializeField] private ElevatorBoardController boardController;
    public ElevatorBoardController BoardController
    {
        get
        {
            if (boardController == null) boardController = gameObject.GetComponentInChildren<ElevatorBoardController>();
            if (boardController == null) throw new Exception("No ElevatorBoardController found.");

            return boardController;
        }
    }

    /// <summary>
    /// Load, OnLoad and OnSave each append the same position-based suffix to this prefix, so all
    /// three must keep building the key the same way.
    /// </summary>
    private const string identifier = "GameData?tag=Elevator";

    //initialising
    public virtual void Start()
    {
        DataManager.OnLoadDataAfter2xBuildings += OnLoad;
        DataManager.OnSaveData += OnSave;
    }
    public virtual void OnDestroy()
    {
        DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
        DataManager.OnSaveData -= OnSave;
    }

    private void Load()
    {
        try
        {
            ElevatorEnablerES2 data = ES2.Load<ElevatorEnablerES2>(identifier + StandardCords.GetSaveString(this.transform.position));
            // The floor is restored before the board health is set and before the UI refresh, so
            // the refresh shows the loaded state.
            Enabler.GoToFloorOnLoad(data.currentFloor, data.isPlayerInside);
            BoardController.structureHPPercent = data.curcuitBoardHealth;
            Enabler.ElevatorEnablerUI.UpdateUI();
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    [ContextMenu("LOAD")]
    private void OnLoad()
    {
        // The existence check stops Load from throwing on a first run, when nothing has been saved
        // yet.
        if(ES2.Exists(identifier + StandardCords.GetSaveString(this.transform.position)))
            Load();

        return;
    }
    private void OnSave()
    {
        try
        {
            //saving
            ES2.Save(new ElevatorEnablerES2(Enabler, BoardController), identifier + StandardCords.GetSaveString(this.transform.position));

        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }
}
