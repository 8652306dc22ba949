/*
 * Prepares a tutorial scene on start and undoes it on destroy. Setup detaches freeplay statistics,
 * swaps the player's damage handler for one that resets position and health, places the player,
 * fills the oxygen, battery, water and helmet slots, raises the movement Y limit, blocks saving,
 * and after a one second delay starts the first tutorial controller. OnDestroy reverses the
 * listener swap, statistics, Y limit and save lock, and subclasses extend Destroy to release their
 * own subscriptions.
 */
using System.Collections;

using Freeplay.Data;
using Evlemex.OccupyMars.Scripts.CableSystem;
using Evlemex.OccupyMars.UI.Tips;
using Statistics;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// Handles setup for specific tutorial like player teleport, starting equipment etc.
/// </summary>
public class TutorialSetup : MonoBehaviour {
    [SerializeField]
    protected NewTutorialController firstTutorial;
    
    [SerializeField]
    protected Transform playerStartPos;

    protected IObjectSpawnObserver ObjectSpawnObserver { get; private set; }
    private void Awake()
    {
        // Set in Awake as well as in Setup, so the flag is already on before any Start runs.
        if (TipsController.Instance)
        {
            TipsController.Instance.inTutorial = true;
        }
    }
    private void Start() => Setup();

    public virtual void Setup()
    {
        GlobalStatistics.Instance.UnassignEvents();
        FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 0;
        // Created before registering, since the spawn events below subscribe this observer's
        // handler.
        ObjectSpawnObserver = new TutorialObjectSpawnObserver();
        RegisterEventOfSpawnedObjects();

        GameController.LocalPlayer.ChangeHealth.AddListener(OnChanged_Health);
        // Replaces the normal damage GUI handler; OnDestroy puts it back.
        GameController.LocalPlayer.ChangeHealth.RemoveListener(GameControllerSecond.damageGUI.OnSuccess_ChangeHealth);

        if (TipsController.Instance)
        {
            TipsController.Instance.inTutorial = true;
        }

        GameController.LocalPlayer.transform.position = playerStartPos.position;
        GameController.LocalPlayer.transform.rotation = playerStartPos.rotation;

        var itemDatabase = InventoryController.Instance.Database;
        // Each starting item is looked up by name and added once to its own slot container; the
        // results of the lookup and the add are ignored.
        itemDatabase.FindItemByName("Oxygen Bottle", out ItemData oxygenBottle);
        InventoryController.Instance.OxygenTankItemContainer.TryAddItem(oxygenBottle, 1, out _);

        itemDatabase.FindItemByName("SuitBattery", out ItemData suitBattery);
        InventoryController.Instance.BatteryItemContainer.TryAddItem(suitBattery, 1, out _);

        itemDatabase.FindItemByName("Water Bottle", out ItemData waterBottle);
        InventoryController.Instance.WaterItemContainer.TryAddItem(waterBottle, 1, out _);

        itemDatabase.FindItemByName("Basic Space Helmet", out ItemData basicSpaceHelmet);
        InventoryController.Instance.HelmetItemContainer.TryAddItem(basicSpaceHelmet, 1, out _);
        // Raised by 1000 here and lowered by the same amount in OnDestroy, so the two must stay
        // paired.
        GameController.LocalPlayer.GetComponent<CCDrivenController>().LimitY += 1000;

        GameControllerSecond.Instance.PipboyGUI.BasePanel.BaseMap.SetCameraPositionYOffset(500);

        StartCoroutine(StartTutorial());
        // Stores the current save/load permission before blocking it, so OnDestroy can restore it.
        DataManager.Instance.SaveLastStateOfCanSaveLoad();
        DataManager.Instance.BlockCanSaveLoad(true, true);
    }

    private void OnChanged_Health(HealthEventData healthEventData, EntityEventHandler.DamageType damageType, bool canKill)
    {
        // Any non-positive delta, zero included, sends the player back to the start position and
        // sets health to 100.
        if (healthEventData.Delta <= 0)
        {
            Debug.Log("Player took damage: moved to start position");
            GameController.LocalPlayer.transform.position = playerStartPos.position;
            GameController.LocalPlayer.transform.rotation = playerStartPos.rotation;
            GameController.LocalPlayer.Health.Set(100);
        }
    }

    private void RegisterEventOfSpawnedObjects()
    {
        foreach (CableSystemFPObject cableSystemFPObject in FPManager.Instance.CableSystemFPObjects)
        {
            cableSystemFPObject.OnCableSpawned += ObjectSpawnObserver.OnObjectSpawned;
        }

        BuildingHelpers.OnBuildingSpawned += ObjectSpawnObserver.OnObjectSpawned;
        InventoryController.Instance.ItemDropHandler.OnItemDropped += ObjectSpawnObserver.OnObjectSpawned;
    }

    private void OnDestroy()
    {
        GameController.LocalPlayer.ChangeHealth.RemoveListener(OnChanged_Health);
        GameController.LocalPlayer.ChangeHealth.AddListener(GameControllerSecond.damageGUI.OnSuccess_ChangeHealth);
        // Statistics events are reassigned only when the game mode is FreePlay.
        if (DataManager.Instance.GetMode() == GameMode.FreePlay)
        {
            GlobalStatistics.Instance.AssignEvents();
        }

        if (TipsController.Instance)
        {
            TipsController.Instance.inTutorial = false;
        }

        Destroy();
        GameController.LocalPlayer.GetComponent<CCDrivenController>().LimitY -= 1000;
        DataManager.Instance.RestoreLastStateOfCanSaveLoad();
    }

    public virtual IEnumerator StartTutorial()
    {
        yield return new WaitForSeconds(1f); //little delay to trigger pipbow initialization
        firstTutorial.Init();
        GameControllerSecond.damageGUI.repairHelmet();
        LoadTutorials.Instance.ToggleTabletButtons(false);
        // Stops the weather system's time flow, then sets its time with updateFromForce(12, 0).
        GameControllerSecond.unistorm.TimeFlow = UniStorm.UniStormSystem.EnableFeature.Disabled;
        GameControllerSecond.unistorm.updateFromForce(12, 0);
    }

    /// <summary>
    /// Mirrors RegisterEventOfSpawnedObjects, then disposes the observer; an override that skips
    /// this base leaves the handlers subscribed.
    /// </summary>
    protected virtual void Destroy()
    {
        foreach (CableSystemFPObject cableSystemFPObject in FPManager.Instance.CableSystemFPObjects)
        {
            cableSystemFPObject.OnCableSpawned -= ObjectSpawnObserver.OnObjectSpawned;
        }
        InventoryController.Instance.ItemDropHandler.OnItemDropped -= ObjectSpawnObserver.OnObjectSpawned;
        BuildingHelpers.OnBuildingSpawned -= ObjectSpawnObserver.OnObjectSpawned;
        ObjectSpawnObserver.Dispose();
    }
}
