/*
 * Manages a toilet that produces one WasteTank item per cycle. Flushing plays a sound, raises
 * OnFlush and may activate the createdWasteItem object, which holds a WasteTank looked up in the
 * item database. A new tank spawns only when the previous tank's object is inactive and
 * wasteSpawnPossible is true. Spawning clears that flag, and a day change sets it again. The day
 * change comes from the weather system's day event, or from the hour events when hour 0 follows a
 * later hour. Both states are saved under the building piece ID, and loading recreates an active
 * tank.
 */
using System;
using System.Collections;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Utils.Keys;

public class Toilet : MonoBehaviour
{
    [SerializeField]
    private PieceParameters pieceParameters;

    [SerializeField]
    private AudioSource flushSound;

    [SerializeField]
    private DeviceCreatedItem createdWasteItem;

    private bool wasteSpawnPossible = true;
    private bool checkDay;
    /// <summary>
    /// This prefix is joined with the building piece ID so that each toilet keeps its own save
    /// entries.
    /// </summary>
    private string wasteTankPath = "WasteTankStatus";
    private bool wasteTankPickupQuestActive = false;
    private string m_DefaultItem = "WasteTank";

    public DeviceCreatedItem CreatedWasteItem => createdWasteItem;
    /// <summary>
    /// If this is set before spawning, the next tank is marked as a quest item; a tank restored by
    /// LoadWasteTank is not marked.
    /// </summary>
    public bool WasteTankPickupQuestActive { get => wasteTankPickupQuestActive; set => wasteTankPickupQuestActive = value; }

    public event Action OnFlush;

    private void Start()
    {
        wasteSpawnPossible = true;
        MainTimeControler.HourUpdateEvent += OnChanged_Hour;
        MainTimeControler.forceHourEvent += OnChanged_Hour;
        DataManager.OnSaveData += SaveWasteTank;
        DataManager.OnLoadDataAfter2xBuildings += LoadWasteTank;
        GameControllerSecond.unistorm.OnDayChangeEvent.AddListener(OnChanged_Day);
    }

    public void flushToilet()
    {
        flushSound.Play();
        OnFlush?.Invoke();
        spawnFertilizer();
    }

    private void spawnFertilizer()
    {
        // The checks run in order: a tank still present reports the tank as full; otherwise, a
        // spawn already used this day reports it as removed.
        if (checkFertilizer())
        {
            if (!wasteSpawnPossible)
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.WasteTankAlreadyRemoved), Values.NotificationValue.LOW_PRIORITY);
                return;
            }
            ItemData waste = new ItemData();
            ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
            // If the database is missing or has no WasteTank, nothing spawns and
            // wasteSpawnPossible stays true.
            if (database != null && database.FindItemByName(this.m_DefaultItem, out waste))
            {
                createdWasteItem.ItemToAdd = new SavableItem(waste, 1);
                createdWasteItem.gameObject.SetActive(true);
                wasteSpawnPossible = false;

                if (wasteTankPickupQuestActive)
                    createdWasteItem.ItemToAdd.QuestItem = true;
            }
        }
        else
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.WasteTankFull), Values.NotificationValue.LOW_PRIORITY);
        }
    }

    private bool checkFertilizer()
    {
        // An active tank object counts as a full tank.
        return !createdWasteItem.gameObject.activeSelf;
    }

    private void OnChanged_Day()
    {
        wasteSpawnPossible = true;
        checkDay = false;
    }

    private void OnChanged_Hour()
    {


        // checkDay turns true at any hour after midnight, so reaching hour 0 afterwards counts as
        // one day change. For example, hour 23 followed by hour 0 resets the flag. A repeated
        // hour-0 event does nothing, because OnChanged_Day cleared checkDay.
        if (GameControllerSecond.unistorm.Hour == 0 && checkDay)
        {
            OnChanged_Day();
        }
        else if (GameControllerSecond.unistorm.Hour > 0)
        {
            checkDay = true;
        }

    }

    private void OnDestroy()
    {
        // Unity's bool check on objects also skips this when the weather object has already been
        // destroyed.
        if (GameControllerSecond.unistorm)
        {
            GameControllerSecond.unistorm.OnDayChangeEvent.RemoveListener(OnChanged_Day);
        }
        MainTimeControler.HourUpdateEvent -= OnChanged_Hour;
        MainTimeControler.forceHourEvent -= OnChanged_Hour;
        DataManager.OnSaveData -= SaveWasteTank;
        DataManager.OnLoadDataAfter2xBuildings -= LoadWasteTank;
    }

    private void SaveWasteTank()
    {
        try
        {
            ES2.Save(wasteSpawnPossible, "BuildingSpecificData?tag=" + wasteTankPath + pieceParameters.BuildingPiece.ID);
            // The second key adds the wasteContainer suffix and stores whether the tank object is
            // active.
            ES2.Save(createdWasteItem.gameObject.activeSelf, "BuildingSpecificData?tag=" + wasteTankPath + pieceParameters.BuildingPiece.ID + "wasteContainer");
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    private void LoadWasteTank()
    {
        try
        {
            // A missing key leaves the value set in Start, so an unsaved toilet can spawn a tank.
            if (ES2.Exists("BuildingSpecificData?tag=" + wasteTankPath + pieceParameters.BuildingPiece.ID))
            {
                wasteSpawnPossible = ES2.Load<bool>("BuildingSpecificData?tag=" + wasteTankPath + pieceParameters.BuildingPiece.ID);
            }
            if (ES2.Exists("BuildingSpecificData?tag=" + wasteTankPath + pieceParameters.BuildingPiece.ID + "wasteContainer"))
            {
                // A saved inactive tank returns early and leaves the object's current state
                // unchanged.
                if (!ES2.Load<bool>("BuildingSpecificData?tag=" + wasteTankPath + pieceParameters.BuildingPiece.ID + "wasteContainer"))
                    return;
                ItemData waste = new ItemData();
                ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
                if (database != null && database.FindItemByName(this.m_DefaultItem, out waste))
                {
                    createdWasteItem.ItemToAdd = new SavableItem(waste, 1);
                    createdWasteItem.gameObject.SetActive(true);
                    wasteSpawnPossible = false;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }
}
