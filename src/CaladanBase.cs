/*
 * Runs the campaign logic for the starting base. On a first run, a coroutine places the HQ,
 * hangar, airlocks and well, and writes a ';'-separated record of them to the ES2 save store. On
 * later loads, the handler for the buildings-loaded event finds those pieces again and points the
 * tutorial target helpers at them. Handlers for quest, construction, power, water, equipment and
 * hangar door events set flags and step numbers on the target helpers and end quests. Start
 * subscribes to the load and campaign events. InitCampaign may then turn on the construction
 * event. OnDestroy removes each subscription, using guard flags so it only removes handlers that
 * were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.WaterSpotSytem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

public class CaladanBase : MonoBehaviour
{
    private void Awake()
    {
        // The trash source stays disabled until the clear-way quest is active; InitCampaign or
        // StartQuestClearWay turns it back on.
        this.trashResourceSource.enabled = false;
    }

    private void Start()
    {
        DataManager.OnLoadDataAfter2xBuildings += this.OnBuildingLoaded;
        MonoSingleton<QuestController>.Instance.OnCampaignInit += this.InitCampaign;
        // Three cases follow. If the flag is absent, it is saved as false and spawning starts. If
        // it is saved as false, an earlier spawn run never reached its end and spawning starts
        // again. If it is true, nothing is spawned.
        if (!ES2.Exists("GameData?tag=InitCaladanBuildings"))
        {
            ES2.Save<bool>(false, "GameData?tag=InitCaladanBuildings");
            base.StartCoroutine(this.SpownBuilding());
        }
        else if (!ES2.Load<bool>("GameData?tag=InitCaladanBuildings"))
        {
            base.StartCoroutine(this.SpownBuilding());
        }
        // The coroutine yields before appending anything, so the record loaded here is in place
        // before SpownBuilding adds its entries to it.
        if (ES2.Exists("GameData?tag=CaladanBuildings"))
        {
            // OnBuildingLoaded fills solar slots starting from this counter, so it must start at
            // slot 0.
            this.solarsCounter = 0;
            this.buildingsID = ES2.Load<string>("GameData?tag=CaladanBuildings");
        }
    }

    private void InitCampaign()
    {
        // The equip listener is only needed while the saw quest is unfinished; CheckEquipSaw
        // removes it once the quest ends.
        if (!MonoSingleton<QuestController>.Instance.CheckIsEnd("EquipSaw"))
        {
            GameController.LocalPlayer.EquippedItem.AddChangeListener(new Action(this.CheckEquipSaw));
        }
        // If the quest is finished, the trash and the blocker are hidden. If it is still open but
        // can be ended, only the trash source is enabled.
        if (MonoSingleton<QuestController>.Instance.CheckIsEnd("ClearTheWay"))
        {
            this.trashResourceSource.gameObject.SetActive(false);
            this.blockerHQ.gameObject.SetActive(false);
        }
        else if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("ClearTheWay"))
        {
            this.trashResourceSource.enabled = true;
        }
        // Building-finish tracking is only hooked up while the power-system quest reports that it
        // can be ended.
        if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("23 CreatePowerSystem"))
        {
            this.ActiveBuildingFinishEvent();
        }
    }

    /// <summary>
    /// Places pieces two seconds apart. The order matters: the irises need the HQ and hangar to
    /// already exist, and the third iris is socketed onto the second iris. The done flag is saved
    /// as true only after the last step, so a run cut short repeats on the next Start.
    /// </summary>
    private IEnumerator SpownBuilding()
    {
        yield return new WaitForSeconds(2f);
        this.HQPiece = BuildingHelpers.buildObjectFromAnotherScript(
            Resources.Load("Buildings/MainWorkshop") as GameObject, this.HQSpownPos.position, 
            this.HQSpownPos.eulerAngles, false);
        // The power targets aim at the first plug of the HQ's input hub.
        this.powerTargets.SetHQPowerPlug(HQPiece.GetComponent<SinglePowerDevice>()
            .inHub.plugs[0].transform.position);
        this.foodDevicesTargets.SetHQWaterPlug(this.HQPiece.transform);
        this.plants.PrepareHQPanel(HQPiece.GetComponent<HubBuilding>().panel);
        // Each entry holds the piece name, the coordinate save string and the Euler angles,
        // separated by spaces and ended by ';'. WasBuildied searches this text.
        this.buildingsID = this.buildingsID + this.HQPiece.Name + " " +                           
                           StandardCords.GetSaveString(this.HQPiece.transform.position, false) + " " + 
                           this.HQPiece.transform.eulerAngles + ";";
        yield return new WaitForSeconds(2f);
        this.HangarPiece = BuildingHelpers.buildObjectFromAnotherScript(
            Resources.Load("Buildings/Hangar") as GameObject, 
            this.HangarSpownPos.position, this.HangarSpownPos.eulerAngles, false);
        this.hangarOpenerTarget.transform.position =
            this.HangarPiece.GetComponent<Hangar>().doorOpener.Lever.transform.position;
        this.hangarPanelTarget.transform.position =
            this.HangarPiece.GetComponentInChildren<GantryControllPanel>().transform.GetChild(0).position;
        this.buildingsID = this.buildingsID + this.HangarPiece.Name + " " +                            
                           StandardCords.GetSaveString(this.HangarPiece.transform.position, false) + " " + 
                           this.HangarPiece.transform.eulerAngles + ";";
        yield return new WaitForSeconds(2f);
        // Airlock irises are socketed but not appended to buildingsID.
        BuildingHelpers.buildObjectFromAnotherScriptToSocked(
            Resources.Load("Buildings/airlock_iris_buildable") as GameObject, 
            this.HQPiece, "socket y (2)", 0, false);
        yield return new WaitForSeconds(2f);
        BuildingPiece Iris = BuildingHelpers.buildObjectFromAnotherScriptToSocked(
            Resources.Load("Buildings/airlock_iris_buildable") as GameObject, this.HQPiece, "socket y (3)", 0, false);
        yield return new WaitForSeconds(2f);
        BuildingHelpers.buildObjectFromAnotherScriptToSocked(
            Resources.Load("Buildings/airlock_iris_buildable") as GameObject, Iris, "socket x", 0, false);
        yield return new WaitForSeconds(2f);
        BuildingHelpers.buildObjectFromAnotherScriptToSocked(
            Resources.Load("Buildings/airlock_iris_buildable") as GameObject, 
            this.HangarPiece, "socket x", 0, false);
        yield return new WaitForSeconds(2f);
        Well well = BuildingHelpers.buildObjectFromAnotherScript(Resources.Load("Buildings/Well") as GameObject, 
           this.WellSpownPos.position, this.WellSpownPos.eulerAngles, false).GetComponent<Well>();
        // The well starts half full; for example, a maxStoreValue of 100 gives a store of 50.
        well._waterSectionManager.setActualStore(well._waterSectionManager.maxStoreValue / 2f);
        base.GetComponent<FillStackFromMatUse>().Set();
        ES2.Save<bool>(true, "GameData?tag=InitCaladanBuildings");
        ES2.Save<string>(this.buildingsID, "GameData?tag=CaladanBuildings");
        yield break;
    }

    /// <summary>
    /// Called after the data manager reloads buildings. It looks up the base pieces and re-attaches
    /// targets and event handlers the same way the Get* methods do for new builds. Everything runs
    /// in one try block, so the first exception is logged and every later restore step is skipped.
    /// </summary>
    private void OnBuildingLoaded()
    {
        try
        {
            Transform building = this.GetBuilding("MainWorkshop");
            this.powerTargets.SetHQPowerPlug(building.GetComponent<SinglePowerDevice>().inHub.plugs[0].transform.position);
            this.foodDevicesTargets.SetHQWaterPlug(building.transform);
            this.plants.PrepareHQPanel(building.GetComponent<HubBuilding>().panel);
            this.HangarPiece = this.GetBuilding("Hangar").GetComponent<BuildingPiece>();
            this.hangarOpenerTarget.transform.position = HangarPiece.GetComponent<Hangar>().doorOpener.Lever.transform.position;
            this.hangarPanelTarget.transform.position = HangarPiece.GetComponentInChildren<GantryControllPanel>().transform.GetChild(0).position;
            if (this.WasBuildied("Power Switch"))
            {
                Transform powerSwitch = this.GetBuilding("Power Switch");
                if (powerSwitch)
                {
                    this.switchContainer = powerSwitch.GetComponent<PowerContainer>();
                    this.powerTargets.SetTransformatorTargets(this.switchContainer);
                    this.switchContainer.OnCreateConnection += this.OnSwitchConnected;
                }
            }
            if (this.WasBuildied("SolarPanelSmall"))
            {
                List<Transform> buildings = this.GetALLBuildings("SolarPanelSmall");
                // Plug targets use the loop index, while slots use solarsCounter, which Start
                // reset to 0. The two therefore line up on load.
                for (int i = 0; i < buildings.Count; i++)
                {
                    this.powerTargets.SetSolarPlug(buildings[i].GetComponent<SinglePowerDevice>().outHub.plugs[0].transform.position, i);
                    // smallSolars has exactly four slots, so only indexes 0 to 3 are valid; a
                    // fifth solar would throw ArgumentOutOfRangeException.
                    this.smallSolars[this.solarsCounter] = buildings[i];
                    this.solarsCounter++;
                }
            }
            if (this.WasBuildied("BatteryOutdoor"))
            {
                Transform battery = this.GetBuilding("BatteryOutdoor");
                if (battery)
                {
                    this.batteryContainer = battery.GetComponent<PowerContainer>();
                    this.powerTargets.SetBatteryTargets(this.batteryContainer);
                    this.batteryContainer.OnCreateConnection += this.OnBatteryConnected;
                    // The battery also brings in the electrical-section event, because
                    // HQConnection is only checked once a battery exists.
                    MonoSingleton<GameEvents>.Instance.OnElecSectionConnected += this.OnSubsSectionConnected;
                }
            }
            if (this.WasBuildied("HQ_SeedingPot"))
            {
                this.incubator = this.GetBuilding("HQ_SeedingPot");
                if (this.incubator)
                {
                    this.plantingTargets.SetIncubator(this.incubator);
                    this.plants.GetContainerAfterLoad(this.incubator);
                    // An incubator that already exists no longer needs its food-device target.
                    this.foodDevicesTargets.RemoveIncubatorTarget(this.incubator);
                }
            }
            if (this.WasBuildied("HQ_MediumPot"))
            {
                this.hydroponic = this.GetBuilding("HQ_MediumPot");
                if (this.hydroponic)
                {
                    this.plantingTargets.SetHydroponic(this.hydroponic);
                    this.plants.GetContainerAfterLoad(this.hydroponic);
                }
            }
        }
        catch (Exception exception)
        {
            Debug.LogError("Exception caught: " + exception.Message);
            Debug.LogError("Stack Trace: " + exception.StackTrace);
        }
    }

    /// <summary>
    /// Names are matched exactly, and other names are ignored. Invoke calls the handler by its
    /// string name after 0.3 seconds, so renaming GetSolars and the others breaks these calls
    /// without a compile error. Each handler reads lastBuildedObject at the moment the delay ends.
    /// </summary>
    private void OnBuildingFinish(string buildName)
    {
        if (buildName.Equals("SolarPanelSmall"))
        {
            base.Invoke("GetSolars", 0.3f);
            return;
        }
        if (buildName.Equals("Power Switch"))
        {
            base.Invoke("GetTransformatorPiece", 0.3f);
            return;
        }
        if (buildName.Equals("BatteryOutdoor"))
        {
            base.Invoke("GetBattery", 0.3f);
            return;
        }
        if (buildName.Equals("HQ_SeedingPot"))
        {
            base.Invoke("GetSeedIncubator", 0.3f);
            return;
        }
        if (buildName.Equals("HQ_MediumPot"))
        {
            base.Invoke("GetHydroponic", 0.3f);
        }
    }

    /// <summary>
    /// Appends the piece ID rather than its name, and saves the whole record at once so the entry
    /// survives a later reload.
    /// </summary>
    private void RememberBuilding(BuildingPiece pieceToRemember)
    {
        this.buildingsID = this.buildingsID + pieceToRemember.ID.ToString() + ";";
        ES2.Save<string>(this.buildingsID, "GameData?tag=CaladanBuildings");
    }

    private Transform GetBuilding(string pieceName)
    {
        Debug.LogError("FINDING ITEMS NEED REWORK");
        return null;
    }

    private List<Transform> GetALLBuildings(string pieceName)
    {
        string[] entries = this.buildingsID.Split(new char[]
        {
            ';'
        });
        List<Transform> buildings = new List<Transform>();
        for (int i = 0; i < entries.Length; i++)
        {
            if (entries[i].Contains(pieceName))
            {
                Debug.LogError("FINDING ITEMS NEED REWORK");
            }
        }
        return buildings;
    }

    private Transform GetBuildingFromDictionary(int id)
    {
        return null;
    }

    /// <summary>
    /// This is a plain substring test over the whole record; for example, "Hangar" matches the
    /// entry "Hangar &lt;pos&gt; &lt;rot&gt;;" written by SpownBuilding.
    /// </summary>
    private bool WasBuildied(string buildingName)
    {
        return this.buildingsID.Contains(buildingName);
    }

    private void GetSolars()
    {
        BuildingPiece lastBuildedObject = MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject;
        // The counter is both the plug target index and the slot index, and it is incremented
        // afterwards. For example, the first solar built uses index 0 and leaves the counter at 1.
        this.powerTargets.SetSolarPlug(lastBuildedObject.GetComponent<SinglePowerDevice>().outHub.plugs[0].transform.position, 
            this.solarsCounter);
        this.smallSolars[this.solarsCounter] = lastBuildedObject.transform;
        this.solarsCounter++;
        this.RememberBuilding(lastBuildedObject);
    }

    private void GetTransformatorPiece()
    {
        BuildingPiece lastBuildedObject = MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject;
        this.switchContainer = lastBuildedObject.GetComponent<PowerContainer>();
        this.powerTargets.SetTransformatorTargets(this.switchContainer);
        // The handler is kept on switchContainer so that OnDestroy can remove it.
        this.switchContainer.OnCreateConnection += this.OnSwitchConnected;
        this.RememberBuilding(lastBuildedObject);
    }

    private void GetBattery()
    {
        BuildingPiece lastBuildedObject = MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject;
        this.batteryContainer = lastBuildedObject.GetComponent<PowerContainer>();
        this.powerTargets.SetBatteryTargets(this.batteryContainer);
        this.batteryContainer.OnCreateConnection += this.OnBatteryConnected;
        // Like the load path, a battery also subscribes to the electrical-section event.
        MonoSingleton<GameEvents>.Instance.OnElecSectionConnected += this.OnSubsSectionConnected;
        this.RememberBuilding(lastBuildedObject);
    }

    /// <summary>
    /// Acts only on connections whose description contains "SolarPanel_Small", and only until all
    /// solars are connected. The first CalculateNextTarget call advances one step, because
    /// solarConnection is still false. The loop then hides the target of each connected solar. For
    /// example, with three connected, three targets are hidden and the flag stays false.
    /// </summary>
    private void OnSwitchConnected(string connected)
    {
        if (connected.Contains("SolarPanel_Small") && !this.solarConnection)
        {
            int connectedSolars = 0;
            this.CalculateNextTarget();
            for (int i = 0; i < 4; i++)
            {
                // Empty slots are skipped, so unbuilt solars never count.
                if (this.smallSolars[i] == null)
                {
                    continue;
                }
                SinglePowerDevice solarDevice = this.smallSolars[i].GetComponent<SinglePowerDevice>();
                if (solarDevice.outHub.plugs[0].Connected)
                {
                    connectedSolars++;
                    this.powerTargets.HideSolarsTargets(solarDevice.outHub.plugs[0].transform);
                    // connectedSolars can reach 4 only when all four slots hold a connected solar. The step is
                    // then recomputed with the flag set.
                    if (connectedSolars == 4)
                    {
                        this.solarConnection = true;
                        this.CalculateNextTarget();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The battery flag is set only once. The step is recomputed only if the solars were already
    /// all connected; otherwise OnSwitchConnected does it later.
    /// </summary>
    private void OnBatteryConnected(string connected)
    {
        if (connected.Contains("SolarPanel_Small") && !this.batteryConnection)
        {
            this.batteryConnection = true;
            if (this.solarConnection)
            {
                this.CalculateNextTarget();
            }
        }
    }

    private void OnSubsSectionConnected(SubstanceType subsType, SingleSectionManager section, SinglePowerDevice connected)
    {
        // HQConnection becomes true if any device in the connected section belongs to a piece
        // named MainWorkshop. With several matches, CalculateNextTarget runs once per match.
        for (int i = 0; i < section.deviceInSection.Count; i++)
        {
            if (section.deviceInSection[i].GetComponentInParent<BuildingPiece>().m_PieceName == "MainWorkshop")
            {
                this.HQConnection = true;
                if (this.solarConnection)
                {
                    this.CalculateNextTarget();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless the selected mission is the power-system quest. The flags are checked in
    /// order: solars, then battery, then HQ. For example, solar true, battery false and HQ true
    /// gives step 4; all three true gives step 6.
    /// </summary>
    private void CalculateNextTarget()
    {
        if (MonoSingleton<QuestController>.Instance.currentSelected != MonoSingleton<QuestController>.Instance.GetMission("23 CreatePowerSystem"))
        {
            return;
        }
        if (!this.solarConnection)
        {
            // Before every solar is connected, each call moves forward one step instead of jumping
            // to a fixed step.
            this.powerTargets.SetNextStep();
            return;
        }
        if (!this.batteryConnection)
        {
            this.powerTargets.SetCurrentStep(4);
            return;
        }
        if (!this.HQConnection)
        {
            this.powerTargets.SetCurrentStep(5);
            return;
        }
        this.powerTargets.SetCurrentStep(6);
    }

    public void PrepareMissionConnectWaterPipe()
    {
        // The flag prevents subscribing twice to the water event; OnDestroy clears it when it
        // unsubscribes.
        if (!this.initWaterConnection)
        {
            MonoSingleton<GameEvents>.Instance.OnSubstanceSectionConnected += this.OnPipeConnected;
            this.initWaterConnection = true;
        }
    }

    public void CheckFoodDevicesTargets()
    {
        // Moves the food-device helper off step 0, and leaves any later step unchanged.
        if (this.foodDevicesTargets.GetStep() == 0)
        {
            this.foodDevicesTargets.SetCurrentStep(1);
        }
        // Re-applies planting targets for pots found on load or on build.
        if (this.incubator)
        {
            this.plantingTargets.SetIncubator(this.incubator);
        }
        if (this.hydroponic)
        {
            this.plantingTargets.SetHydroponic(this.hydroponic);
        }
    }

    private void OnPipeConnected(SubstanceType type, WaterSectionManager manager, SingleWaterDevice device)
    {
        for (int i = 0; i < manager.deviceInSection.Count; i++)
        {
            // Any device in the water section that belongs to the MainWorkshop piece moves the
            // food-device helper to step 1.
            if (manager.deviceInSection[i].GetComponentInParent<BuildingPiece>().m_PieceName == "MainWorkshop")
            {
                this.foodDevicesTargets.SetCurrentStep(1);
            }
        }
    }

    private void GetSeedIncubator()
    {
        BuildingPiece lastBuildedObject = MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject;
        // A new incubator removes its food-device target before becoming a planting target, then
        // is recorded in the save.
        this.foodDevicesTargets.RemoveIncubatorTarget(lastBuildedObject.transform);
        this.plantingTargets.SetIncubator(lastBuildedObject.transform);
        this.RememberBuilding(lastBuildedObject);
    }

    private void GetHydroponic()
    {
        BuildingPiece lastBuildedObject = MonoSingleton<GameControllerSecond>.Instance.lastBuildedObject;
        this.plantingTargets.SetHydroponic(lastBuildedObject.transform);
        this.RememberBuilding(lastBuildedObject);
    }

    public void FindHQ()
    {
        // The quest is ended only when the controller allows it, so repeated calls do not end it
        // twice.
        if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("SearchCaladanBase"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("SearchCaladanBase");
        }
    }

    /// <summary>
    /// Unlike FindHQ, this ends the quest without checking CheckCanSetEnd.
    /// </summary>
    public void FindPartsToRunHQ()
    {
        MonoSingleton<QuestController>.Instance.QuestEnd("FindPartsToRunHQ");
    }

    /// <summary>
    /// ContextMenu lets this be run from the component's inspector menu. RunHQ ends only when both
    /// the power quest and the food-device quest are finished.
    /// </summary>
    [ContextMenu("CheckHQIsRun")]
    public void CheckHQIsRun()
    {
        if (MonoSingleton<QuestController>.Instance.CheckIsEnd("23 CreatePowerSystem") && MonoSingleton<QuestController>.Instance.CheckIsEnd("22 BuildFoodDevice"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("RunHQ");
        }
    }

    public void ActiveBuildingFinishEvent()
    {
        // The guard flag keeps the construction handler from being added twice; OnDestroy uses the
        // same flag.
        if (!this.buildingEventsActive)
        {
            MonoSingleton<GameEvents>.Instance.OnBuildingFinishedConstructing += this.OnBuildingFinish;
            this.buildingEventsActive = true;
        }
    }

    public void StartQuestClearWay()
    {
        this.trashResourceSource.enabled = true;
    }

    public void QuestEndClearWay()
    {
        if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("ClearTheWay"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("ClearTheWay");
        }
    }

    public void PrepareEquipSeedTool()
    {
        GameController.LocalPlayer.EquippedItem.AddChangeListener(new Action(this.CheckEquipSeedTool));
    }

    private void CheckEquipSaw()
    {
        if (!MonoSingleton<QuestController>.Instance.CheckCanSetEnd("EquipSaw"))
        {
            return;
        }
        // The name must be exactly "Grinder". The null check comes first because an empty hand
        // returns null.
        if (GameController.LocalPlayer.EquippedItem.Get() != null && GameController.LocalPlayer.EquippedItem.Get().Name == "Grinder")
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("EquipSaw");
            GameController.LocalPlayer.EquippedItem.RemoveChangeListener(new Action(this.CheckEquipSaw));
        }
    }

    private void CheckEquipSeedTool()
    {
        if (GameController.LocalPlayer.EquippedItem.Get() == null)
        {
            return;
        }
        // Any equipped item whose name contains "SeedMagazine" counts. Unlike the saw check, there
        // is no CheckCanSetEnd guard.
        if (GameController.LocalPlayer.EquippedItem.Get().Name.Contains("SeedMagazine"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("EquipSeedTool");
            GameController.LocalPlayer.EquippedItem.RemoveChangeListener(new Action(this.CheckEquipSeedTool));
        }
    }

    public void PrepareOpenHangarMission()
    {
        // When the hangar was not spawned in this session, it is looked up from the saved record.
        if (!this.HangarPiece && this.WasBuildied("Hangar"))
        {
            this.HangarPiece = this.GetBuilding("Hangar").GetComponent<BuildingPiece>();
        }
        Hangar hangar = this.HangarPiece.GetComponent<Hangar>();
        // The flag is set before branching so that OnDestroy knows it may need to unsubscribe from
        // the door.
        this.OpenHangarDoorMissionWasInit = true;
        if (hangar.doorOpener.IsOpen)
        {
            // If the door is already open, the quest ends after 0.3 seconds instead of waiting for
            // a door event.
            base.Invoke("EndMissionOpenHangar", 0.3f);
            return;
        }
        hangar.doorOpener.OnDoorChange += this.HangarDoorWasChange;
    }

    private void HangarDoorWasChange(bool isOpen)
    {
        // Only opening the door ends the quest; closing it is ignored.
        if (isOpen)
        {
            this.EndMissionOpenHangar();
        }
    }

    private void EndMissionOpenHangar()
    {
        MonoSingleton<QuestController>.Instance.QuestEnd("OpenHangar");
    }

    private void OnDestroy()
    {
        // Each handler is removed only where its source or guard flag shows it could have been
        // added. Unity objects that have been destroyed also test as false.
        if (GameController.LocalPlayer != null)
        {
            GameController.LocalPlayer.EquippedItem.RemoveChangeListener(new Action(this.CheckEquipSaw));
            GameController.LocalPlayer.EquippedItem.RemoveChangeListener(new Action(this.CheckEquipSeedTool));
        }
        if (MonoSingleton<QuestController>.Instance)
        {
            MonoSingleton<QuestController>.Instance.OnCampaignInit -= this.InitCampaign;
        }
        if (this.switchContainer)
        {
            this.switchContainer.OnCreateConnection -= this.OnSwitchConnected;
        }
        if (this.batteryContainer)
        {
            this.batteryContainer.OnCreateConnection -= this.OnBatteryConnected;
        }
        if (this.HangarPiece && this.OpenHangarDoorMissionWasInit)
        {
            this.HangarPiece.GetComponent<Hangar>().doorOpener.OnDoorChange -= this.HangarDoorWasChange;
            this.OpenHangarDoorMissionWasInit = false;
        }
        if (this.buildingEventsActive)
        {
            MonoSingleton<GameEvents>.Instance.OnBuildingFinishedConstructing -= this.OnBuildingFinish;
            this.buildingEventsActive = false;
        }
        // These two are removed without a check; removing a delegate that was never added does
        // nothing.
        DataManager.OnLoadDataAfter2xBuildings -= this.OnBuildingLoaded;
        MonoSingleton<GameEvents>.Instance.OnElecSectionConnected -= this.OnSubsSectionConnected;
        if (this.initWaterConnection)
        {
            MonoSingleton<GameEvents>.Instance.OnSubstanceSectionConnected -= this.OnPipeConnected;
            this.initWaterConnection = false;
        }
    }

    [SerializeField]
    private HQPowerTargets powerTargets;

    [SerializeField]
    private HQFoodDeviceTargets foodDevicesTargets;

    [SerializeField]
    private HQPlantingTargets plantingTargets;

    /// <summary>
    /// The saved record of base pieces, as ';'-ended entries. It is loaded in Start, appended by
    /// SpownBuilding and RememberBuilding, and searched by WasBuildied.
    /// </summary>
    private string buildingsID;

    /// <summary>
    /// Four fixed slots for small solars, where null means empty. OnSwitchConnected scans exactly
    /// these four.
    /// </summary>
    private List<Transform> smallSolars = new List<Transform>
    {
        null,
        null,
        null,
        null
    };

    [Header("Spawn place")]
    [SerializeField]
    private Transform HQSpownPos;

    [SerializeField]
    private Transform HangarSpownPos;

    [SerializeField]
    private Transform WellSpownPos;

    private BuildingPiece HQPiece;

    private BuildingPiece HangarPiece;

    private PowerContainer switchContainer;

    private PowerContainer batteryContainer;

    /// <summary>
    /// solarConnection, batteryConnection and HQConnection decide which step CalculateNextTarget
    /// selects.
    /// </summary>
    private bool solarConnection;

    private bool batteryConnection;

    private bool HQConnection;

    /// <summary>
    /// The next free slot in smallSolars and the next solar plug target index.
    /// </summary>
    private int solarsCounter;

    private bool buildingEventsActive;

    [Header("Clear way mission elements")]
    [SerializeField]
    private Transform blockerHQ;

    /// <summary>
    /// Disabled in Awake and enabled when the clear-way quest becomes active.
    /// </summary>
    [SerializeField]
    private ResourcesSourcue trashResourceSource;

    [Space]
    [SerializeField]
    private PlantsInCampaign plants;

    /// <summary>
    /// Set only on load; CheckFoodDevicesTargets re-applies it as a planting target.
    /// </summary>
    private Transform incubator;

    private Transform hydroponic;

    [Space(10f)]
    [SerializeField]
    private Transform hangarOpenerTarget;

    [SerializeField]
    private Transform hangarPanelTarget;

    /// <summary>
    /// Guard for the water-pipe subscription, checked by PrepareMissionConnectWaterPipe and
    /// OnDestroy.
    /// </summary>
    private bool initWaterConnection;

    /// <summary>
    /// Tells OnDestroy whether a door handler may be attached to the hangar.
    /// </summary>
    private bool OpenHangarDoorMissionWasInit;
}
