/*
 * Acts as a single scene-wide hub for gameplay notifications: a producer calls a CallOn method,
 * and every handler attached to the matching public UnityAction field runs with the arguments
 * passed in. The delegate fields are the only shared state. Listeners attach with += and detach
 * with -= on the instance; assigning with = replaces every handler already attached. Each raise
 * method checks its field for null first, so raising an event that has no listeners does nothing.
 * A few raise methods filter or route: the distance event skips zero, the resource event always
 * writes a log line, and the two generic connection methods choose a power or substance event from
 * the substance type.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Containers;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;

/// <summary>
/// Our basic game event system. Use this to add / remove events.
/// </summary>
public class GameEvents : MonoSingleton<GameEvents>
{
    /// <summary>
    /// These events take no arguments. Every field in this class is public, so code can also invoke
    /// or clear a field directly instead of going through its CallOn method.
    /// </summary>
    public UnityAction OnGameOpened;
    public UnityAction OnGameExit;
    public UnityAction OnGamePaused;

    // Vehicle
    public UnityAction<VehicleType> OnVehicleEnter;
    public UnityAction<VehicleType> OnVehicleDestroyed;
    public UnityAction<VehicleType> OnVehicleFellOff;
    public UnityAction<VehicleType> OnVehicleRechargeCompleted;
    /// <summary>
    /// CallOnVehicleDistanceTraveled raises this only when the distance is not exactly zero; the
    /// float reaches handlers unchanged.
    /// </summary>
    public UnityAction<VehicleType, float> OnVehicleDistanceTraveled;
    public UnityAction OnTrailerChange;
    public UnityAction<int> OnRoverControllerEnd;
    public UnityAction<VehicleType, float> OnVehicleGetPower;
    public UnityAction<float> OnSemiTrailerUnload;
    public UnityAction OnRoverBuild;

    // Table
    public UnityAction<TableType> OnTableEnter;
    /// <summary>
    /// Handlers receive the id string given to CallOnBoardRepaired. The tablet, start-repair and
    /// product events below follow the same id-only pattern, while OnPartRepaired carries a part
    /// name instead.
    /// </summary>
    public UnityAction<string> OnBoardRepaired;
    public UnityAction<string> OnTabletRepaired;
    public UnityAction<string> OnBoardStartRepair;
    public UnityAction<string> OnPartRepaired;
    public UnityAction<string> OnProductCreated;
    /// <summary>
    /// Handlers get the category, the package name and the expSize float, in the order
    /// CallOnTechTreeTableUsed passes them.
    /// </summary>
    public UnityAction<TechTreeEnums.Category, string, float> OnTechTreeTableUsed;
    public UnityAction OnTechTreeInventoryExit;
    public UnityAction OnTechTreeTableBackFromRemote;

    // Building
    public UnityAction<string> OnBuildingStartConstructing;
    /// <summary>
    /// Raised by CallOnBuildingFinished, whose name leaves out the word Constructing.
    /// </summary>
    public UnityAction<string> OnBuildingFinishedConstructing;
    public UnityAction<string> OnBuildingFinishedByRover;
    public UnityAction<string> OnBuildingDestroyed;
    /// <summary>
    /// Raised by CallOnBuldinStayTime, which forwards the id and the float time unchanged.
    /// </summary>
    public UnityAction<string, float> OnBuildingStay;
    public UnityAction<string> OnBuildingEnter;
    /// <summary>
    /// The first string is the insideWho value and the second is what was built, as passed to
    /// CallOnBuildedInside.
    /// </summary>
    public UnityAction<string, string> OnBuildedInside;
    public UnityAction<bool> OnInteriorChange;
    public UnityAction<PieceParameters> OnPlayerInPieceParametersChange;

    // PlayerPrefs.Notifications
    public UnityAction<string> OnMissionCompleted;
    public UnityAction<string> OnTechnologyResearched;
    /// <summary>
    /// Arguments are the resource type, an int amount and the removeFromTotal flag.
    /// CallOnResourceChange writes a log line before it raises this event.
    /// </summary>
    public UnityAction<RockResources, int, bool> OnResourceChange;
    /// <summary>
    /// Raised by CallOnResourcefromRSGain with the building name first and the item second; unlike
    /// most fields here, this one has no On prefix.
    /// </summary>
    public UnityAction<string, string> ResourcefromRSGain;
    /// <summary>
    /// Raised by CallOnDestroyResourceSource with a building name.
    /// </summary>
    public UnityAction<string> DestroyedResourceSource;
    public UnityAction<string> MineRocks;
    public UnityAction<string> MineRocksType;
    public UnityAction OnFindWaterSpot;
    /// <summary>
    /// The bool is the firstTimeScanned value given to CallOnScanRock.
    /// </summary>
    public UnityAction<bool> OnScanRock;
    public UnityAction<ulong> OnFillWaterBottle;
    public UnityAction<ulong> OnFillOxygenTank;
    public UnityAction<string> OnItemPick;
    public UnityAction<string> OnPipboyWindowOpened;
    public UnityAction<string> OnPipboyRaised;

    // MediaPlayer
    public UnityAction<int> OnQualityChanged;
    /// <summary>
    /// The playlist id comes first and the clip id second.
    /// </summary>
    public UnityAction<int, int> OnClipDelete;
    public UnityAction<int> OnPlaylistDelete;

    // UI
    public UnityAction<Slot> OnBeginDragOrMoveItem;
    public UnityAction<Slot> OnEndDragOrMoveItem;

    // Electricity and substance system
    public UnityAction<BuildingPiece, SubstanceType> OnBuildingSubstanceSupply;
    /// <summary>
    /// Connect and disconnect, IN and OUT, are four separate events rather than one event with
    /// flags. Each carries the building piece and the substance type.
    /// </summary>
    public UnityAction<BuildingPiece, SubstanceType> OnConnectedIN;
    public UnityAction<BuildingPiece, SubstanceType> OnConnectedOUT;
    public UnityAction<BuildingPiece, SubstanceType> OnDisconnectedIN;
    public UnityAction<BuildingPiece, SubstanceType> OnDisconnectedOUT;
    // event for animations and indicators
    public UnityAction<SubstanceType, float> OnSubstanceProduced; // production OR absorption
    public UnityAction<SubstanceType, float> OnSubstanceMagazineChanged; // magazine addition OR removing
    /// <summary>
    /// The four Max events differ only by day or night and by produced or usage. Each carries a
    /// substance type and a float value.
    /// </summary>
    public UnityAction<SubstanceType, float> OnChangedMaxSubstanceProducedDay;
    public UnityAction<SubstanceType, float> OnChangedMaxSubstanceUsageDay;
    public UnityAction<SubstanceType, float> OnChangedMaxSubstanceProducedNight;
    public UnityAction<SubstanceType, float> OnChangedMaxSubstanceUsageNight;
    public UnityAction<string> OnSolarPanelCleaned;
    // events for hmi systems of electricity and substances
    public UnityAction<SubstanceType, SingleSectionManager, SinglePowerDevice> OnElecSectionConnected;
    public UnityAction<SubstanceType, WaterSectionManager, SingleWaterDevice> OnSubstanceSectionConnected;
    public UnityAction<SubstanceType, SinglePowerDevice, SinglePowerDevice> OnElecDeviceConnected;
    public UnityAction<SubstanceType, SingleWaterDevice, SingleWaterDevice> OnSubstanceDeviceConnected;

    /// <summary>
    /// The plant events here pass the plant name first and a place-type string second.
    /// </summary>
    public UnityAction<string, string> OnPlantGrowed;
    public UnityAction<string, string> OnPlantWithered;
    /// <summary>
    /// Arguments are the plant name, the mutation value and a count.
    /// </summary>
    public UnityAction<string, float, int> OnSeedsMutated;
    public UnityAction<string, string> OnPlantSeeded;
    public UnityAction<string, string> OnPlantRemoved;
    public UnityAction<string, ulong> OnProcessedFruit;
    public UnityAction<string, ulong> OnFruitGathered;

    public UnityAction<ulong> OnWasteTankProduced;
    /// <summary>
    /// The nitrogen amount comes first and the earth amount second, as CallOnRecycleClicked passes
    /// them.
    /// </summary>
    public UnityAction<ulong, ulong> OnRecycleClicked;

    public UnityAction<int> OnSleepCompleted;

    public UnityAction<string, ulong> OnConsumed; //Produce In Person

    /// <summary>
    /// The old profile comes first and the new one second.
    /// </summary>
    public UnityAction<SuitProfile, SuitProfile> OnSuitChanged; //SuitMK

    /// <summary>
    /// Arguments are the message type, an int priority and the showOnBackpack flag.
    /// </summary>
    public UnityAction<InfoPanelManager.MType, int, bool> OnConsoleNotification;
    public UnityAction<AudioClip> OnVoiceNotification;

    //3D Printer
    public UnityAction<string, ulong> OnPickup;
    public UnityAction<string, ulong> OnPrint;
    public UnityAction<string> OnDragBuilderFinish;
    public UnityAction<RobotType> OnRobotTaskReceived;
    public UnityAction<TechBoard> OnBlueprintFounded;

    /// <summary>
    /// When the singleton base already holds a different GameEvents, this duplicate component is
    /// removed at once, which leaves one live set of event fields. DestroyImmediate(this) removes
    /// only the component, not its GameObject.
    /// </summary>
    public void Awake()
    {
        if (IsInstanceExist() && GameEvents.Instance != this)
        {
            DestroyImmediate(this);
            return;
        }
    }

    /// <summary>
    /// Like every CallOn method below, this one invokes the field only when at least one handler is
    /// attached; a null field means nobody subscribed, and the call does nothing. Handlers run in
    /// the order they were added, and an exception thrown by one stops the ones after it.
    /// </summary>
    public void CallOnGameOpened()
    {
        if (OnGameOpened != null)
        {
            OnGameOpened();
        }
    }

    public void CallOnGameExit()
    {
        if (OnGameExit != null)
        {
            OnGameExit();
        }
    }

    public void CallOnGamePaused()
    {
        if (OnGamePaused != null)
        {
            OnGamePaused();
        }
    }

    public void CallOnVehicleEnter(VehicleType type)
    {
        if (OnVehicleEnter != null)
        {
            OnVehicleEnter(type);
        }
    }

    public void CallOnVehicleDestroyed(VehicleType type)
    {
        if (OnVehicleDestroyed != null)
        {
            OnVehicleDestroyed(type);
        }
    }

    public void CallOnVehicleFellOff(VehicleType type)
    {
        if (OnVehicleFellOff != null)
        {
            OnVehicleFellOff(type);
        }
    }

    public void CallOnVehicleRechargeCompleted(VehicleType type)
    {
        if (OnVehicleRechargeCompleted != null)
        {
            OnVehicleRechargeCompleted(type);
        }
    }

    public void CallOnVehicleDistanceTraveled(VehicleType type, float distance)
    {
        // Example: a distance of 0f skips the handlers even when some are attached. Values of
        // 0.0001f or -2f still reach them, because only exact zero is filtered out.
        if (OnVehicleDistanceTraveled != null && distance != 0f)
        {
            OnVehicleDistanceTraveled(type, distance);
        }
    }

    public void CallOnTrailerChange()
    {
        if (OnTrailerChange != null)
            OnTrailerChange();
    }

    public void CallOnRoverControllerEnd(int time)
    {
        if (OnRoverControllerEnd != null)
            OnRoverControllerEnd(time);
    }

    public void CallOnVehicleGetPower(VehicleType type, float power)
    {
        if (OnVehicleGetPower != null)
        {
            OnVehicleGetPower(type, power);
        }
    }

    public void CallOnSemiTrailerUnload(float amount)
    {
        if (OnSemiTrailerUnload != null)
        {
            OnSemiTrailerUnload(amount);
        }
    }

    public void CallOnRoverBuild()
    {
        if (OnRoverBuild != null)
        {
            OnRoverBuild();
        }
    }

    public void CallOnTableEnter(TableType type)
    {
        if (OnTableEnter != null)
        {
            // Calling Invoke is the same delegate call as the direct form used in the other
            // methods.
            OnTableEnter.Invoke(type);
        }
    }

    public void CallOnBoardRepaired(string id)
    {
        if (OnBoardRepaired != null)
            OnBoardRepaired(id);
    }

    public void CallOnTabletRepaired(string id)
    {
        if (OnTabletRepaired != null)
            OnTabletRepaired(id);
    }

    public void CallOnBoardStartRepair(string id)
    {
        if (OnBoardStartRepair != null)
            OnBoardStartRepair(id);
    }

    public void CallOnPartRepaired(string partName)
    {
        if (OnPartRepaired != null)
            OnPartRepaired(partName);
    }

    public void CallOnProductCreated(string id)
    {
        if (OnProductCreated != null)
            OnProductCreated(id);
    }

    public void CallOnTechTreeTableUsed(TechTreeEnums.Category category, string packageName, float expSize)
    {
        if (OnTechTreeTableUsed != null)
            OnTechTreeTableUsed(category, packageName, expSize);
    }

    public void CallOnTechTreeInventoryExit()
    {
        if (OnTechTreeInventoryExit != null)
            OnTechTreeInventoryExit();
    }

    public void CallOnTechTreeTableBackFromRemote()
    {
        if (OnTechTreeTableBackFromRemote != null)
            OnTechTreeTableBackFromRemote();
    }

    public void CallOnBuildingStartConstructing(string id)
    {
        if (OnBuildingStartConstructing != null)
        {
            OnBuildingStartConstructing(id);
        }
    }

    /// <summary>
    /// This raises OnBuildingFinishedConstructing. Nothing checks for an earlier
    /// CallOnBuildingStartConstructing with the same id, so listeners are notified either way.
    /// </summary>
    public void CallOnBuildingFinished(string id)
    {
        if (OnBuildingFinishedConstructing != null)
        {
            OnBuildingFinishedConstructing(id);
        }
    }

    public void CallOnBuildingFinishedByRover(string id)
    {
        if (OnBuildingFinishedByRover != null)
        {
            OnBuildingFinishedByRover(id);
        }
    }

    public void CallOnBuildingDestroyed(string id)
    {
        if(OnBuildingDestroyed != null)
        {
            OnBuildingDestroyed(id);
        }
    }

    /// <summary>
    /// Raises OnBuildingStay, forwarding the id and the time unchanged.
    /// </summary>
    public void CallOnBuldinStayTime(string id, float time)
    {
        if (OnBuildingStay != null)
        {
            OnBuildingStay(id, time);
        }
    }

    public void CallOnBuildingEnter(string id)
    {
        if (OnBuildingEnter != null)
        {
            OnBuildingEnter(id);
        }
    }

    public void CallOnBuildedInside(string insideWho, string what)
    {
        if (OnBuildedInside != null)
        {
            OnBuildedInside(insideWho, what);
        }
    }

    public void CallOnInteriorChange(bool interiorState)
    {
        if (OnInteriorChange != null)
        {
            OnInteriorChange(interiorState);
        }
    }

    public void CallOnPlayerInPieceParametersChange(PieceParameters newPiece)
    {
        if (OnPlayerInPieceParametersChange != null)
        {
            OnPlayerInPieceParametersChange(newPiece);
        }
    }

    public void CallOnMissionCompleted(string id)
    {
        if (OnMissionCompleted != null)
        {
            OnMissionCompleted(id);
        }
    }

    public void CallOnTechnologyResearched(string name)
    {
        if (OnTechnologyResearched != null)
        {
            OnTechnologyResearched(name);
        }
    }

    public void CallOnResourceChange(RockResources type, int value, bool removeFromTotal)
    {
        // The log line runs on every call, before and regardless of the subscriber check, so
        // resource changes appear in the console even when nothing listens. It shows the text,
        // then the type, a space and the value; removeFromTotal is not logged.
        Debug.Log("Resource changed :: " + type + " " + value);
        if (OnResourceChange != null)
        {
            OnResourceChange(type, value, removeFromTotal);
        }
    }

    /// <summary>
    /// The method and event names differ: this raises the ResourcefromRSGain field.
    /// </summary>
    public void CallOnResourcefromRSGain(string buildingname, string item)
    {
        if (ResourcefromRSGain != null)
        {
            ResourcefromRSGain(buildingname, item);
        }
    }

    /// <summary>
    /// Raises the DestroyedResourceSource field, whose name differs from the method's.
    /// </summary>
    public void CallOnDestroyResourceSource(string buildingname)
    {
        if (DestroyedResourceSource != null)
        {
            DestroyedResourceSource(buildingname);
        }
    }

    /// <summary>
    /// Raises MineRocks with the tool string. The rock type travels on the separate MineRocksType
    /// event, so a listener that needs both must subscribe to each.
    /// </summary>
    public void CallOnMineRocks(string tool)
    {
        if (MineRocks != null)
        {
            MineRocks(tool);
        }
    }

    public void CallOnMineRocksType(string rockType)
    {
        if (MineRocksType != null)
        {
            MineRocksType(rockType);
        }
    }

    public void CallOnFindWaterSpot()
    {
        if (OnFindWaterSpot != null)
        {
            OnFindWaterSpot();
        }
    }

    public void CallOnScanRock(bool firstTimeScanned)
    {
        if (OnScanRock != null)
        {
            OnScanRock(firstTimeScanned);
        }
    }

    /// <summary>
    /// The amount is an unsigned ulong, so handlers never see a negative fill; the oxygen tank
    /// method below uses the same type.
    /// </summary>
    public void CallOnFillWaterBottle(ulong amount)
    {
        if (OnFillWaterBottle != null)
        {
            OnFillWaterBottle(amount);
        }
    }

    public void CallOnFillOxygenTank(ulong amount)
    {
        if (OnFillOxygenTank != null)
        {
            OnFillOxygenTank(amount);
        }
    }

    public void CallOnItemPick(string id)
    {
        if (OnItemPick != null)
        {
            OnItemPick(id);
        }
    }

    public void CallOnPipboyWindowOpened(string windowName)
    {
        if (OnPipboyWindowOpened != null)
        {
            OnPipboyWindowOpened(windowName);
        }
    }

    public void CallOnPipboyRaised(string actionType)
    {
        if (OnPipboyRaised != null)
        {
            OnPipboyRaised(actionType);
        }
    }

    public void CallOnQualityChanged(int newQuality)
    {
        if (OnQualityChanged != null)
        {
            OnQualityChanged(newQuality);
        }
    }

    /// <summary>
    /// Both ids are forwarded in the same order the event declares: playlist first, then clip.
    /// </summary>
    public void CallOnClipDelete(int playlistID, int clipID)
    {
        if (OnClipDelete != null)
        {
            OnClipDelete(playlistID, clipID);
        }
    }

    public void CallOnPlaylistDelete(int playlistID)
    {
        if (OnPlaylistDelete != null)
        {
            OnPlaylistDelete(playlistID);
        }
    }

    public void CallOnBeginDragOrMoveItem(Slot dragElement)
    {
        if(OnBeginDragOrMoveItem != null)
        {
            OnBeginDragOrMoveItem(dragElement);
        }
    }

    public void CallOnEndDragOrMoveItem(Slot dragElement)
    {
        if(OnEndDragOrMoveItem != null)
        {
            OnEndDragOrMoveItem(dragElement);
        }
    }

    /// <summary>
    /// Forwards the building piece and substance type unchanged. The piece type is the
    /// UltimateSurvival building piece, chosen by the alias at the top of the file.
    /// </summary>
    public void CallOnBuildingSubstanceSupply(BuildingPiece piece, SubstanceType subsType)
    {
        if(OnBuildingSubstanceSupply != null)
        {
            OnBuildingSubstanceSupply(piece, subsType);
        }
    }

    public void CallOnConnectedIN(BuildingPiece piece, SubstanceType subsType)
    {
        if (OnConnectedIN != null)
        {
            OnConnectedIN(piece, subsType);
        }
    }

    public void CallOnConnectedOUT(BuildingPiece piece, SubstanceType subsType)
    {
        if (OnConnectedOUT != null)
        {
            OnConnectedOUT(piece, subsType);
        }
    }

    public void CallOnDisconnectedIN(BuildingPiece piece, SubstanceType subsType)
    {
        if (OnDisconnectedIN != null)
        {
            OnDisconnectedIN(piece, subsType);
        }
    }

    public void CallOnDisconnectedOUT(BuildingPiece piece, SubstanceType subsType)
    {
        if (OnDisconnectedOUT != null)
        {
            OnDisconnectedOUT(piece, subsType);
        }
    }

    /// <summary>
    /// The float is passed on as given, with no clamping or sign check.
    /// </summary>
    public void CallOnSubstanceProduced(SubstanceType subsType, float value)
    {
        if (OnSubstanceProduced != null)
        {
            OnSubstanceProduced(subsType, value);
        }
    }

    public void CallOnSubstanceMagazineChanged(SubstanceType subsType, float value)
    {
        if (OnSubstanceMagazineChanged != null)
        {
            OnSubstanceMagazineChanged(subsType, value);
        }
    }

    /// <summary>
    /// This method and the three below it all forward a substance type and a float without
    /// filtering. Each raises its own day or night, produced or usage event.
    /// </summary>
    public void CallOnChangedMaxSubstanceProducedDay(SubstanceType subsType, float value)
    {
        if (OnChangedMaxSubstanceProducedDay != null)
        {
            OnChangedMaxSubstanceProducedDay(subsType, value);
        }
    }

    public void CallOnChangedMaxSubstanceUsageDay(SubstanceType subsType, float value)
    {
        if (OnChangedMaxSubstanceUsageDay != null)
        {
            OnChangedMaxSubstanceUsageDay(subsType, value);
        }
    }

    public void CallOnChangedMaxSubstanceProducedNight(SubstanceType subsType, float value)
    {
        if (OnChangedMaxSubstanceProducedNight != null)
        {
            OnChangedMaxSubstanceProducedNight(subsType, value);
        }
    }
    public void CallOnChangedMaxSubstanceUsageNight(SubstanceType subsType, float value)
    {
        if (OnChangedMaxSubstanceUsageNight != null)
        {
            OnChangedMaxSubstanceUsageNight(subsType, value);
        }
    }

    public void CallOnSolarPanelCleaned(string name)
    {
        if (OnSolarPanelCleaned != null)
        {
            OnSolarPanelCleaned(name);
        }
    }

    /// <summary>
    /// The type parameters are inferred from the section and unit passed in, and the constraints
    /// tie all five to one electricity-or-substance family. A subsType of Power goes to
    /// OnElecSectionConnected; any other value goes to OnSubstanceSectionConnected.
    /// </summary>
    public void CallOnElecSubsSectionConnected<SectionType, DeviceType, DragCableType, HubType, ContainerType>(SubstanceType subsType, BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> section, 
        ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> connected) where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {
        if(subsType == SubstanceType.Power)
        {
            if(OnElecSectionConnected != null)
            {
                // The as operator returns null instead of throwing. If the section is not a
                // SingleSectionManager, or the unit is not a SinglePowerDevice, handlers receive
                // null for that argument.
                OnElecSectionConnected(subsType, section as SingleSectionManager, connected as SinglePowerDevice);
            }
        }
        else
        {
            if(OnSubstanceSectionConnected != null)
            {
                // The same cast rule applies to the water types. For example, any non-Power
                // subsType passed with a power section gives handlers a null section.
                OnSubstanceSectionConnected(subsType, section as WaterSectionManager, connected as SingleWaterDevice);
            }
        }
    }

    /// <summary>
    /// This routes the same way as the section method, but both arguments are units of one type
    /// family: the device, and the unit connected to it.
    /// </summary>
    public void CallOnElecSubsDeviceConnected<SectionType, DeviceType, DragCableType, HubType, ContainerType>(SubstanceType subsType, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> device,
        ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> connected) where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType>
        where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType>
        where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
    {
        if (subsType == SubstanceType.Power)
        {
            if (OnElecDeviceConnected != null)
            {
                // Either cast yields null when the unit is not a SinglePowerDevice.
                OnElecDeviceConnected(subsType, device as SinglePowerDevice, connected as SinglePowerDevice);
            }
        }
        else
        {
            if (OnSubstanceDeviceConnected != null)
            {
                // Either cast yields null when the unit is not a SingleWaterDevice, which includes
                // any power device sent with a non-Power subsType.
                OnSubstanceDeviceConnected(subsType, device as SingleWaterDevice, connected as SingleWaterDevice);
            }
        }
    }

    /// <summary>
    /// The plant name and place type are forwarded in that order; the withered, seeded and removed
    /// methods below use the same pair.
    /// </summary>
    public void CallOnPlantGrowed(string plantName, string placeType)
    {
        if (OnPlantGrowed != null)
        {
            OnPlantGrowed(plantName, placeType);
        }
    }

    public void CallOnPlantWithered(string plantName, string placeType)
    {
        if(OnPlantWithered != null)
        {
            OnPlantWithered(plantName, placeType);
        }
    }

    public void CallOnSeedsMutated(string plantName, float mutationValue, int count)
    {
        if(OnSeedsMutated != null)
        {
            OnSeedsMutated(plantName, mutationValue, count);
        }
    }

    public void CallOnPlantSeeded(string plantName, string placeType)
    {
        if(OnPlantSeeded != null)
        {
            OnPlantSeeded(plantName, placeType);
        }
    }

    public void CallOnPlantRemoved(string plantName, string placeType)
    {
        if(OnPlantRemoved != null)
        {
            OnPlantRemoved(plantName, placeType);
        }
    }

    /// <summary>
    /// The count is a ulong and is forwarded as given, with no check for zero.
    /// </summary>
    public void CallOnProcessedFruit(string fruitName, ulong count)
    {
        if (OnProcessedFruit != null)
        {
            OnProcessedFruit(fruitName, count);
        }
    }

    public void CallOnFruitGathered(string fruitName, ulong count)
    {
        if (OnFruitGathered != null)
        {
            OnFruitGathered(fruitName, count);
        }
    }
    public void CallOnWasteTankProduced(ulong count)
    {
        if(OnWasteTankProduced != null)
        {
            OnWasteTankProduced(count);
        }
    }
    /// <summary>
    /// Nitrogen and earth are forwarded in that order as two unsigned counts.
    /// </summary>
    public void CallOnRecycleClicked(ulong nitrogen, ulong earth)
    {
        if(OnRecycleClicked != null)
        {
            OnRecycleClicked(nitrogen, earth);
        }
    }

    /// <summary>
    /// Forwards the int id unchanged to OnSleepCompleted.
    /// </summary>
    public void CallOnSleepCompleted(int id)
    {
        if (OnSleepCompleted != null)
        {
            OnSleepCompleted(id);
        }
    }

    public void CallOnConsumed(string consumedName, ulong count)
    {
        if (OnConsumed != null)
        {
            OnConsumed(consumedName, count);
        }
    }

    /// <summary>
    /// The old and new profiles are forwarded in that order; nothing checks whether they differ.
    /// </summary>
    public void CallOnSuitChanged(SuitProfile oldProfile, SuitProfile newProfile)
    {
        if(OnSuitChanged != null)
        {
            OnSuitChanged(oldProfile, newProfile);
        }
    }

    /// <summary>
    /// Forwards the message type, priority and backpack flag unchanged.
    /// </summary>
    public void CallOnConsoleNotification(InfoPanelManager.MType notType, int priority, bool showOnBackpack)
    {
        if(OnConsoleNotification != null)
        {
            OnConsoleNotification(notType, priority, showOnBackpack);
        }
    }

    /// <summary>
    /// Passes the AudioClip reference straight to the handlers.
    /// </summary>
    public void CallOnVoiceNotification(AudioClip clipPlayed)
    {
        if(OnVoiceNotification != null)
        {
            OnVoiceNotification(clipPlayed);
        }
    }

    /// <summary>
    /// Raises OnPickup; the extra C in the method name has no counterpart in the event name.
    /// </summary>
    public void CallOnCPickup(string itemName, ulong count)
    {
        if (OnPickup != null)
        {
            OnPickup(itemName, count);
        }
    }
    public void CallOnPrint(string itemName, ulong count)
    {
        if (OnPrint != null)
        {
            OnPrint(itemName, count);
        }
    }

    public void CallOnDragBuilderFinish(string buildername)
    {
        if(OnDragBuilderFinish != null)
        {
            OnDragBuilderFinish(buildername);
        }
    }
    /// <summary>
    /// Forwards the RobotType value; the parameter name robotName refers to that enum value, not to
    /// a string.
    /// </summary>
    public void CallOnRobotTaskReceived(RobotType robotName)
    {
        if(OnRobotTaskReceived != null)
        {
            OnRobotTaskReceived(robotName);
        }
    }
    /// <summary>
    /// Forwards the TechBoard reference unchanged to OnBlueprintFounded.
    /// </summary>
    public void CallOnBlueprintFounded(TechBoard techBoard)
    {
        if(OnBlueprintFounded != null)
        {
            OnBlueprintFounded(techBoard);
        }
    }
}
