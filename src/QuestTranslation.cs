/// <summary>
/// Declares the keys for every piece of quest, mission, objective and map text, with one member per
/// text slot. Most tasks get a run of adjacent members that differ only in suffix, such as Prompt,
/// Screen, Questlog, Finished or Objective. Objectives, map names and a few one-off entries stand
/// alone. No member has an explicit value, so each one equals its position counting from Empty at
/// zero, and the closing Count equals the number of members declared before it. The type holds only
/// identifiers and no text, so any number stored for a member keeps its meaning only while this
/// order stays fixed.
/// </summary>
public enum QuestTranslation {

    /// <summary>
    /// Empty has value zero, so it is also what default(QuestTranslation) and a zero-filled field
    /// or array element of this type hold. An unset key therefore reads as Empty rather than as a
    /// real text entry.
    /// </summary>
    Empty, //Null check

    // Main
    IbqOpenTabletPrompt,
    IbqOpenTabletScreen,
    IbqOpenTabletQuestlog,

    /// <summary>
    /// These early Ibq groups have three members each and no Finished entry, so IbqFirePrompt is 4
    /// and IbqTakePCBPrompt is 7. A stride of three holds only inside this run, since later groups
    /// have four, five or more members.
    /// </summary>
    IbqFirePrompt,
    IbqFireScreen,
    IbqFireQuestlog,

    IbqTakePCBPrompt,
    IbqTakePCBScreen,
    IbqTakePCBQuestlog,

    IbqRepairPCBPrompt,
    IbqRepairPCBScreen,
    IbqRepairPCBQuestlog,

    /// <summary>
    /// From here the Cmp groups add Finished as a fourth member. CmpFindRoverPrompt is 13,
    /// CmpFindRoverFinished is 16 and CmpOpenRoverPrompt is 17.
    /// </summary>
    CmpFindRoverPrompt,
    CmpFindRoverScreen,
    CmpFindRoverQuestlog,
    CmpFindRoverFinished,

    CmpOpenRoverPrompt,
    CmpOpenRoverScreen,
    CmpOpenRoverQuestlog,
    CmpOpenRoverFinished,

    CmpRegenerationPrompt,
    CmpRegenerationScreen,
    CmpRegenerationQuestlog,
    CmpRegenerationFinished,

    CmpFindToolsPrompt,
    CmpFindToolsScreen,
    CmpFindToolsQuestlog,
    CmpFindToolsFinished,

    CmpConnectTrailerPrompt,
    CmpConnectTrailerScreen,
    CmpConnectTrailerQuestlog,
    CmpConnectTrailerFinished,

    CmpDriveToRocksPrompt,
    CmpDriveToRocksScreen,
    CmpDriveToRocksQuestlog,
    CmpDriveToRocksFinished,

    CmpEquipHammerPrompt,
    CmpEquipHammerScreen,
    CmpEquipHammerQuestlog,
    CmpEquipHammerFinished,

    CmpMineRocksPrompt,
    CmpMineRocksScreen,
    CmpMineRocksQuestlog,
    CmpMineRocksFinished,

    CmpUseCranePrompt,
    CmpUseCraneScreen,
    CmpUseCraneQuestlog,
    CmpUseCraneFinished,

    CmpLoadRocksPrompt,
    CmpLoadRocksScreen,
    CmpLoadRocksQuestlog,
    CmpLoadRocksFinished,

    CmpFindCrusherPrompt,
    CmpFindCrusherScreen,
    CmpFindCrusherQuestlog,
    CmpFindCrusherFinished,

    CmpConnectCrusherPrompt,
    CmpConnectCrusherScreen,
    CmpConnectCrusherQuestlog,
    CmpConnectCrusherFinished,

    CmpUnloadTrailerPrompt,
    CmpUnloadTrailerScreen,
    CmpUnloadTrailerQuestlog,
    CmpUnloadTrailerFinished,

    CmpUseCrusherPrompt,
    CmpUseCrusherScreen,
    CmpUseCrusherQuestlog,
    CmpUseCrusherFinished,

    CmpUseSpectralPrompt,
    CmpUseSpectralScreen,
    CmpUseSpectralQuestlog,
    CmpUseSpectralFinished,

    CmpFindWaterPrompt,
    CmpFindWaterScreen,
    CmpFindWaterQuestlog,
    CmpFindWaterFinished,

    CmpBuildWellPrompt,
    CmpBuildWellScreen,
    CmpBuildWellQuestlog,
    CmpBuildWellFinished,


    /// <summary>
    /// Blank lines and whitespace between groups mean nothing to the compiler. Only declaration
    /// order sets values, so the wider gaps around these groups do not skip any numbers.
    /// </summary>
    CmpRestoreWaterPrompt,
    CmpRestoreWaterScreen,
    CmpRestoreWaterQuestlog,
    CmpRestoreWaterFinished,

    
    CmpBuildHQPrompt,
    CmpBuildHQScreen,
    CmpBuildHQQuestlog,
    CmpBuildHQFinished,

    
    CmpBuildScrubberPrompt,
    CmpBuildScrubberScreen,
    CmpBuildScrubberQuestlog,
    CmpBuildScrubberFinished,

    
    CmpBuildFoodPrompt,
    CmpBuildFoodScreen,
    CmpBuildFoodQuestlog,
    CmpBuildFoodFinished,

    
    CmpPowerSystemPrompt,
    CmpPowerSystemScreen,
    CmpPowerSystemQuestlog,
    CmpPowerSystemFinished,

    
    CmpBuildBedPrompt,
    CmpBuildBedScreen,
    CmpBuildBedQuestlog,
    CmpBuildBedFinished,


    CmpRepairBasePrompt,
    CmpRepairBaseScreen,
    CmpRepairBaseQuestlog,
    CmpRepairBaseFinished,

    
    CmpBuildAirlockPrompt,
    CmpBuildAirlockScreen,
    CmpBuildAirlockQuestlog,
    CmpBuildAirlockFinished,

    //Food
    FoodBuildFoodDevicePrompt,
    FoodBuildFoodDeviceScreen,
    FoodBuildFoodDeviceQuestlog,
    FoodBuildFoodDeviceFinished,

    FoodSupplyWaterHQPromt,
    FoodSupplyWaterHQScreen,
    FoodSupplyWaterHQQuestlog,
    FoodSupplyWaterHQFinished,

    FoodPlantIncubatorPrompt,
    FoodPlantIncubatorScreen,
    FoodPlantIncubatorQuestlog,
    FoodPlantIncubatorFinished,

    FoodHydroponicShelfPrompt,
    FoodHydroponicShelfScreen,
    FoodHydroponicShelfQuestlog,
    FoodHydroponicShelfFinished,

    FoodBuildProcessingUnitPrompt,
    FoodBuildProcessingUnitScreen,
    FoodBuildProcessingUnitQuestlog,
    FoodBuildProcessingUnitFinished,

    FoodPlantPotatoPrompt,
    FoodPlantPotatoScreen,
    FoodPlantPotatoQuestlog,
    FoodPlantPotatoFinished,

    /// <summary>
    /// Headings in this enum are plain comments, so the Power members and the groups after them
    /// carry no section marker of their own. Only their name prefix separates them from the Food
    /// members above, and their values simply continue the count.
    /// </summary>
    PowerCreateSystemPrompt,
    PowerCreateSystemScreen,
    PowerCreateSystemQuestlog,
    PowerCreateSystemFinished,

    PowerBuildSolarsPrompt,
    PowerBuildSolarsScreen,
    PowerBuildSolarsQuestlog,
    PowerBuildSolarsFinished,

    PowerBuildTransPrompt,
    PowerBuildTransScreen,
    PowerBuildTransQuestlog,
    PowerBuildTransFinished,

    PowerSupplyHQPrompt,
    PowerSupplyHQScreen,
    PowerSupplyHQQuestlog,
    PowerSupplyHQFinished,

    TransmitterGoToPrompt,
    TransmitterGoToScreen,
    TransmitterGoToQuestlog,
    TransmitterGoToFinished,

    TransmitterTakePCBPrompt,
    TransmitterTakePCBScreen,
    TransmitterTakePCBQuestlog,
    TransmitterTakePCBFinished,

    TransmitterRepairPrompt,
    TransmitterRepairScreen,
    TransmitterRepairQuestlog,
    TransmitterRepairFinished,

    TransmitterPutPCBPrompt,
    TransmitterPutPCBScreen,
    TransmitterPutPCBQuestlog,
    TransmitterPutPCBFinished,

    TransmitterSendMsgPrompt,
    TransmitterSendMsgScreen,
    TransmitterSendMsgQuestlog,
    TransmitterSendMsgFinished,

    RegenerateOxyPrompt,
    RegenerateOxyScreen,
    RegenerateOxyQuestlog,
    RegenerateOxyFinished,

    RegenerateEatPrompt,
    RegenerateEatScreen,
    RegenerateEatQuestlog,
    RegenerateEatFinished,

    RegenerateFluidsPrompt,
    RegenerateFluidsScreen,
    RegenerateFluidsQuestlog,
    RegenerateFluidsFinished,

    RegenerateHelmetPrompt,
    RegenerateHelmetScreen,
    RegenerateHelmetQuestlog,
    RegenerateHelmetFinished,

    RegenerateNapPrompt,
    RegenerateNapScreen,
    RegenerateNapQuestlog,
    RegenerateNapFinished,

    ToolsWaterDetectorPrompt,
    ToolsWaterDetectorScreen,
    ToolsWaterDetectorQuestlog,
    ToolsWaterDetectorFinished,

    ToolsWelderPrompt,
    ToolsWelderScreen,
    ToolsWelderQuestlog,
    ToolsWelderFinished,

    ToolsDrillPrompt,
    ToolsDrillScreen,
    ToolsDrillQuestlog,
    ToolsDrillFinished,

    ToolsSawPrompt,
    ToolsSawScreen,
    ToolsSawQuestlog,
    ToolsSawFinished,

    ToolsSeedPrompt,
    ToolsSeedScreen,
    ToolsSeedQuestlog,
    ToolsSeedFinished,

    ToolsMagPrompt,
    ToolsMagScreen,
    ToolsMagQuestlog,
    ToolsMagFinished,

    /// <summary>
    /// TransmitterAgreeLanding sits after the Tools groups rather than beside the other Transmitter
    /// groups. The Transmitter members therefore do not occupy one continuous range of values, and
    /// a range from TransmitterGoToPrompt to TransmitterSendMsgFinished does not include this
    /// group.
    /// </summary>
    TransmitterAgreeLandingPrompt,
    TransmitterAgreeLandingScreen,
    TransmitterAgreeLandingQuestlog,
    TransmitterAgreeLandingFinished,

    FindResourcesPrompt,
    FindResourcesScreen,
    FindResourcesQuestlog,
    FindResourcesFinished,

    SendSOSPrompt,
    SendSOSScreen,
    SendSOSQuestlog,
    SendSOSFinished,

    CheckSpottyPrompt,
    CheckSpottyScreen,
    CheckSpottyQuestlog,
    CheckSpottyFinished,

    RepairSpottyPrompt,
    RepairSpottyScreen,
    RepairSpottyQuestlog,
    RepairSpottyFinished,

    /// <summary>
    /// From this group through BuildJetpack, the closing member of each four-member group ends in
    /// Finish instead of Finished. Any name built by joining a task name and a suffix must use the
    /// exact suffix of each group.
    /// </summary>
    GoToOldBasePrompt,
    GoToOldBaseScreen,
    GoToOldBasemQuestlog,
    GoToOldBaseFinish,

    SearchCaladanPrompt,
    SearchCaladanScreen,
    SearchCaladanQuestlog,
    SearchCaladanFinish,

    EquipSawPrompt,
    EquipSawScreen,
    EquipSawQuestlog,
    EquipSawFinish,

    ClearWayPrompt,
    ClearWayScreen,
    ClearWayQuestlog,
    ClearWayFinish,

    FindPartsToRunHQPrompt,
    FindPartsToRunHQScreen,
    FindPartsToRunHQQuestlog,
    FindPartsToRunHQFinish,

    RunHQPrompt,
    RunHQScreen,
    RunHQQuestlog,
    RunHQFinish,

    TakeKeeperPrompt,
    TakeKeeperScreen,
    TakeKeeperQuestlog,
    TakeKeeperFinish,

    PrepareBaseForColonistPrompt,
    PrepareBaseForColonistScreen,
    PrepareBaseForColonistQuestlog,
    PrepareBaseForColonistFinish,

    CollectOxygenForColonistPrompt,
    CollectOxygenForColonistScreen,
    CollectOxygenForColonistQuestlog,
    CollectOxygenForColonistFinish,

    CollectWaterForColonistPrompt,
    CollectWaterForColonistScreen,
    CollectWaterForColonistQuestlog,
    CollectWaterForColonistFinish,

    SearchOutpostBasePrompt,
    SearchOutpostBaseScreen,
    SearchOutpostBaseQuestlog,
    SearchOutpostBaseFinish,

    BuildJetpackPrompt,
    BuildJetpackScreen,
    BuildJetpackQuestlog,
    BuildJetpackFinish,

    /// <summary>
    /// The Objective members are single entries that run to ObjectiveBuildSmallDome, and they stand
    /// alone rather than in suffix groups. The enum encodes no link between a task group and an
    /// objective. Their order also follows its own sequence: ObjectiveGoToOldBase comes right after
    /// ObjectiveConnectTrailer, while among the task groups CmpDriveToRocks follows
    /// CmpConnectTrailer.
    /// </summary>
    ObjectiveOpenTablet,
    ObjectivePutOutFire,
    ObjectiveTakeBrokenIntroBoard,
    ObjectiveRepairIntroBoard,
    ObjectiveFindRover,
    ObjectiveOpenRoverDoor,
    ObjectiveRegenerate,
    ObjectiveFindTools,
    ObjectiveConnectTrailer,
    ObjectiveGoToOldBase,
    ObjectiveSearchOldBase,
    ObjectiveEquipSaw,
    ObjectiveClearTheWay,
    ObjectiveFindPartsToRunHQ,
    ObjectiveRunHQ,
    ObjectiveTakeKeeper,
    ObjectiveFindCrusher,
    ObjectiveSupplyPowerCrusher,
    ObjectiveDriveToRocks,
    ObjectiveEquipHammer,
    ObjectiveMineSomeRocks,
    ObjectiveUseCraine,
    ObjectivePutRockInTrailer,
    ObjectiveUnloadRocks,
    ObjectiveUseCrusherPanel,
    ObjectiveUseSpectralDetector,
    ObjectiveFindWater,
    ObjectiveBuildWell,
    ObjectiveRestoreWater,
    ObjectivePrepareBaseForColornist,
    ObjectiveRegenerateOxygen,
    ObjectiveEat,
    ObjectiveRegenerateWater,
    ObjectiveTakeHelmet,
    ObjectiveTakeNap,
    ObjectiveFindSaw,
    ObjectiveFindWaterDetector,
    ObjectiveFindSeedTool,
    ObjectiveFindSeedToolMagazine,
    ObjectiveCheckSpotty,
    ObjectiveRepairSpotty,
    ObjectiveBuildFoodDevice,
    ObjectiveSupplyWaterToHQ,
    ObjectiveBuildPlantIncubator,
    ObjectiveBuildHydrophonicShelf,
    ObjectiveBuildFoodProcessingUnit,
    ObjectivePlantingPotato,
    ObjectiveCreatePowerSystem,
    ObjectiveBuildSolars,
    ObjectiveBuildTransformator,
    ObjectiveBuildBattery,
    ObjectiveSupplyPowerHQ,
    ObjectiveGoToTransmietter,
    ObjectiveTakeTransmitterBoard,
    ObjectiveRepairTransmitter,
    ObjectivePutOnTransmitterBoard,
    ObjectiveSendNotify,
    ObjectiveAgreeLanding,
    ObjectiveCollectOxygenForColonist,
    ObjectiveCollectWaterForColonist,
    ObjectiveStoreFoodForColonist,
    ObjectiveSearchOutpostBase,
    ObjectiveBuildJetpack,
    ObjectiveCreateFoodProductionFacilites,
    ObjectiveBuildGreenhouse,
    ObjectiveSupplyWaterPowerGreenhouse,
    ObjectiveResearchSabatierReaction,
    ObjectiveBuildWellUpgrade,
    ObjectiveBuildOxygenTanks,
    ObjectiveBuildPumpStation,
    ObjectiveSupplyOxygenGreenhouse,
    ObjectiveBuildSeedIncubatorGH,
    ObjectiveBuildHydrophonicGH,
    ObjectivePlantPotatoGH,
    ObjectiveResearchImprovedFertelizer,
    ObjectiveBuildFertelizer,
    ObjectiveProduceSoil,
    ObjectiveBuildFields,
    ObjectiveFillFields,
    ObjectiveReplantPlants,
    ObjectiveBuildSmallDome,

    /// <summary>
    /// ObjectiveChooseMission is set apart from the list above only by a blank line, so it takes
    /// the value directly after ObjectiveBuildSmallDome.
    /// </summary>
    ObjectiveChooseMission,

    /// <summary>
    /// Prolog entries mostly come as triples of Name, Disctiption and Objective, spelled as here.
    /// The Ready group adds a second Name and a second Objective for five members, and FindTablet
    /// adds a second Name for four, so Prolog group sizes run from three to five.
    /// </summary>
    PrologRocksMissionName,
    PrologRocksMissionDisctiption,
    PrologRocksMissionObjective,

    PrologReadyMissionName,
    PrologReadyMissionName2,
    PrologReadyMissionDisctiption,
    PrologReadyMissionObjective,
    PrologReadyMissionObjective2,

    PrologSupplyMissionName,
    PrologSupplyMissionDisctiption,
    PrologSupplyMissionObjective,

    PrologFindTabletMissionName,
    PrologFindTabletMissionName2,
    PrologFindTabletMissionDisctiption,
    PrologFindTabletMissionObjective,

    PrologEscapeMissionName,
    PrologEscapeMissionDisctiption,
    PrologEscapeMissionObjective,

    /// <summary>
    /// These two Prolog members belong to no mission group. They stand alone between the Escape and
    /// TakeRock groups.
    /// </summary>
    PrologDoYourJob,
    PrologFinishAllMissions,

    PrologTakeRockMissionName,
    PrologTakeRockMissionDisctiption,
    PrologTakeRockMissionObjective,

    PrologTakeScrapMissionName,
    PrologTakeScrapMissionDisctiption,
    PrologTakeScrapMissionObjective,

    PrologSmashRockMissionName,
    PrologSmashRockMissionDisctiption,
    PrologSmashRockMissionObjective,

    PrologLoadRoverTrailerMissionName,
    PrologLoadRoverTrailerMissionDisctiption,
    PrologLoadRoverTrailerMissionObjective,

    PrologRashRockInCrusherMissionName,
    PrologRashRockInCrusherMissionDisctiption,
    PrologRashRockInCrusherMissionObjective,

    PrologPrintBatteryMissionName,
    PrologPrintBatteryMissionDisctiption,
    PrologPrintBatteryMissionObjective,

    PrologBuildBatteryMissionName,
    PrologBuildBatteryMissionDisctiption,
    PrologBuildBatteryMissionObjective,

    /// <summary>
    /// PrologLoadHeavyRoverMissionDisctiption has no Name or Objective member beside it. Together
    /// with the larger Ready and FindTablet groups, this means Prolog members cannot be stepped
    /// through in fixed blocks of three.
    /// </summary>
    PrologLoadHeavyRoverMissionDisctiption,

    PrologEvacuateMissionName,
    PrologEvacuateMissionDisctiption,
    PrologEvacuateMissionObjective,

    PrologGetContainerMissionName,
    PrologGetContainerMissionDisctiption,
    PrologGetContainerMissionObjective,

    //Ibiquitus Tasks

    IbqGetInsidePrompt,
    IbqGetInsideScreen,
    IbqGetInsideQuestlog,
    IbqGetInsideObjective,

    IbqSleepPrompt,
    IbqSleepScreen,
    IbqSleepQuestlog,
    IbqSleepObjective,

    IbqDrinkWaterPrompt,
    IbqDrinkWaterScreen,
    IbqDrinkWaterQuestlog,
    IbqDrinkWaterObjective,

    IbqTakeFertilizerPrompt,
    IbqTakeFertilizerScreen,
    IbqTakeFertilizerQuestlog,
    IbqTakeFertilizerObjective,      

    IbqTakeTomatoPrompt,
    IbqTakeTomatoScreen,
    IbqTakeTomatoQuestlog,
    IbqTakeTomatoObjective, 

    IbqTakeLattucePrompt,
    IbqTakeLattuceScreen,
    IbqTakeLattuceQuestlog,
    IbqTakeLattuceObjective,    

    IbqTalkToGovernorPrompt,
    IbqTalkToGovernorScreen,
    IbqTalkToGovernorQuestlog,
    IbqTalkToGovernorObjective, 

    IbqReplaceFusePrompt,
    IbqReplaceFuseScreen,
    IbqReplaceFuseQuestlog,
    IbqReplaceFuseObjective,    

    IbqProcessFoodPrompt,
    IbqProcessFoodScreen,
    IbqProcessFoodQuestlog,
    IbqProcessFoodObjective,    

    IbqTakeFoodPrompt,
    IbqTakeFoodScreen,
    IbqTakeFoodQuestlog,
    IbqTakeFoodObjective,  

    IbqEatBreakfastPrompt,
    IbqEatBreakfastScreen,
    IbqEatBreakfastQuestlog,
    IbqEatBreakfastObjective,  

    IbqSitWatchPrompt,
    IbqSitWatchScreen,
    IbqSitWatchQuestlog,
    IbqSitWatchObjective,  

    IbqTakeBoardFromHangarPrompt,
    IbqTakeBoardFromHangarScreen,
    IbqTakeBoardFromHangarQuestlog,
    IbqTakeBoardFromHangarObjective,  

    IbqTakeCablePrompt,
    IbqTakeCableScreen,
    IbqTakeCableQuestlog,
    IbqTakeCableObjective,  

    IbqConnectSolarsPrompt,
    IbqConnectSolarsScreen,
    IbqConnectSolarsQuestlog,
    IbqConnectSolarsObjective,  

    IbqConnectLightsPrompt,
    IbqConnectLightsScreen,
    IbqConnectLightsQuestlog,
    IbqConnectLightsObjective,  

    IbqTakeWelderPrompt,
    IbqTakeWelderScreen,
    IbqTakeWelderQuestlog,
    IbqTakeWelderObjective,  

    IbqBuildLampPrompt,
    IbqBuildLampScreen,
    IbqBuildLampQuestlog,
    IbqBuildLampObjective,

    IbqTestRobotPrompt,
    IbqTestRobotScreen,
    IbqTestRobotQuestlog,
    IbqTestRobotObjective,     

    IbqFireAlarmEntrancePrompt,
    IbqFireAlarmEntranceScreen,
    IbqFireAlarmEntranceQuestlog,
    IbqFireAlarmEntranceObjective,

    IbqFireExtinguisherPrompt,
    IbqFireExtinguisherScreen,
    IbqFireExtinguisherQuestlog,
    IbqFireExtinguisherObjective,

    IbqPutOutTheFirePrompt,
    IbqPutOutTheFireScreen,
    IbqPutOutTheFireQuestlog,
    IbqPutOutTheFireObjective,

    IbqTakeBrokenPCBPrompt,
    IbqTakeBrokenPCBScreen,
    IbqTakeBrokenPCBQuestlog,
    IbqTakeBrokenPCBObjective,

    IbqFixPCBPrompt,
    IbqFixPCBScreen,
    IbqFixPCBQuestlog,
    IbqFixPCBObjective,

    IbqProcessFertilizerPrompt,
    IbqProcessFertilizerScreen,
    IbqProcessFertilizerQuestlog,
    IbqProcessFertilizerObjective,   

    //Map names

    MapStart,    
    /// <summary>
    /// MapStart is followed by twenty-five members whose names combine two parts drawn from the
    /// same five settings. The second part steps through _2, _1, _0, n1 and n2 before the first
    /// part advances. The eleven members after Map_2n2 are listed in no numeric order, so their
    /// positions cannot be derived from the name parts.
    /// </summary>
    Mapn2_2,
    Mapn2_1,
    Mapn2_0,
    Mapn2n1,
    Mapn2n2,
    Mapn1_2,
    Mapn1_1,
    Mapn1_0,
    Mapn1n1,
    Mapn1n2,
    Map_0_2,
    Map_0_1,
    Map_0_0,
    Map_0n1,
    Map_0n2,
    Map_1_2,
    Map_1_1,
    Map_1_0,
    Map_1n1,
    Map_1n2,
    Map_2_2,
    Map_2_1,
    Map_2_0,
    Map_2n1,
    Map_2n2,
    Mapn4_1,
    Map_8_3,
    Map_6_0,
    Map_1_3,  
    Map_0n3,   
    Map_3_2,     
    Map_8_0,     
    Map_3_1,     
    Map_7_0,     
    Map_5_1,
    Map_7_1,    
    
    //Tasks EN

    FreePlayOpenDoorPrompt,
    FreePlayOpenDoorScreen,
    FreePlayOpenDoorQuestlog,
    FreePlayOpenDoorFinished,
    FreePlayOpenDoorObjective,

    FreePlayCollectBoxPrompt,
    FreePlayCollectBoxScreen,
    FreePlayCollectBoxQuestlog,
    FreePlayCollectBoxFinished,
    FreePlayCollectBoxObjective,

    FreePlayPickupToolsPrompt,
    FreePlayPickupToolsScreen,
    FreePlayPickupToolsQuestlog,
    FreePlayPickupToolsObjective,
    FreePlayPickupToolsFinished,

    FreePlayRoverEnterPrompt,
    FreePlayRoverEnterScreen,
    FreePlayRoverEnterQuestlog,
    FreePlayRoverEnterObjective,
    FreePlayRoverEnterFinished,

    FreePlayFindWaterSpotPrompt,
    FreePlayFindWaterSpotScreen,
    FreePlayFindWaterSpotQuestlog,
    FreePlayFindWaterSpotObjective,
    FreePlayFindWaterSpotFinished,

    FreePlayBuildWellSetupPrompt,
    FreePlayBuildWellSetupScreen,
    FreePlayBuildWellSetupQuestlog,
    FreePlayBuildWellSetupObjective,    
    FreePlayBuildWellSetupFinished,

    FreePlayBuildSolarPanelPrompt,
    FreePlayBuildSolarPanelScreen,
    FreePlayBuildSolarPanelQuestlog,
    FreePlayBuildSolarPanelObjective,
    FreePlayBuildSolarPanelFinished,

    FreePlayBuildWellPrompt,
    FreePlayBuildWellScreen,
    FreePlayBuildWellQuestlog,
    FreePlayBuildWellObjective,
    FreePlayBuildWellFinished,

    FreePlaySupplyElectricityWellPrompt,
    FreePlaySupplyElectricityWellScreen,
    FreePlaySupplyElectricityWellQuestlog,
    FreePlaySupplyElectricityWellObjective,
    FreePlaySupplyElectricityWellFinished,

    FreePlayBuildBasicBuildingsPrompt,
    FreePlayBuildBasicBuildingsScreen,
    FreePlayBuildBasicBuildingsQuestlog,
    FreePlayBuildBasicBuildingsObjective,    
    FreePlayBuildBasicBuildingsFinished,

    FreePlayBuildWorkshopPrompt,
    FreePlayBuildWorkshopScreen,
    FreePlayBuildWorkshopQuestlog,
    FreePlayBuildWorkshopObjective,
    FreePlayBuildWorkshopFinished,

    FreePlayBuildBasicCrusherPrompt,
    FreePlayBuildBasicCrusherScreen,
    FreePlayBuildBasicCrusherQuestlog,
    FreePlayBuildBasicCrusherObjective,
    FreePlayBuildBasicCrusherFinished,

    FreePlayBuildTransformerPrompt,
    FreePlayBuildTransformerScreen,
    FreePlayBuildTransformerQuestlog,
    FreePlayBuildTransformerObjective,
    FreePlayBuildTransformerFinished,

    FreePlaySupplyElectricityBasicBuildingsPrompt,
    FreePlaySupplyElectricityBasicBuildingsScreen,
    FreePlaySupplyElectricityBasicBuildingsQuestlog,
    FreePlaySupplyElectricityBasicBuildingsObjective,
    FreePlaySupplyElectricityBasicBuildingsFinished,

    FreePlaySupplyElectricityWorkshopPrompt,
    FreePlaySupplyElectricityWorkshopScreen,
    FreePlaySupplyElectricityWorkshopQuestlog,
    FreePlaySupplyElectricityWorkshopObjective,
    FreePlaySupplyElectricityWorkshopFinished,

    FreePlaySupplyElectricityBasicCrusherPrompt,
    FreePlaySupplyElectricityBasicCrusherScreen,
    FreePlaySupplyElectricityBasicCrusherQuestlog,
    FreePlaySupplyElectricityBasicCrusherObjective,
    FreePlaySupplyElectricityBasicCrusherFinished,

    FreePlayBuildInteriorWorkshopPrompt,
    FreePlayBuildInteriorWorkshopScreen,
    FreePlayBuildInteriorWorkshopQuestlog,
    FreePlayBuildInteriorWorkshopObjective,
    FreePlayBuildInteriorWorkshopFinished,

    FreePlayBuildCoScrubberPrompt,
    FreePlayBuildCoScrubberScreen,
    FreePlayBuildCoScrubberQuestlog,
    FreePlayBuildCoScrubberObjective,
    FreePlayBuildCoScrubberFinished,    

    FreePlayBuildHydroponicShelvesPrompt,
    FreePlayBuildHydroponicShelvesScreen,
    FreePlayBuildHydroponicShelvesQuestlog,
    FreePlayBuildHydroponicShelvesObjective,
    FreePlayBuildHydroponicShelvesFinished,

    FreePlayBuildAirlockPrompt,
    FreePlayBuildAirlockScreen,
    FreePlayBuildAirlockQuestlog,
    FreePlayBuildAirlockObjective,
    FreePlayBuildAirlockFinished,

    FreePlayBuildBedPrompt,
    FreePlayBuildBedScreen,
    FreePlayBuildBedQuestlog,
    FreePlayBuildBedObjective,
    FreePlayBuildBedFinished,

    FreePlayBuildWorkshopPrinterPrompt,
    FreePlayBuildWorkshopPrinterScreen,
    FreePlayBuildWorkshopPrinterQuestlog,
    FreePlayBuildWorkshopPrinterObjective,
    FreePlayBuildWorkshopPrinterFinished,

    FreePlayGrowFoodPrompt,
    FreePlayGrowFoodScreen,
    FreePlayGrowFoodQuestlog,
    FreePlayGrowFoodObjective,
    FreePlayGrowFoodFinished,

    /// <summary>
    /// FreePlayOptionalTask is a single member inside the free-play run. It shifts every following
    /// free-play group by one value rather than by a whole group of five.
    /// </summary>
    FreePlayOptionalTask,

    FreePlayBuildFourSolarPanelsPrompt,
    FreePlayBuildFourSolarPanelsScreen,
    FreePlayBuildFourSolarPanelsQuestlog,
    FreePlayBuildFourSolarPanelsObjective,
    FreePlayBuildFourSolarPanelsFinished,

    FreePlayFindItemsForBuildPrompt,
    FreePlayFindItemsForBuildScreen,
    FreePlayFindItemsForBuildQuestlog,
    FreePlayFindItemsForBuildObjective,    
    FreePlayFindItemsForBuildFinished,

    FreePlayPickupBlowTorchPrompt,
    FreePlayPickupBlowTorchScreen,
    FreePlayPickupBlowTorchQuestlog,
    FreePlayPickupBlowTorchObjective,  
    FreePlayPickupBlowTorchFinished,

    FreePlayPickupGrinderPrompt,
    FreePlayPickupGrinderScreen,
    FreePlayPickupGrinderQuestlog,
    FreePlayPickupGrinderObjective,    
    FreePlayPickupGrinderFinished,

    FreePlayPickupHandDrillPrompt,
    FreePlayPickupHandDrillScreen,
    FreePlayPickupHandDrillQuestlog,
    FreePlayPickupHandDrillObjective,    
    FreePlayPickupHandDrillFinished,

    FreePlayPickupWaterDetectorPrompt,
    FreePlayPickupWaterDetectorScreen,
    FreePlayPickupWaterDetectorQuestlog,
    FreePlayPickupWaterDetectorObjective,    
    FreePlayPickupWaterDetectorFinished,

    FreePlayEquipWaterDetectorPrompt,
    FreePlayEquipWaterDetectorScreen,
    FreePlayEquipWaterDetectorQuestlog,
    FreePlayEquipWaterDetectorObjective,    
    FreePlayEquipWaterDetectorFinished,

    FreePlayMarkWaterSpotPrompt,
    FreePlayMarkWaterSpotScreen,
    FreePlayMarkWaterSpotQuestlog,
    FreePlayMarkWaterSpotObjective,    
    FreePlayMarkWaterSpotFinished,

    FreePlayTrackWaterSpotPrompt,
    FreePlayTrackWaterSpotScreen,
    FreePlayTrackWaterSpotQuestlog,
    FreePlayTrackWaterSpotObjective,    
    FreePlayTrackWaterSpotFinished,


    //Activity related quest
    QuestMain4GubernatorPrompt,
    QuestMain4Gubernator1AScreen,
    QuestMain4Gubernator1BScreen,
    QuestMain4Gubernator1Questlog,
    QuestMain4Gubernator1Finished,
    QuestMain5GubernatorPrompt,
    QuestMain5Gubernator1AScreen,
    QuestMain5Gubernator1BScreen,
    QuestMain5GubernatorQuestlog,
    QuestMain5GubernatorFinished,
    QuestMain6DoktorPrompt,
    QuestMain6Doktor1AScreen,
    QuestMain6DoktorQuestlog,
    QuestMain6DoktorFinished,
    QuestMainRocket1Prompt,
    QuestMainRocket1Screen1,
    QuestMainRocket1Screen2,    
    QuestMainRocket1Questlog,
    QuestMainRocket1Finished,    
    QuestMainRocket2DialoguePrompt,
    QuestMainRocket2DialogueScreen1,
    QuestMainRocket2DialogueScreen2,   
    QuestMainRocket2DialogueQuestlog,
    QuestMainRocket2DialogueFinished, 
    QuestMainRocket3Prompt,
    QuestMainRocket3Screen1,
    QuestMainRocket3Screen2,
    QuestMainRocket3Screen3,
    QuestMainRocket3Questlog,
    QuestMainRocket3Finished,     
    QuestMain7MorningPrompt,
    QuestMain7MorningOption1Screen,
    QuestMain7MorningOption2Screen,
    QuestMain7MorningQuestlog,
    QuestMain7MorningFinished,    
    QuestMain8Prompt,
    QuestMain8Option1Screen,
    QuestMain8Option2Screen,
    QuestMain8Questlog,
    QuestMain8Finished,
    QuestMain9GreenhousePrompt,
    QuestMain9GreenhouseOption1Screen,
    QuestMain9GreenhouseOption2Screen,
    QuestMain9GreenhouseQuestlog,
    QuestMain9GreenhouseFinished,
    QuestMain10Prompt,
    QuestMain10Option1Screen,
    QuestMain10Option2Screen,   
    QuestMain10Questlog,
    QuestMain10Finished,
    QuestOther11ADoktorPrompt,
    QuestOther11ADoktor1Screen,
    QuestOther11ADoktor2Screen,
    QuestOther11ADoktor3Screen,
    QuestOther11ADoktor4Screen,
    QuestOther11ADoktorQuestlog,
    QuestOther11ADoktorFinished,
    QuestMain12Prompt,
    QuestMain12Option1Screen,
    QuestMain12Option2Screen,
    QuestMain12Questlog,
    QuestMain12Finished,
    QuestMain13Prompt,
    QuestMain13Option1Screen,
    QuestMain13Option2Screen,
    QuestMain13Option3Screen,
    QuestMain13Questlog,
    QuestMain13Finished,
    QuestMain14Prompt,
    QuestMain14Option1Screen,
    QuestMain14Questlog,
    QuestMain14Finished,
    QuestMain15Prompt,
    QuestMain15Option1Screen,
    QuestMain15Option2Screen,
    QuestMain15Questlog,
    QuestMain15Finished,
    QuestMain16Prompt,
    QuestMain16Option1Screen,
    QuestMain16Option2Screen,
    QuestMain16Questlog,
    QuestMain16Finished,
    /// <summary>
    /// QuestMain17 ends with its fifth option screen and has no Questlog or Finished member in this
    /// run. QuestMain17Finished and QuestMain17QuestLog are declared further down under the New
    /// heading, with QuestLog capitalized as it stands there.
    /// </summary>
    QuestMain17Prompt,
    QuestMain17Option1Screen,
    QuestMain17Option2Screen,
    QuestMain17Option3Screen,
    QuestMain17Option4Screen,
    QuestMain17Option5Screen,
    QuestMain18Prompt,
    QuestMain18Option1Screen,
    QuestMain18Option2Screen,
    QuestMain18Option3Screen,
    QuestMain18Questlog,
    QuestMain18Finished,
    QuestMain19Prompt,
    QuestMain19Option1Screen,
    QuestMain19Option2Screen,    
    QuestMain19Questlog,
    QuestMain19Finished,
    QuestMain20Prompt,
    QuestMain20Option1Screen,
    QuestMain20Option2Screen,
    QuestMain20Option3Screen,
    QuestMain20Questlog,
    QuestMain20Finished,

    //New
    QuestMain17Finished,
    QuestMain17QuestLog,
    QuestMain17aPrompt,
    QuestMain17aScreen,
    QuestMain17aQuestlog,
    QuestMain17aFinished,
    QuestMain17aObjective,

    /// <summary>
    /// These option screens belong to QuestMain16, QuestMain8 and QuestMain12 but are declared
    /// here. QuestMain16Option3Screen does not directly follow QuestMain16Option2Screen in value,
    /// and a range from that quest's Prompt to its Finished member does not include it.
    /// </summary>
    QuestMain16Option3Screen,
    QuestMain8Option3Screen,
    QuestMain12Option3Screen,

    /// <summary>
    /// QuestMain5Prompt, QuestMain5Questlog and QuestMain5Finished are members separate from the
    /// QuestMain5Gubernator ones declared earlier, each with its own value. The same holds for
    /// QuestMain7Prompt and QuestMain7MorningPrompt.
    /// </summary>
    QuestMain5Prompt,
    QuestMain5Questlog,
    QuestMain5Finished,

    QuestMain7Prompt,

    QuestMainRocket2DialogueScreen4,

    QuestOther11BDoktorPrompt,
    QuestOther11BDoktor1Screen,
    QuestOther11BDoktorQuestlog,
    QuestOther11BDoktorFinished,

    /// <summary>
    /// Each Bingo group has a Prompt, four option screens, a Questlog and a Finished member, seven
    /// in all. QuestBingo22Prompt therefore sits seven values after QuestBingo21Prompt.
    /// </summary>
    QuestBingo21Prompt,
    QuestBingo21Option1Screen,
    QuestBingo21Option2Screen,
    QuestBingo21Option3Screen,
    QuestBingo21Option4Screen,
    QuestBingo21Questlog,
    QuestBingo21Finished,

    QuestBingo22Prompt,
    QuestBingo22Option1Screen,
    QuestBingo22Option2Screen,
    QuestBingo22Option3Screen,
    QuestBingo22Option4Screen,
    QuestBingo22Questlog,
    QuestBingo22Finished,

    /// <summary>
    /// In QuestMain12A the fourth option screen is declared after Finished, and
    /// QuestMain10AQuestlog follows it alone. Here neither suffix order nor adjacency to the quest
    /// a member is named after can be assumed.
    /// </summary>
    QuestMain12APrompt,
    QuestMain12AOption1Screen,
    QuestMain12AOption2Screen,
    QuestMain12AOption3Screen,    
    QuestMain12AQuestlog,
    QuestMain12AFinished,    
    QuestMain12AOption4Screen,
    QuestMain10AQuestlog,

    /// <summary>
    /// Each Explosion group has a Prompt, one to three lettered screens and a Questlog, with no
    /// Finished member. The three groups therefore differ in size, running three, three and five
    /// members.
    /// </summary>
    QuestMainExplosion1Prompt,
    QuestMainExplosion1AScreen,
    QuestMainExplosion1Questlog,

    QuestMainExplosion2Prompt,
    QuestMainExplosion2AScreen,
    QuestMainExplosion2Questlog,

    QuestMainExplosion3Prompt,
    QuestMainExplosion3AScreen,
    QuestMainExplosion3BScreen,
    QuestMainExplosion3CScreen,
    QuestMainExplosion3Questlog,

    /// <summary>
    /// These last members follow none of the quest-group patterns. They are placed before Count so
    /// that Count still lands after every key.
    /// </summary>
    FaqElectricianSection, 
    TekstMessageFreeplayQuestNew,
    TekstMessageFreeplayQuestTask,
    TekstMessageFreeplayQuestTask0,

    /// <summary>
    /// Count takes the value after TekstMessageFreeplayQuestTask0, which equals the number of
    /// members above it because numbering starts at zero with Empty. It is not a text key itself.
    /// It keeps that meaning only while every new member is declared before it and none is given an
    /// explicit value.
    /// </summary>
    Count
    
}
