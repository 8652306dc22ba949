/*
 * Fridge building that pairs the player's inventory with a 25-slot fridge container and counts
 * ten-minute ticks on which it is blocked, inactive or short of power. Once construction completes
 * it hooks the timer and save/load events; TimeUpdate raises the counter, subscribeEvent hands it
 * to the fridge slots and clears it, and OnSave and OnLoad keep it under a key built from the
 * building ID. Activate(bool) toggles input and raises the IPoweredDevice events.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class Fridge : ChangePanel, IPoweredDevice
{
    protected List<ItemHolder> m_inventoryPlayer;
    [SerializeField]
    protected ItemContainer ContainerPlayer;
    [SerializeField]
    protected ItemContainer ContainerFridge;
    private PieceParameters parentPiece;
    [SerializeField]
    private DevicePowerUsageController powerUsageController;
    [SerializeField]
    protected BuildStepByStep bStepBStep;

    protected bool isActivated;
    protected bool initialized;

    private int howManyUpdatesWithoutElectricity = 0;
    [SerializeField]
    private PieceVitals vitals;
    [SerializeField]
    private bool blockFreezing;

    /// <summary>
    /// Starts as an empty list so it is never null before construction completes and replaces it.
    /// </summary>
    protected List<ItemHolder> m_ItemHolders = new List<ItemHolder>();
    protected bool updateEventSubscribed;

    public override void Awake()
    {
        base.Awake();
        this.bStepBStep.OnBuildComplete += new BuildStepByStep.BuldEvent(onBuildComplete);
    }

    public void onBuildComplete()
    {
        if (parentPiece == null)
        {
            parentPiece = GetComponentInParent<PieceParameters>();
        }
        // Removing before adding keeps one handler per event even if build completion fires more
        // than once; the power controller is initialized on every call.
        MainTimeControler.after10MinuteUpdateEvent -= TimeUpdate;
        DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
        DataManager.OnSaveData -= OnSave;
        MainTimeControler.after10MinuteUpdateEvent += TimeUpdate;
        DataManager.OnLoadDataAfter2xBuildings += OnLoad;
        DataManager.OnSaveData += OnSave;
        this.powerUsageController.Initialize(this, this.vitals);

        // The inventory and container setup below runs only once per instance.
        if (initialized)
        {
            return;
        }
        initialized = true;

        this.m_inventoryPlayer = InventoryController.Instance.GetInventoryCollection();
        this.m_ItemHolders = InventoryController.Instance.GetListHolders(25);
        this.ContainerPlayer.Setup(m_inventoryPlayer);
        this.ContainerFridge.Setup(this.m_ItemHolders);
        // Loads the stored items through the ContainerData component, which must be on the same
        // GameObject.
        this.StartCoroutine(base.GetComponent<ContainerData>().SlowLoadItems());
    }

    protected void TimeUpdate()
    {
        try
        {
            // A tick counts when freezing is blocked, the fridge is off or power is insufficient;
            // the checks short-circuit, so parentPiece is read only when the first two are false.
            if (blockFreezing || !isActivated || !parentPiece.powerDevice.isEnoughValue())
            { 
                this.howManyUpdatesWithoutElectricity++;
            }
                
        }
        catch (Exception ex)
        {
            Debug.LogError($"Exception caught: {ex.Message}");
            Debug.LogError($"Stack Trace: {ex.StackTrace}");
        }
    }

    protected void UpadteNumberOfUpdatesWithoutElectricity()
    {
        // Passes the whole backlog at once, say 3 ticks, then zeroes it so the same ticks are not
        // applied twice.
        ContainerFridge.UpdateAllSlotsNumberOfUpdates(this.howManyUpdatesWithoutElectricity);
        this.howManyUpdatesWithoutElectricity = 0;
    }

    private void Activate()
    {
        InputEnabled = true;
        isActivated = true;
        OnDeviceActivated?.Invoke();
    }

    private void Deactivate()
    {
        InputEnabled = false;
        isActivated = false;
        // Clears the UI selection only when this fridge is the panel currently in control, so
        // other panels keep their focus.
        if (MonoSingleton<GameControllerSecond>.Instance && GameControllerSecond.MasterChangePanel == this)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
        OnDeviceDeactivated?.Invoke();
    }

    public int HowManyUpdatesWithoutElectricity { get => this.howManyUpdatesWithoutElectricity;}

    public virtual void subscribeEvent()
    {
        // The first call after unSubscribeEvent flushes the counter; later calls do nothing until
        // unSubscribeEvent clears the flag.
        if (!updateEventSubscribed)
        {
            updateEventSubscribed = true;
            UpadteNumberOfUpdatesWithoutElectricity();
        }        
    }

    public virtual void unSubscribeEvent()
    {            
        updateEventSubscribed = false;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (initialized)
        {
            unSubscribeEvent();
        }
        this.bStepBStep.OnBuildComplete -= new BuildStepByStep.BuldEvent(onBuildComplete);
        MainTimeControler.after10MinuteUpdateEvent -= TimeUpdate;
        DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
        DataManager.OnSaveData -= OnSave;
    }

    public void OnLoad()
    {
        try
        {
            // Without a saved entry the current counter is kept.
            if (ES2.Exists("BuildingSpecificData?tag=Fridge" + this.vitals.BuildingPiece.ID))
            {
                FridgeES2 basicPieceESPieceVitals = ES2.Load<FridgeES2>("BuildingSpecificData?tag=Fridge" + this.vitals.BuildingPiece.ID);
                this.howManyUpdatesWithoutElectricity = basicPieceESPieceVitals.howManyUpdatesWithoutElectricity;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"Exception caught: {ex.Message}");
            Debug.LogError($"Stack Trace: {ex.StackTrace}");
        }
    }

    public void OnSave()
    {
        try
        {
            // The key matches the one OnLoad checks, so each fridge is saved separately by its
            // building piece ID.
            ES2.Save<FridgeES2>(new FridgeES2(this), "BuildingSpecificData?tag=Fridge" + this.vitals.BuildingPiece.ID);
        }
        catch (Exception ex)
        {
            Debug.LogError($"Exception caught: {ex.Message}");
            Debug.LogError($"Stack Trace: {ex.StackTrace}");
        }
    }

    public DevicePowerUsageController PowerUsageController => powerUsageController;

    public bool IsActivated => isActivated;

    public event Action OnDeviceActivated;
    public event Action OnDeviceDeactivated;

    public void Activate(bool activate)
    {
        if (activate == true)
            Activate();
        else
            Deactivate();
    }
}
