/*
 * Central entry point for the quest chain: it holds one reference per area getter, and most public
 * methods forward to one of them. Three kinds of method recur. Get methods store an area getter's
 * method as a MissionElement's target delegate. Before and After methods prepare or finish a step:
 * activating objects, locking doors, toggling lights or setting dialogue indices. Disable methods
 * remove one entry from the MultiTarget found on the first transform of a target list.
 * DoOnQuestsStarts fills the item name lists and clears recipes when the chain begins, and
 * AfterTakeFood empties the vegetable list again.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Dialogue;
using Evlemex.QuestSystem;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestSystem
{
public class QuestReferenceGetterHub : QuestReferenceGetterHubBase
{
    /// <summary>
    /// Hidden from the inspector and built at runtime by DoOnQuestsStarts with the two vegetable
    /// names; AfterTakeFood clears it.
    /// </summary>
    [HideInInspector]
    public List<string> listOfVeggiesNames = new List<string>();

    /// <summary>
    /// Filled with the two vegetables plus ProcessedFood. Nothing in this class clears it, so it
    /// keeps its entries after AfterTakeFood empties the vegetable list.
    /// </summary>
    [HideInInspector]
    public List<string> listQuestConsumables = new List<string>();

    /// <summary>
    /// Public, unlike the other area getter references, so other code can reach the rocket getter
    /// through the hub.
    /// </summary>
    [SerializeField]
    public QuestReferenceGetterRocket questReferenceGetterRocket;

    [SerializeField]
    private QuestReferenceGetterDomeMedium questReferenceGetterDomeMedium;

    [SerializeField]
    private QuestReferenceGetterCanteen questReferenceGetterCanteen;

    [SerializeField]
    private QuestReferenceGetterAmbulatorium questReferenceGetterAmbulatorium;

    [SerializeField]
    private QuestReferenceGetterLobby4 questReferenceGetterLobby4;

    [SerializeField]
    private QuestReferenceGetterPlayerCapsule questReferenceGetterPlayerCapsule;

    [SerializeField]
    private QuestReferenceGetterWorkshop questReferenceGetterWorkshop;

    [SerializeField]
    private QuestReferenceGetterWarehouse2 questReferenceGetterWarehouse2;

    [SerializeField]
    private QuestReferenceGetterSpottyArea questReferenceGetterSpottyArea;

    [SerializeField]
    private QuestReferenceGetterHangar questReferenceGetterHangar;
    
    [SerializeField]
    private QuestReferenceGetterCapsuleRandom questReferenceGetterCapsuleRandom;

    [SerializeField]
    private QuestReferenceGetterBuildingSimple questReferenceGetterBuildingSimple;

    [SerializeField]
    private QuestReferenceGetterGreenhouse questReferenceGetterGreenhouse;

    [SerializeField]
    private QuestReferenceGetterGubernatorRoom questReferenceGetterGubernatorRoom;


    public void DoOnQuestsStarts()
    {
        // Names are appended without clearing the lists first, so each call adds them again.
        listOfVeggiesNames.Add("Tomato");
        listOfVeggiesNames.Add("Corn");
        
        listQuestConsumables.Add("Tomato");
        listQuestConsumables.Add("Corn");
        listQuestConsumables.Add("ProcessedFood");
        
        // Recipes are removed through InventoryController.Instance right after the name lists are
        // filled.
        InventoryController.Instance.RemoveAllRecipes();
    }

    //Universal

    #region Quest_NewsWatch
    //QUEST 5 NEWS WATCH - ultimate footage trigger

    public void GetCanteenWatchNewsTransform(MissionElement misson)
    {
        // Stores the canteen getter's method, not its result, so the mission calls it later and
        // gets whatever the list holds at that time. The other Get methods that take a
        // MissionElement use the same assignment.
        misson.getTranformTargets = questReferenceGetterCanteen.GetMissionWatchNewsTransform;
    }

    public void GetBeforeWatchNewsMission()
    {
        questReferenceGetterCanteen.BeforeWatchNews();
    }

    #endregion

    #region Quest_BotanicBingo

    //STARTS WITH CUTSCENE, ON CUTSCENE END
    public void BeforeTalkToMaximilianBotanicBingoQuest()
    {
        // The canteen getter moves Maximilian's dialogue to conversation 1 and ends the botanic
        // bingo talk mission on his next index change.
        questReferenceGetterCanteen.BeforeTalkToMaximilianBotanicBingoQuest();
    }
    #endregion

    #region Quest_TalkToDoctorSecondTime
    //AMBULATORIUM
    public void AfterSecondTalkToDoctor()
    {
        // Calls the same handler the ambulatorium attaches to both doctor dialogue events. Ending
        // the mission from here also removes both subscriptions.
        questReferenceGetterAmbulatorium.AfterSecondTalkToDoctor();
    }
    #endregion    

    #region Quest_TalkToGovernorPeople
    //Talk to Governor - QUEST GET INFO ABOUT FUSE
    public void AfterTalkToGovernorTalkToPeopleQuest()
    {
        // The fuse in the governor room is turned on before the ambulatorium ends the quest. The
        // ambulatorium's own dialogue subscription calls its handler directly, so the fuse is
        // turned on only when this hub method runs.
        TurnOnFuseObject();
        questReferenceGetterAmbulatorium.AfterTalkToGovernorTalkToPeopleQuest();
    }

    //invoke before quest start
    public void BeforeGovernorTalkQuestMeetWithPeople()
    {
        // Activates the governor NPC, sets his dialogue index to 2 and waits for his conversation
        // to end the talk-to-people quest.
        questReferenceGetterAmbulatorium.BeforeTalkToGovernorTalkToPeopleQuest();
    }
    
    //invoke after quest start
    public void GetBeforeSecondTalkToDoctorTalkToPeopleMission()
    {
        // Shows the doctor NPC and subscribes to both of the doctor's second-conversation events.
        questReferenceGetterAmbulatorium.BeforeSecondTalkToDoctor();
    }

    public void GetTalkToPeopleMeetWithPeopleQuestTransform(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterAmbulatorium.GetTalkToPeopleMultitargetTransform;
    }

    //invoke at the of the conversation
    public void DisableDoctorTargetAfterConversation()
    {
        // Indexing an empty ambulatorium list throws here, and its first transform must carry the
        // MultiTarget. This method passes 1 and the governor version passes 2, so these numbers
        // must match the order of that MultiTarget's targets.
        questReferenceGetterAmbulatorium.GetTalkToPeopleMultitargetTransform()[0].gameObject.GetComponent<MultiTarget>().RemoveSingleTarget(1);
    }

    //invoke at the of the conversation
    public void DisableGovernorTargetAfterConversation()
    {
        // Same lookup as the doctor version, with entry 2.
        questReferenceGetterAmbulatorium.GetTalkToPeopleMultitargetTransform()[0].gameObject.GetComponent<MultiTarget>().RemoveSingleTarget(2);
    }
    #endregion

    #region Quest_BingoQuestDoctor

    #region Quest_1

    /// <summary>
    /// Switches on objects in four areas (medium dome, canteen, random capsule and second
    /// warehouse) and switches off Garry's NPC in the random capsule. Nothing in this method
    /// switches them back.
    /// </summary>
    public void BeforeBingoQuest1Doctor()
    {
        //FOG MEDS
        questReferenceGetterDomeMedium.GetGameObjectFogMedsBingoQuestDoctor().SetActive(true);

        //PARAMETERS READER
        questReferenceGetterCanteen.GetGameObjectParametersReaderBignoQuestDoctor().SetActive(true);

        //CAPSULE RANDOM ADITIONAL MISSIONS
        questReferenceGetterCapsuleRandom.GetGameObjectAntidepresantsDoctorBingo().SetActive(true);

        //WAREHOUSE 2 - ADDITIONAL MISSIONS
        questReferenceGetterWarehouse2.GetGameObjectGaugeBatteryDoctorBingoQuest().SetActive(true);

        //CAPSULE RANDOM - ADDITIONAL MISSIONS DISABLE
        questReferenceGetterCapsuleRandom.GetGarryNpcGameObject().SetActive(false);
    }

    public void AfterBingoQuest1Doctor()
    {
        // Begins the second doctor bingo mission through the ambulatorium rather than ending a
        // mission.
        questReferenceGetterAmbulatorium.AfterDoctorBingoQuest();
    }
    #endregion

    #region Quest_2_BingoQuestDoctor

    public void BeforeBingoQuest2Doctor()
    {
        // The doctor's dialogue jumps to conversation 6, and the next index change on the
        // after-bingo event ends the second bingo mission.
        questReferenceGetterAmbulatorium.BeforeDoctorBingoQuest2Conversation();
    }

    #endregion


    #endregion

    #region Events_Starter_1
    //ROCKET QUESTS
    //QUEST 3
    public void BeforeTonyConversation()
    {
        // The rocket methods in this region forward unchanged to QuestReferenceGetterRocket.
        questReferenceGetterRocket.BeforeTonyConversation();
    }

    //QUEST 3
    public void AfterTonyConversation()
    {
        questReferenceGetterRocket.AfterTonyConversation();
    }

    //QUEST 4
    public void AfterGoTo0()
    {
        questReferenceGetterRocket.AfterGoTo0();
    }

    //QUEST 6
    public void AfterGoTo02()
    {
        questReferenceGetterRocket.AfterGoTo02();
    }

    
    //QUEST 5
    //leave rocket invoke quest before start
    public void BeforeGoTo0()
    {
        // Forwards to the rocket getter's BeforeGoTo0QuestLeaveRocket, a method whose name differs
        // from this one.
        questReferenceGetterRocket.BeforeGoTo0QuestLeaveRocket();
    }

    //MultiTarget
    public void GetRocket1TransformGetTo0(MissionElement mission)
    {
        // Each rocket Get method gives its mission a different rocket getter method, one per step
        // from reaching point 0 to getting inside the base.
        mission.getTranformTargets = questReferenceGetterRocket.GetFirstMissionGoTo0Rocket;
    }
    public void GetRocket2TransformTalkToTony(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterRocket.GetSecondMissionTalkToTonyRocket;
    }
    public void GetRocket3TransformGetTo0Second(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterRocket.GetThirdMissionGetTo0SecondRocket;
    }
    public void GetRocket4GetInsideTheBase(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterRocket.GetForthMissionGetInsideBaseRocket;
    }
    #endregion

    #region Events_Starter_2
    //HUB / FOUR / LOBBY

    //LOBBY - CONVERSATION WITH GOVERNOR - Quest
    public void GetLobby4TalkToGovernorTransform(MissionElement mission)
    {
        // The lobby getter supplies separate governor and doctor target lists for the
        // meet-the-crew missions.
        mission.getTranformTargets = questReferenceGetterLobby4.GetMeetTheCrewGovernorTransform;
    }

    public void GetLobby4TalkToDoctorTransform(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterLobby4.GetMeetTheCrewDoctorTransform;
    }

    //switch off DOORS
    public void BeforeTalkToGovernorMeetTheCrew1Mission()
    {
        // Prepares the governor talk, then locks three doors. They stay locked across later calls:
        // BeforeTalkToDoctorMeetTheCrew1Mission unlocks the lobby door, and
        // AfterFirstSleepTakeCareOfYourselfMission unlocks the greenhouse and copule doors.
        questReferenceGetterLobby4.BeforeFirstTalkToGovernor();
        //DOOROFF
        questReferenceGetterBuildingSimple.doorLobby4.isLocked = true; //20 - lobby -dome
        questReferenceGetterBuildingSimple.doorGreenhouse.isLocked = true;   //call locked door - greenhouse
        questReferenceGetterBuildingSimple.doorGoingToCopule.isLocked = true; //call locked door - goingToCopule
    }

    public void BeforeTalkToDoctorMeetTheCrew1Mission()
    {
        questReferenceGetterLobby4.BeforeFirstTalkToDoctor();
        //DOORON
        questReferenceGetterBuildingSimple.doorLobby4.isLocked = false;
    }

    
    public void AfterFirstTalkToGovernor()
    {
        questReferenceGetterLobby4.AfterFirstTalkToGovernor();
    }

    public void AfterFirstTalkToDoctor()
    {
        questReferenceGetterLobby4.AfterFirstTalkToDoctor();
    }


    //FIRST SLEEP Quest's
    public void AfterFirstSleepQuest()
    {
        questReferenceGetterPlayerCapsule.AfterFirstSleepQuest();
    }

    public void GetPlayerCapsuleFirstSleepTransform(MissionElement mission)
    {
        // Stores the capsule getter as the target delegate. It then edits the MultiTarget on the
        // first capsule transform so that a slot in its first target group points at the sink
        // marker supplied by the building getter.
        mission.getTranformTargets = questReferenceGetterPlayerCapsule.GetTakeCareOfYourselfMultitargetQuestTransform;

        MultiTarget multipleTarget = questReferenceGetterPlayerCapsule.GetTakeCareOfYourselfMultitargetQuestTransform()[0]
            .gameObject.GetComponent<MultiTarget>();
        List<Transform> sinkTransform = questReferenceGetterBuildingSimple.GetDrinkWaterQuestMarker();
        // The capsule MultiTarget needs a first target group with at least two single targets, and
        // the building's drink-water marker list must not be empty, or this indexing throws.
        multipleTarget.targets[0].singleTarget[1] = sinkTransform[0];
    }

    public void DisableSleepBedTargetMultiTarget()
    {
        // Removes entry 1 from the capsule MultiTarget; DisableDrinkWaterTargetMultiTarget removes
        // entry 2 from the same one.
        questReferenceGetterPlayerCapsule.GetTakeCareOfYourselfMultitargetQuestTransform()[0].gameObject.GetComponent<MultiTarget>().RemoveSingleTarget(1);
    }

    public void DisableDrinkWaterTargetMultiTarget()
    {
        questReferenceGetterPlayerCapsule.GetTakeCareOfYourselfMultitargetQuestTransform()[0].gameObject.GetComponent<MultiTarget>().RemoveSingleTarget(2);
    }

    public void BeforeFirstSleepTakeCareOfYourselfMission()
    {
        questReferenceGetterPlayerCapsule.BeforeFirstSleepQuest();
    }

    public void AfterFirstSleepTakeCareOfYourselfMission()
    {
        //DOORON
        questReferenceGetterBuildingSimple.doorGreenhouse.isLocked = false;   //call locked door - greenhouse
        questReferenceGetterBuildingSimple.doorGoingToCopule.isLocked = false; //call locked door - goingToCopule

        // Hides the lobby doctor and governor NPCs used before the first sleep, then calls the
        // building getter's GrowVegetablesAfterSleepPickUpTomatoesQuest.
        questReferenceGetterLobby4.doctorNPCBeforeFirstSleepMission.SetActive(false);
        questReferenceGetterLobby4.governorNPCBeforeFirstSleepMission.SetActive(false);
        questReferenceGetterBuildingSimple.GrowVegetablesAfterSleepPickUpTomatoesQuest();
    }
    #endregion

    #region Events_Starter_3

    #region Quest_HarvestVeggies

    public void GetGreenhouseHarvestTargetMission(MissionElement mission)
    {
        // The greenhouse list backs both this delegate and the two Disable methods below.
        mission.getTranformTargets = questReferenceGetterGreenhouse.GetharvestPlantsfMultitargetQuestTransform;
    }

    public void DisableHarvestCornMultiTarget()
    {
        // Corn uses entry 1 and tomato entry 2 of the greenhouse MultiTarget; the greenhouse list
        // must have a first element that carries it.
        questReferenceGetterGreenhouse.GetharvestPlantsfMultitargetQuestTransform()[0].gameObject.GetComponent<MultiTarget>().RemoveSingleTarget(1);
    }

    public void DisableHarvestTomatoMultiTarget()
    {
        questReferenceGetterGreenhouse.GetharvestPlantsfMultitargetQuestTransform()[0].gameObject.GetComponent<MultiTarget>().RemoveSingleTarget(2);
    }
    #endregion

    #region Quest_GoToHQ
    public void EnableGoToHQTrigger()
    {
        // The workshop getter owns the HQ trigger; this pair only forwards to it.
        questReferenceGetterWorkshop.EnableGoToHQTrigger();
    }

    public void DisableGoToHQTrigger()
    {
        questReferenceGetterWorkshop.DisableGoToHQTrigger();
    }

    public void GetWorkshopGoToHQ(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterWorkshop.GetWorkshopGoToHQ;
    }
    #endregion

    #region Quest_RepairPCB

    public void BeforeRepairPCB()
    {
        // Enables the workbench through the building getter before the PCB repair starts.
        questReferenceGetterBuildingSimple.EnableWorkbench();
    }

    public void AfterPickingUpFireExtinguishers()
    {
        questReferenceGetterWarehouse2.AfterPickingUpFireExtinguishers();
    }

    public void AfterPuttingFireOutTurnScrubberBoard()
    {
        questReferenceGetterWarehouse2.AfterPuttingFireOutTurnScrubberBoard();
    }

    public void BeforePickingUpFireExtinguisher()
    {
        // Order matters here. The warehouse is prepared first, then
        // AfterPuttingFireOutTurnOffLights is attached to its TurnOffAlarmLights event, and only
        // then are the alarm lights switched on.
        questReferenceGetterWarehouse2.BeforePickingUpFireExtinguisher();
        questReferenceGetterWarehouse2.TurnOffAlarmLights += AfterPuttingFireOutTurnOffLights; //To turn off the lights on For loop
        BeforePickingUpFireExtinguisherTurnLights();
    }

    public void AfterPuttingFireOut()
    {
        // Forwards to the warehouse getter's AfterPuttingFireOut, not the building getter's method
        // of the same name.
        questReferenceGetterWarehouse2.AfterPuttingFireOut();
    }

    //multitarget
    public void GetWarehouse2PickupBrokenPCB(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterWarehouse2.GetWarehouse2PickupBrokenPCB;
    }

    public void GetWarehouse2PickupFireExtinguisher(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterWarehouse2.GetWarehouse2PickupFireExtinguisher;
    }

    public void GetWarehouse2PutOutFire(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterWarehouse2.GetWarehouse2PutOutFire;
    }
    #endregion

    #region Quest_LightPole
    public void BeforeLightPoleBuild()
    {
        // The light pole and Spotty methods in this region forward unchanged to the spotty area
        // getter.
        questReferenceGetterSpottyArea.BeforeLightPoleBuild();
    }

    public void AfterLightPoleBuild()
    {
        questReferenceGetterSpottyArea.AfterLightPoleBuild();
    }

    public void BeforePartCoverInsert()
    {
        questReferenceGetterSpottyArea.BeforePartCoverInsert();
    }

    public void AfterPartCoverInsert()
    {
        questReferenceGetterSpottyArea.AfterPartCoverInsert();
    }

    public void BeforeTalkToGarry()
    {
        questReferenceGetterSpottyArea.BeforeTalkToGarry();
    }

    public void AfterTalkToGarry()
    {
        questReferenceGetterSpottyArea.AfterTalkToGarry();
    }

    public void BeforeArmInsert()
    {
        questReferenceGetterSpottyArea.BeforeArmInsert();
    }

    public void AfterArmInsert()
    {
        questReferenceGetterSpottyArea.AfterArmInsert();
    }

    //multiTarget
    public void GetSpottyAreaPickUpCable(MissionElement mission)
    {
        // Each spotty area Get method gives its mission its own spotty area getter method, from
        // picking up the cable to connecting the light poles.
        mission.getTranformTargets = questReferenceGetterSpottyArea.GetSpottyAreaPickUpCable;
    }

    public void GetSpottyAreaInsertPartCover(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterSpottyArea.GetSpottyAreaInsertPartCover;
    }

    public void GetSpottyAreaTalkToGarry(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterSpottyArea.GetSpottyAreaTalkToGarry;
    }

    public void GetSpottyAreaPickupSpottysArm(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterSpottyArea.GetSpottyAreaPickupSpottysArm;
    }

    public void GetSpottyAreaAssembleySpotty(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterSpottyArea.GetSpottyAreaAssembleySpotty;
    }

    public void GetSpottyAreaPickupLightPoleItems(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterSpottyArea.GetSpottyAreaPickupLightPoleItems;
    }

    public void GetSpottyAreaBuildLightPole(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterSpottyArea.GetSpottyAreaBuildLightPole;
    }

    public void GetSpottyAreaConnectLightPoles(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterSpottyArea.GetSpottyAreaConnectLightPoles;
    }
    #endregion

    public void GetHangarSpottyPartCover(MissionElement mission)
    {
        // The hangar getter supplies the targets for the Spotty part cover mission.
        mission.getTranformTargets = questReferenceGetterHangar.GetHangarSpottyPartCover;
    }
    //Card puzzle opening
    public void AfterConversationWithGarryMovePlayer()
    {
        // Forwards to the random capsule getter's AfterConversationWithGarryMovePlayer.
        questReferenceGetterCapsuleRandom.AfterConversationWithGarryMovePlayer();
    }
    #endregion

    #region Quest_TakeCareOfYourself_PickUpO2_TakeFood

    public void GetCapsuleRandomTriggerAfterConversationWithGarry(MissionElement mission)
    {
        // Uses the random capsule getter's trigger transform as the target after Garry's
        // conversation.
        mission.getTranformTargets = questReferenceGetterCapsuleRandom.GetCapsuleRandomTriggerAfterConversationWithGarry;
    }

    public void AfterPickupO2()
    {
        questReferenceGetterBuildingSimple.AfterPickupO2();
    }

    public void AfterTakeFood()
    {
        questReferenceGetterBuildingSimple.AfterPickupFood();
        // Only the vegetable names are cleared; listQuestConsumables keeps Tomato, Corn and
        // ProcessedFood.
        listOfVeggiesNames.Clear();
    }
    #endregion

    #region Quest_ElectricianTasks

    public void AfterPickupWasteTank()
    {
        questReferenceGetterBuildingSimple.AfterPickupWasteTank();
    }

    #region ElectricianQuest

    public void AfterElectricianQuest()
    {
        // The governor's dialogue moves to conversation 5 through the ambulatorium's public
        // controller before the building getter finishes the electrician quest.
        questReferenceGetterAmbulatorium.governorNPCDialogueController.SetConversationIndex(5);
        questReferenceGetterBuildingSimple.AfterElectricianQuest();
    }

    public void AfterProcessFoodQuest()
    {
        // The After methods from here to the light handlers forward unchanged to the building
        // getter.
        questReferenceGetterBuildingSimple.AfterProcessFoodQuest();
    }

    public void AfterFixScrubberElectricianTasks()
    {
        questReferenceGetterBuildingSimple.AfterFixScrubberElectricianTasks();
    }

    public void AfterRepairFuseElectricianTasks()
    {
        questReferenceGetterBuildingSimple.AfterRepairFuseElectricianTasks();
    }

   

    public void AfterDrinkWaterTakeCareOfYourselfQuest()
    {
        questReferenceGetterBuildingSimple.AfterDrinkWaterTakeCareOfYourselfQuest();
    }

    public void AfterFlushWorkInGreenhouseMission()
    {
        questReferenceGetterBuildingSimple.AfterFlushWorkInGreenhouseMission();
    }

    public void AfterProcessFertilizerWorkInGreenhouseMission()
    {
        questReferenceGetterBuildingSimple.AfterProcessFertilizerWorkInGreenhouseMission();
    }

    public void AfterPuttingFireOutTurnOffLights()
    {
        //turns on/off lights 7 on Mondule7
        questReferenceGetterBuildingSimple.AfterPuttingFireOut();
    }

    public void BeforePickingUpO2Bottle() // before pick up o2 bottle
    {
        //turn on/off lights 3 on Medule7
        questReferenceGetterBuildingSimple.BeforePickUpO2BottleRefillO2BottleQuest();
    }

    public void BeforeEquipO2BottleRefillO2BottleQuest() // before equip o2 bottle
    {
        //turns on/off lights 4 on Medule7
        questReferenceGetterBuildingSimple.BeforeEquipO2BottleRefillO2BottleQuest();
    }

    private void BeforePickingUpFireExtinguisherTurnLights()
    {
        //turns on/off lights 6 on Medule7
        questReferenceGetterBuildingSimple.BeforePickingUpFireExtinguisherTurnLights();
    }

    public void BeforeProcessFoodEatSomethingQuest()
    {
        //turns on/off lights 2 on Medule7
        questReferenceGetterBuildingSimple.BeforeProcessFoodEatSomethingQuest();
    }

    public void BeforeDrinkWaterTakeCareOfYourself()
    {
        //turns on/off lights 8 on Medule7
        questReferenceGetterBuildingSimple.BeforeDrinkWaterTakeCareOfYourselfQuest();
    }

    public void BeforeFlushTheToiletWorkInGreenHouse()
    {
        //turns on/off lights 9 on Medule7
        questReferenceGetterBuildingSimple.BeforeFlushWorkInGreenHouseMission();
    }

    public void BeforeProcessFertelizerWorkInGreenHouse()
    {
        //turns on/off lights 10 on Medule7
        questReferenceGetterBuildingSimple.BeforeProcessFertelizerWorkInGreenhouseMission();
    }
    #endregion

    public void BeforeFillO2Bootle()
    {
        //turns on/off lights 1 on Medule7
        questReferenceGetterBuildingSimple.BeforeFillO2BottleRefillO2BottleQuest(); //before fill o2 bottle
    }

    public void BeforeChangeFuseQuestElectricianTasks()
    {
        //turns on/off lights 5 on Medule7
        questReferenceGetterBuildingSimple.BeforeRepairFuseElectricianTasks();
    }

    public void BeforeFixScrubberQuestElectricianTasks()
    {
        //turns on/off lights 4 on Medule7
        questReferenceGetterBuildingSimple.BeforeFixScrubberElectricianTasks();
    }

    public void BeforeProcessSiliconBingoBotanicQuest()
    {
        //turns on/off lights 11 on Medule7
        questReferenceGetterBuildingSimple.BeforeProcessSiliconBotanicBingoQuest();
    }

    public void BeforePickUpVegetablesPickUpVeggiesQuest()
    {
        //turns on/off lights 12 on Medule7
        questReferenceGetterBuildingSimple.BeforePickUpVegetablesPickUpVeggiesQuest();
    }
    #endregion

    #region Quest_FollowRocket
    public void GetWorkshopRepairPCB(MissionElement mission)
    {
        // The building getter supplies the target lists for the workshop, electrician, O2, food,
        // water and greenhouse missions below.
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetWorkshopRepairPCB;
    }
    #endregion


    public void GetElectricianTasksQuestTransform(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetElectricianTasksTransformMultitarget;
    }

    public void DisableScrubberMultitargetElectricianTasks()
    {
        // Removes entry 1 (scrubber) here and entry 2 (fuse box) in the next method. The building
        // getter's electrician list must have a first element carrying the MultiTarget.
        questReferenceGetterBuildingSimple.GetElectricianTasksTransformMultitarget()[0].gameObject.GetComponent<MultiTarget>().RemoveSingleTarget(1);
    }

    public void DisableFuseBoxMultitargetElectricianTasks()
    {
        questReferenceGetterBuildingSimple.GetElectricianTasksTransformMultitarget()[0].gameObject.GetComponent<MultiTarget>().RemoveSingleTarget(2);
    }

    //REFILL O2 QUEST
    public void GetFillO2BottleTransformRefillO2BottleQuest(MissionElement mission)
    {
        // The O2 refill quest uses two targets: the fill point here and the bottle pick-up below.
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetRefillO2BottleTransform;
    }

    public void GetPickUpO2BottleTransfromRefillO2BottleQuest(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetPickUpO2BottleTransform;
    }

    //EATSOMETHINGQUEST
    public void GetProcessFoodEatSomethingTransform(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetProcessFoodEatSomethingTransform;
    }

    public void GetPickUpFoodEatSomethingTransform(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetPickUpFoodEatSomethingTransform;
    }

    //DRINKWATER

    public void GetSinkTakeCareOfYourselfTransform(MissionElement mission)
    {
        // Same marker list that GetPlayerCapsuleFirstSleepTransform writes into the capsule
        // MultiTarget.
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetDrinkWaterQuestMarker;
    }

    //FLUSH THE TOILET
    public void GetFlushToilerWorkInGreenhouseTransform(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetFlushToiletWorkInGreenhouseQuestMarker;
    }

    //GET FERTILIZER
    public void GetPickUpFertelizerWorkInGreenhouseTransform(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetTakeFertelizerWorkInGreenhouseQuestMarker;
    }

    //PROCESS FERTILIZER
    public void GetProcessFertelizerWorkInGreenhouseTransform(MissionElement mission)
    {
        mission.getTranformTargets = questReferenceGetterBuildingSimple.GetProcessFertelizerWorkInGreenhouseQuestMarker;
    }

    //BotanicBingo
    //before quest started
    public void BeforeTalkToBotanicBotanicBingoQuest()
    {
        // The two botanic talks forward to separate medium dome getter methods, one for each
        // conversation.
        questReferenceGetterDomeMedium.BeforeTalkToBotanic1BotanicBingoQuest();
    }

    public void BeforeSecondTalkToBotanicBotanicBingoQuest()
    {
        questReferenceGetterDomeMedium.BeforeSecondTalkToBotanicBingoQuest();
    }

    //GOVERNOR Talk
    private void TurnOnFuseObject()
    {
        // Called from AfterTalkToGovernorTalkToPeopleQuest, before the ambulatorium ends that
        // quest.
        questReferenceGetterGubernatorRoom.TurnOnFuse();
    }
    #region yt

    public void ClearAllTargets()
    {
        // Clears the mission targets held by TargetManager.Instance.
        TargetManager.Instance.ClearMissionTargets();
    }
    #endregion
}
}
