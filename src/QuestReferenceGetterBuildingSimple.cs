/*
 * Holds the scene objects and handlers for a series of building quests, each run as a pair of
 * public Before and After methods. A Before method prepares the scene object (a flag, an outline,
 * a burnt fuse) and subscribes its After method to that object's event. The After method
 * unsubscribes and calls QuestEnd on the QuestController singleton for the matching Mission. Some
 * missions end at once when their goal is already met: an O2 fill seen since Start, processed food
 * already carried, or no plants fully grown. The Get methods return the transform lists used as
 * quest marker targets.
 */
using Evlemex.OccupyMars.Building;
using Evlemex.OccupyMars.FuseManagement;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.QuestSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UltimateSurvival;
using Random = UnityEngine.Random;
using cakeslice;
using WBench;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.InteractionDisplay;
using Evlemex.OccupyMars.UI.Popups;
using Pyramid.SignalSystem;
using Evlemex.UI;
using UltimateSurvival.UI;

public class QuestReferenceGetterBuildingSimple : QuestReferenceGetter
{
    [Header("Take care of yourself")]
    [SerializeField]
    private Mission drinkWater;
    [SerializeField]
    private Sink takeCareOfYourselfSink;
    [SerializeField]
    private List<Transform> drinkWaterQuestMarkerTransform = new List<Transform>();

    [Header("Work in greenhouse")]

    [SerializeField]
    private Mission flushTheToiletWorkInGreenHouse;
    [SerializeField]
    private Mission pickUpWasteWorkInGreenHouse;
    [SerializeField]
    private Mission processFertilizer;

    [SerializeField]
    private Toilet toilet;
    [SerializeField]
    private GameObject toiletActivatorToiletNearPlayerCapsule;
    [SerializeField]
    private Fertelizer fertelizer;
    [SerializeField]
    private BasePlantsContainer tomatoPlantsContainer;
    [SerializeField]
    private BasePlantsContainer cornPlantsContainer;

    [SerializeField]
    private Mission pickUpTomatoMissionPickUpveggies;
    [SerializeField]
    private Mission pickUpLettuceMissionPickUpveggies;

    [SerializeField]
    private Outline flushOutline;

    [SerializeField]
    private List<Transform> flushToiletQuestMarkerTransform = new List<Transform>();
    [SerializeField]
    private List<Transform> takeFertelizerQuestMarkerTransform = new List<Transform>();
    [SerializeField]
    private List<Transform> processFertelizerQuestMarkerTransform = new List<Transform>();

    private string processedFoodName = "ProcessedFood";

    private string cornNamePickUpVeggiesQuest = "Corn";
    private string tomatoNamePickUpVeggiesQuest = "Tomato";

    [Header("Change Fuse variables")]

    [SerializeField]
    private Mission changeFusesMissionElectricianTasksQuest;
    [SerializeField]
    private FuseBox fuseBoxElectricianTasksQuest;

    [Header("Fix scrubber variables")]

    [SerializeField]
    private Mission fixSrubberElectricianTasksQuest;
    [SerializeField]
    private CO2Scrubber scrubberElectricianTasksQuest;

    [Header("Refill O2 bottle variables")]
    [SerializeField]
    private Mission fillO2BottleRefillO2BottleQuest;
    [SerializeField]
    private Mission pickUpO2BottleRefillO2BottleQuest;
    [SerializeField]
    private Mission equipO2BottleRefillO2BottleQuest;

    /// <summary>
    /// Set by CheckIfAlreadyDoneRefillO2Bottle and never set back to false here, so it records any
    /// bottle fill from Start until BeforeFillO2BottleRefillO2BottleQuest unsubscribes that
    /// tracker.
    /// </summary>
    private bool alreadyRefilledRefillO2BotttleQuest = false;

    [SerializeField]
    private List<Transform> ElectricianTasksTransformMultitarget = new List<Transform>();
    [SerializeField]
    private List<Transform> fillOxygenBootleTransformRefillO2BottleQuest = new List<Transform>();
    [SerializeField]
    private List<Transform> pickUpOxygenBottleTransformRefillO2BottleQuest = new List<Transform>();

    [Header("Process Food variables")]

    [SerializeField]
    private Mission processFoodEatSomethingQuest;
    [SerializeField]
    private Mission pickUpFoodEatSomethingQuest;
    [SerializeField]
    private FoodProcessingUnit foodProcessingUnitEatSomethingQuest;

    [SerializeField]
    private List<Transform> processFoodTransformEatSomethingQuest = new List<Transform>();
    [SerializeField]
    private List<Transform> pickUpFoodTransformEatSomethingQuest = new List<Transform>();

    [Header("Stop Fire variables")]

    [SerializeField]
    private BaseDangerEffects dangerEffects;

    [SerializeField]
    private WorkbenchEnable workbenchEnable;
    [Header("Reapir PCB")]
    [SerializeField]
    private List<Transform> workshopRepairPCB = new List<Transform>();

    [Header("ProcessSiliconBotanicBingoQuestVariables")]
    [SerializeField]
    private Mission processSiliconBotanicBingoQuest;

    [Header("Doors")]
    public IrisOpener doorLobby4;
    public IrisOpener doorGreenhouse;
    public IrisOpener doorGoingToCopule;

    #region Unity lifecycle

    void Start()
    {
        // Subscribing from Start catches fills made before the refill mission starts, so the fill
        // and pickup missions can then end at once.
        scrubberElectricianTasksQuest.OnO2BootleFilled += CheckIfAlreadyDoneRefillO2Bottle;
    }

    private void OnDestroy()
    {
        // BeforeFillO2BottleRefillO2BottleQuest may already have removed this handler; removing a
        // delegate that is not subscribed does nothing in C#.
        scrubberElectricianTasksQuest.OnO2BootleFilled -= CheckIfAlreadyDoneRefillO2Bottle;
    }

    #endregion

    #region DrinkWaterTakeCareOfYourselfQuest

    /// <summary>
    /// Must run before the player uses the sink, or that use is never seen. It also hides the
    /// toilet activator that BeforeFlushWorkInGreenHouseMission turns back on.
    /// </summary>
    public void BeforeDrinkWaterTakeCareOfYourselfQuest()
    {
        takeCareOfYourselfSink.OnSinkUse += AfterDrinkWaterTakeCareOfYourselfQuest;

        toiletActivatorToiletNearPlayerCapsule.SetActive(false);
    }

    public void AfterDrinkWaterTakeCareOfYourselfQuest()
    {
        // Unsubscribing before QuestEnd means a later sink use cannot end the mission a second
        // time.
        takeCareOfYourselfSink.OnSinkUse -= AfterDrinkWaterTakeCareOfYourselfQuest;

        MonoSingleton<QuestController>.Instance.QuestEnd(drinkWater);
    }

    public List<Transform> GetDrinkWaterQuestMarker()
    {
        return drinkWaterQuestMarkerTransform;
    }

    #endregion

    #region FlushWorkInGreenHouseQuest

    /// <summary>
    /// Clears the flag that BeforeFlushWorkInGreenHouseMission sets.
    /// </summary>
    public void AfterPickupWasteTank()
    {
        toilet.WasteTankPickupQuestActive = false;
    }

    /// <summary>
    /// Arms the toilet for the waste tank pickup, highlights the flush control, and shows the
    /// activator hidden during the drink water mission. It then waits for OnFlush.
    /// </summary>
    public void BeforeFlushWorkInGreenHouseMission()
    {
        toilet.WasteTankPickupQuestActive = true;

        flushOutline.enabled = true;

        toiletActivatorToiletNearPlayerCapsule.SetActive(true);

        toilet.OnFlush += AfterFlushWorkInGreenhouseMission;
    }
    public void AfterFlushWorkInGreenhouseMission()
    {
        flushOutline.enabled = false;

        toilet.OnFlush -= AfterFlushWorkInGreenhouseMission;
        MonoSingleton<QuestController>.Instance.QuestEnd(flushTheToiletWorkInGreenHouse);
    }

    /// <summary>
    /// Builds a one-item list from the toilet's last created waste object, so the marker follows
    /// the tank just spawned. A waste object must already exist.
    /// </summary>
    public List<Transform> GetTransformSpawnedWaseTank()
    {
        return new List<Transform>() { toilet.CreatedWasteItem.LastCreatedObject.transform };
    }

    #endregion

    #region PickUpVeggiesQuest

    /// <summary>
    /// Both handlers join the same OnFruitGathered event and each reacts only to its own plant
    /// name. If a container holds no plant of that species at growth 100, the coroutine raises the
    /// event itself. For example, corn at 60 fails the check, and 0.5 s later ("Corn", 1) ends the
    /// mission in pickUpLettuceMissionPickUpveggies without a harvest.
    /// </summary>
    public void BeforePickUpVegetablesPickUpVeggiesQuest()
    {
        MonoSingleton<GameEvents>.Instance.OnFruitGathered += AfterVegetablePickUPPickUpVeggiesQuest;
        if (!CheckPlantContainerHavePlant(cornPlantsContainer, cornNamePickUpVeggiesQuest, 100))
        {
            StartCoroutine(CallOnFruitGatheredEventAfterTime(cornNamePickUpVeggiesQuest));
        }

        MonoSingleton<GameEvents>.Instance.OnFruitGathered += AfterVegetablePickUpTomatoPickUpVeggiesQuest;
        if (!CheckPlantContainerHavePlant(tomatoPlantsContainer, tomatoNamePickUpVeggiesQuest, 100))
        {
            StartCoroutine(CallOnFruitGatheredEventAfterTime(tomatoNamePickUpVeggiesQuest));
        }
    }

    /// <summary>
    /// Returns true at the first place whose plant has the given species name and a current growth
    /// within Mathf.Approximately of growStatusToCheck. Empty places are skipped, and an empty
    /// container returns false.
    /// </summary>
    protected bool CheckPlantContainerHavePlant(BasePlantsContainer container, string plantName, float growStatusToCheck)
    {
        foreach (PlaceForPlant placeForPlant in container.PlacesForPlants)
        {
            if (placeForPlant.GetPlant())
            {
                if (placeForPlant.GetPlant().speciesName.Equals(plantName) == true && Mathf.Approximately(placeForPlant.GetPlant().growStatusFloatRange.Current, growStatusToCheck))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Raises the shared event after half a second with a count of 1. Any handler subscribed to it,
    /// including those added by BeforePickUpVegetablesPickUpVeggiesQuest, sees it as a real
    /// harvest.
    /// </summary>
    protected IEnumerator CallOnFruitGatheredEventAfterTime(string plantName)
    {
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<GameEvents>.Instance.OnFruitGathered.Invoke(plantName, 1);
    }

    /// <summary>
    /// The count is ignored. Any other name leaves the handler subscribed, so it keeps waiting for
    /// corn.
    /// </summary>
    public void AfterVegetablePickUPPickUpVeggiesQuest(string name, ulong count)
    {
        if (name == cornNamePickUpVeggiesQuest)
        {
            MonoSingleton<GameEvents>.Instance.OnFruitGathered -= AfterVegetablePickUPPickUpVeggiesQuest;
            MonoSingleton<QuestController>.Instance.QuestEnd(pickUpLettuceMissionPickUpveggies);
        }
    }

    /// <summary>
    /// Same pattern as the corn handler, for the tomato name and the tomato mission.
    /// </summary>
    public void AfterVegetablePickUpTomatoPickUpVeggiesQuest(string name, ulong count)
    {
        if (name == tomatoNamePickUpVeggiesQuest)
        {
            MonoSingleton<GameEvents>.Instance.OnFruitGathered -= AfterVegetablePickUpTomatoPickUpVeggiesQuest;
            MonoSingleton<QuestController>.Instance.QuestEnd(pickUpTomatoMissionPickUpveggies);
        }
    }

    /// <summary>
    /// Calls growToMax on every occupied place in both the tomato and corn containers; empty places
    /// are skipped.
    /// </summary>
    public void GrowVegetablesAfterSleepPickUpTomatoesQuest()
    {
        foreach (PlaceForPlant placeForPlant in tomatoPlantsContainer.PlacesForPlants)
        {
            if (placeForPlant.GetPlant())
            {
                placeForPlant.GetPlant().growToMax();
            }
        }

        foreach (PlaceForPlant placeForPlant in cornPlantsContainer.PlacesForPlants)
        {
            if (placeForPlant.GetPlant())
            {
                placeForPlant.GetPlant().growToMax();
            }
        }
    }
    #endregion

    #region ProcessFertilizerWorkInGreenhouse

    /// <summary>
    /// Sets the fertelizer's quest flag and waits for OnWasteTankProcess. The After method clears
    /// the flag and unsubscribes before ending the mission.
    /// </summary>
    public void BeforeProcessFertelizerWorkInGreenhouseMission()
    {
        fertelizer.processQuestIsActive = true;

        fertelizer.OnWasteTankProcess += AfterProcessFertilizerWorkInGreenhouseMission;
    }

    public void AfterProcessFertilizerWorkInGreenhouseMission()
    {
        fertelizer.processQuestIsActive = false;

        fertelizer.OnWasteTankProcess -= AfterProcessFertilizerWorkInGreenhouseMission;

        MonoSingleton<QuestController>.Instance.QuestEnd(processFertilizer);
    }

    /// <summary>
    /// Returns the serialized list itself, not a copy, so changes made by callers change the
    /// markers.
    /// </summary>
    public List<Transform> GetFlushToiletWorkInGreenhouseQuestMarker()
    {
        return flushToiletQuestMarkerTransform;
    }

    public List<Transform> GetTakeFertelizerWorkInGreenhouseQuestMarker()
    {
        return takeFertelizerQuestMarkerTransform;
    }

    public List<Transform> GetProcessFertelizerWorkInGreenhouseQuestMarker()
    {
        return processFertelizerQuestMarkerTransform;
    }

    #endregion

    #region ElectricianTasksQuest

    /// <summary>
    /// Burns the quest fuse first so there is something to repair, then waits for FusesFixed.
    /// </summary>
    public void BeforeRepairFuseElectricianTasks()
    {
        fuseBoxElectricianTasksQuest.BurnQuestFuse();
        fuseBoxElectricianTasksQuest.FusesFixed += AfterRepairFuseElectricianTasks;
    }
    public void AfterRepairFuseElectricianTasks()
    {
        fuseBoxElectricianTasksQuest.FusesFixed -= AfterRepairFuseElectricianTasks;
        MonoSingleton<QuestController>.Instance.QuestEnd(changeFusesMissionElectricianTasksQuest);
    }

    /// <summary>
    /// Has an empty body, so calling it has no effect.
    /// </summary>
    public void AfterElectricianQuest()
    {
    }

    public List<Transform> GetElectricianTasksTransformMultitarget()
    {
        return ElectricianTasksTransformMultitarget;
    }

    /// <summary>
    /// Puts the scrubber into its quest state, then waits for OnRepair.
    /// </summary>
    public void BeforeFixScrubberElectricianTasks()
    {
        scrubberElectricianTasksQuest.SetScrubberForTheQuest();

        scrubberElectricianTasksQuest.OnRepair += AfterFixScrubberElectricianTasks;
    }

    public void AfterFixScrubberElectricianTasks()
    {
        scrubberElectricianTasksQuest.OnRepair -= AfterFixScrubberElectricianTasks;
        MonoSingleton<QuestController>.Instance.QuestEnd(fixSrubberElectricianTasksQuest);
    }

    /// <summary>
    /// Clears the FillCO2Bottle flag that BeforeFillO2BottleRefillO2BottleQuest sets.
    /// </summary>
    public void AfterPickupO2()
    {
        scrubberElectricianTasksQuest.FillCO2Bottle = false;
    }

    /// <summary>
    /// The order matters. It enables filling, stops the early-fill tracker so later fills no longer
    /// change the flag, and then chooses a path. If a fill was already seen, the mission ends here;
    /// otherwise it waits for the next OnO2BootleFilled. For example, filling before this mission
    /// starts sets the flag, so it ends at once.
    /// </summary>
    public void BeforeFillO2BottleRefillO2BottleQuest()
    {
        scrubberElectricianTasksQuest.FillCO2Bottle = true;

        scrubberElectricianTasksQuest.OnO2BootleFilled -= CheckIfAlreadyDoneRefillO2Bottle;

        if (alreadyRefilledRefillO2BotttleQuest)
        {
            MonoSingleton<QuestController>.Instance.QuestEnd(fillO2BottleRefillO2BottleQuest);
        }
        else
        {
            scrubberElectricianTasksQuest.OnO2BootleFilled += AfterFillO2BottleRefillO2BottleQuest;
        }
    }

    /// <summary>
    /// Ends only when a fill was already seen. Otherwise this method does nothing and the mission
    /// stays open.
    /// </summary>
    public void BeforePickUpO2BottleRefillO2BottleQuest()
    {
        if (alreadyRefilledRefillO2BotttleQuest)
        {
            MonoSingleton<QuestController>.Instance.QuestEnd(pickUpO2BottleRefillO2BottleQuest);
        }
    }

    private void CheckIfAlreadyDoneRefillO2Bottle()
    {
        alreadyRefilledRefillO2BotttleQuest = true;
    }

    public void AfterFillO2BottleRefillO2BottleQuest()
    {
        MonoSingleton<QuestController>.Instance.QuestEnd(fillO2BottleRefillO2BottleQuest);

        scrubberElectricianTasksQuest.OnO2BootleFilled -= AfterFillO2BottleRefillO2BottleQuest;
    }

    /// <summary>
    /// Listens on the first slot of the oxygen tank container only.
    /// </summary>
    public void BeforeEquipO2BottleRefillO2BottleQuest()
    {
        MonoSingleton<InventoryController>.Instance.OxygenTankItemContainer.ItemHolders[0].Updated.AddListener(AfterEquipO2BottleRefillO2BottleQuest);
    }

    /// <summary>
    /// An empty slot is ignored. The mission ends only when the equipped item's Durability current
    /// value exactly equals its default, for example 100 of 100. A partly used bottle keeps the
    /// listener attached.
    /// </summary>
    public void AfterEquipO2BottleRefillO2BottleQuest(ItemHolder itemholder)
    {
        if (itemholder.CurrentItem != null)
        {
            if (itemholder.CurrentItem.GetPropertyValue("Durability").Float.Current == itemholder.CurrentItem.GetPropertyValue("Durability").Float.Default)
            {
                MonoSingleton<InventoryController>.Instance.OxygenTankItemContainer.ItemHolders[0].Updated.RemoveListener(AfterEquipO2BottleRefillO2BottleQuest);
                MonoSingleton<QuestController>.Instance.QuestEnd(equipO2BottleRefillO2BottleQuest);
            }
        }
    }

    public List<Transform> GetRefillO2BottleTransform()
    {
        return fillOxygenBootleTransformRefillO2BottleQuest;
    }

    public List<Transform> GetPickUpO2BottleTransform()
    {
        return pickUpOxygenBottleTransformRefillO2BottleQuest;
    }

    #endregion

    #region EatSomethingQuest

    /// <summary>
    /// Allows consuming quest items in the main inventory and hotbar, and clears the food unit's
    /// pickup flag set by BeforeProcessFoodEatSomethingQuest.
    /// </summary>
    public void AfterPickupFood()
    {
        MonoSingleton<InventoryController>.Instance.mainInventory.enableConsumeOnQuestItems = true;
        MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.enableConsumeOnQuestItems = true;

        foodProcessingUnitEatSomethingQuest.foodPackegoPickupQuestActive = false;
    }

    /// <summary>
    /// Subscribes to OnFoodCreate first, then scans the main inventory, the hotbar and the equipped
    /// item. Each item already named processedFoodName ends the mission through
    /// AfterProcessFoodQuest.
    /// </summary>
    public void BeforeProcessFoodEatSomethingQuest()
    {
        foodProcessingUnitEatSomethingQuest.OnFoodCreate += MiddleProcessQuest;

        foodProcessingUnitEatSomethingQuest.foodPackegoPickupQuestActive = true;

        foreach(ItemHolder itemholder in MonoSingleton<InventoryController>.Instance.mainInventory.GetItemHolderList())
        {
            CheckProcessedFood(itemholder.CurrentItem);
        }

        foreach (ItemHolder itemholder in MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItemHolderList())
        {
            CheckProcessedFood(itemholder.CurrentItem);
        }

        if (GameController.LocalPlayer.EquippedItem.Get() != null)
        {
            CheckProcessedFood(GameController.LocalPlayer.EquippedItem.Get());
        }
    }

    /// <summary>
    /// Null slots are skipped. Matching is by exact item Name against processedFoodName.
    /// </summary>
    private void CheckProcessedFood(SavableItem item)
    {
        if(item == null)
        {
            return;
        }

        if (item.Name == processedFoodName)
        {
            AfterProcessFoodQuest();
        }
    }

    /// <summary>
    /// Drops the int that OnFoodCreate passes so the shared completion method can be reused.
    /// </summary>
    private void MiddleProcessQuest(int value)
    {
        AfterProcessFoodQuest();
    }

    public void AfterProcessFoodQuest()
    {
        foodProcessingUnitEatSomethingQuest.OnFoodCreate -= MiddleProcessQuest;
        MonoSingleton<QuestController>.Instance.QuestEnd(processFoodEatSomethingQuest);
    }

    public List<Transform> GetProcessFoodEatSomethingTransform()
    {
        return processFoodTransformEatSomethingQuest;
    }

    public List<Transform> GetPickUpFoodEatSomethingTransform()
    {
        return pickUpFoodTransformEatSomethingQuest;
    }

    #endregion

    #region StopFireQuest

    /// <summary>
    /// Starts every danger effect; AfterPuttingFireOut stops them with the same true argument.
    /// </summary>
    public void BeforePickingUpFireExtinguisherTurnLights()
    {
        dangerEffects.StartAll(true);
    }

    public void AfterPuttingFireOut()
    {
        dangerEffects.StopAll(true);
    }

    public List<Transform> GetWorkshopRepairPCB()
    {
        return workshopRepairPCB;
    }

    #endregion

    #region Enable/Disable workshop repair pcb

    /// <summary>
    /// Toggles only the WorkbenchEnable component's enabled state, not its GameObject.
    /// </summary>
    public void EnableWorkbench()
    {
        workbenchEnable.enabled = true;
    }

    public void DisableWorkBench()
    {
        workbenchEnable.enabled = false;
    }

    #endregion

    #region ProcessSiliconBotanicBingoQuest

    /// <summary>
    /// Subscribes to OnSiliconeProcess and sets botanicBingoIsActive. The After method ends the
    /// mission, then undoes both.
    /// </summary>
    public void BeforeProcessSiliconBotanicBingoQuest()
    {
        fertelizer.OnSiliconeProcess += AfterProcessSiliconBotanicBingoQuest;
        fertelizer.botanicBingoIsActive = true;
    }

    public void AfterProcessSiliconBotanicBingoQuest()
    {
        MonoSingleton<QuestController>.Instance.QuestEnd(processSiliconBotanicBingoQuest);
        fertelizer.OnSiliconeProcess -= AfterProcessSiliconBotanicBingoQuest;
        fertelizer.botanicBingoIsActive = false;
    }

    #endregion
}
