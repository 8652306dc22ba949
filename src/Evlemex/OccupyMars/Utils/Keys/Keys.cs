/*
 * Provides the fixed names and numbers that the rest of the game looks things up by, grouped by
 * area into nested classes under Keys: analytics event and parameter names, stored-data keys,
 * animation and UI trigger names, scene names, quest identifiers, tips, and shader and animator
 * IDs. Each group holds only const or static fields. Any change edits the value itself, so it must
 * still match whatever the value is compared against. Const strings are copied into the code of
 * every caller at compile time. Static fields are read at runtime, and the int fields are filled
 * in by Unity calls the first time their nested class is used.
 */
namespace Evlemex.OccupyMars.Utils.Keys
{
    /// <summary>
    /// Has no members of its own and is only a container, so callers write the full path, for
    /// example Keys.ScenesKeys.MENU_SCENE.
    /// </summary>
    public class Keys
    {
        public class AnalyticsKeys
        {
            /// <summary>
            /// Being const, each of these strings is compiled into every assembly that references
            /// it. Changing one here reaches an assembly only when that assembly is rebuilt.
            /// </summary>
            public const string GAMEVERSION_KEY = "GameVersion";
            /// <summary>
            /// Holds the version value paired with GAMEVERSION_KEY. It is fixed text and is not
            /// read from any build setting here.
            /// </summary>
            public const string GAMEVERSION_ARG = "1.0v";
            public const string GAME_LANGUAGE_KEY = "GameLanguage";

            //Mission

            public const string GAMEOPENED_EVENT = "OnGameOpened";
            /// <summary>
            /// Each *_EVENT string is an event name, while each *_KEY string is a parameter name
            /// sent with it. The two live in one flat namespace, so a new value must not collide
            /// with an existing one.
            /// </summary>
            public const string GAMEOPENED_KEY = "GameOpened";
            public const string GAMECLOSED_EVENT = "OnGameClosed";
            public const string GAMECLOSED_KEY = "GameClosed";
            public const string MISSION_COMPLETED_EVENT = "OnMissionCompleted";
            public const string MISSION_COMPLETED_KEY = "MissionCompleted";
            public const string PLAYINGTIME_KEY = "OverallPlayingTime";
            /// <summary>
            /// This is a composite format string with a single {0} slot. For example,
            /// string.Format(MISSON_COMPLETED_MESSAGE, 3) gives "Mission 3 completed", and passing
            /// no argument throws a FormatException.
            /// </summary>
            public const string MISSON_COMPLETED_MESSAGE = "Mission {0} completed";
            
            
            //Buildings 
            public const string BUILDING_FINISHED_EVENT = "OnBuildingFinished";
            public const string BUILDING_PLACED_EVENT = "OnBuildingPlaced";
            public const string BUILDING_DESTROYED_EVENT = "OnBuildingDestroyed";
            public const string BUILDING_STAY_TIME_EVENT = "OnBuildingStayTime";
            public const string BUILDING_ENTER_EVENT = "OnBuildingEnter";
            
            public const string BUILDING_FINISHED_KEY = "BuildingFinished";
            public const string BUILDING_PLACED_KEY = "BuildingPlaced";
            public const string BUILDING_DESTROYED_KEY = "BuildingDestroyed";
            public const string BUILDING_STAY_TIME_KEY = "BuildingStayTime";
            public const string BUILDING_ENTER_KEY = "BuildingEnter";
            /// <summary>
            /// These per-type counter keys have values that do not repeat their field names. Any
            /// code matching on the text must use the value exactly as written, for example
            /// "CurrentyPlacedOfThisType".
            /// </summary>
            public const string BULDING_CURRENTLY_FINISHED_KEY = "CurrentlyBuildedOfThisType";
            public const string BULDING_CURRENTY_PLACED_KEY = "CurrentyPlacedOfThisType";
            public const string BULDING_CURRENTLY_DESTROYED_KEY = "CurrentyDestroyedOfThisType";
            public const string BULDING_CURRENTLY_ENTERED_KEY = "CurrentlyEnteredOfThisType";
            public const string BULDING_CURRENTLY_TIME_SPEND = "CurrentlyTimeSpendOfThisType";
            public const string BULDING_OVERALL_TIME_SPEND = "OverallTimeSpendOfThisType";
            //Vehicles
            public const string VEHICLE_ENTER_EVENT = "OnVehicleEnter";
            public const string VEHICLE_DESTROYED_EVENT = "OnVehicleDestroyed";
            public const string VEHICLE_DISTANCE_TRAVELED_EVENT = "OnVehicleTraveled";
            public const string VEHICLE_RECHARGED_EVENT = "OnVehicleRecharged";
            public const string VEHICLE_FELLOFF_EVENT = "OnVehicleFellOff";
            
            public const string VEHICLE_TYPE_KEY = "VehicleType";
            /// <summary>
            /// The value sent is "SignleDistanceTraveled", not the field name. Matching is by
            /// exact, case-sensitive text.
            /// </summary>
            public const string VEHICLE_DISTANCE_KEY = "SignleDistanceTraveled";
            /// <summary>
            /// The value is the generic "Count", so a consumer can tell which quantity it counts
            /// only from the event it arrives with.
            /// </summary>
            public const string VEHICLE_VALUE_KEY = "Count";
            
            public const string TABLE_ENTER_EVENT = "OnTableEnter";
            public const string BOARD_REPAIRED_EVENT = "OnBoardRepaired";
            public const string TABLET_REPAIRED_EVENT = "OnTabletRepaired";
            public const string BOARD_START_REPAIR_EVENT = "OnBoardStartRepair";
            /// <summary>
            /// The value is "OnPartRepaired" without the word Board, so searches for the event text
            /// should use this value.
            /// </summary>
            public const string BOARD_PART_REPAIRED_EVENT = "OnPartRepaired";
            public const string PRODUCT_CREATED_EVENT = "OnProductCreated";
            public const string TABLE_TYPE_KEY = "TableType";
            public const string BOARD_TYPE_KEY = "BoardType";
            public const string BOARD_PART_TYPE_KEY = "BoardPartType";
            public const string PRODUCT_TYPE_KEY = "ProductCreatedType";
            
            public const string RESOURCE_CHANGED_EVENT = "OnResourceChange";
            public const string RESOURCE_VALUE_KEY = "ChangeValue";
            public const string RESOURCE_TYPE_KEY = "ResourceType";
            /// <summary>
            /// Unlike RESOURCE_VALUE_KEY, which names the change, this names the amount after the
            /// change. A resource event can therefore carry both a delta and a total.
            /// </summary>
            public const string RESOURCE_CURRENT_VALUE_KEY = "CurrentResourceAmmount";

            public const string ELECSUBS_BUILDING_SUPPLY_EVENT = "OnBuildingSubstanceSupply";
            public const string ELECSUBS_BUILDING_SUPPLY_NAME_KEY = "NameValue";
            public const string ELECSUBS_BUILDING_SUPPLY_TYPE_KEY = "SubsType";
        }

        public class TechTreeKeys
        {
            /// <summary>
            /// This is a single key for all tech tree data. Changing the text changes the lookup
            /// key itself, so anything already stored under the old text would no longer match.
            /// </summary>
            public const string TECH_TREE_DATA_KEY = "TechTreeData";
            
        }

        public class AnimationKeys
        {
            /// <summary>
            /// These are plain strings, not precomputed hashes as in PlayerAnimatorKeys. Each use
            /// passes the name itself, so it must match the target's trigger or state name exactly,
            /// including case.
            /// </summary>
            public const string TUTORIAL_INFO_PULSE = "Pulse";

            public const string TT_INFO_PANEL_SHOW = "ShowTTInfoPanel";
            public const string TT_INFO_PANEL_HIDE = "HideTTInfoPanel";
            
            public const string MESSAGE_PANEL_SHOW = "ShowInfoPanel";
            public const string MESSAGE_PANEL_HIDE = "HideInfoPanel";
            /// <summary>
            /// The *_SECOND variants are separate names from the plain show and hide ones. Each
            /// must exist separately on whatever consumes it.
            /// </summary>
            public const string MESSAGE_PANEL_HIDE_SECOND = "HideInfoSecond";
            
            public const string MINOR_MESSAGE_SHOW = "ShowMessage";
            public const string MINOR_MESSAGE_UPDATE = "UpdateMessage";
            public const string MINOR_MESSAGE_SHOW_SECOND = "ShowMessageSecond";
            public const string MINOR_MESSAGE_HIDE = "HideMessage";
            
            public const string UPGRADE_PANEL_BIGGER = "MakeBigger";
            public const string UPGRADE_PANEL_SMALLER = "MakeSmaller";
        }

        public class StatisticsKeys
        {
            /// <summary>
            /// Each value is the lookup key for one block of statistics. Renaming a value, for
            /// example "ResorcesData", breaks the match with anything already saved or sent under
            /// the old text.
            /// </summary>
            public const string VEHICLE_DATA_KEY = "VehicleData";
            public const string RESOURCES_DATA_KEY = "ResorcesData";
            public const string BULDINGS_DATA_KEY = "BuildingsData";
            public const string TABLES_DATA_KEY = "TablesData";
            public const string UI_DATA_KEY = "UIData";
            public const string ELEC_SUBS_DATA_KEY = "ElecSubsData";
            public const string STORED_SUBS_DATA_KEY = "StoredSubsData";
            public const string GREENHOUSE_DATA_KEY = "GreenhouseData";
            public const string PLAYER_DATA_KEY = "PlayerData";
            public const string ITEMS_DATA_KEY = "ItemsData";
            public const string ROBOT_DATA_KEY = "RobotsData";
        }

        public class WorkbenchKeys
        {
            /// <summary>
            /// These strings are message identifiers, not the shown text. Each value must match an
            /// entry wherever messages are resolved.
            /// </summary>
            public const string USE_HAND_RECEIPE_MESSAGE = "HandRecipeMsg";
            public const string USE_SOLDER_RECEIPE_MESSAGE = "SoldierRecipeMsg";
            public const string USE_HOTAIR_RECEIPE_MESSAGE = "HotairRecipeMsg";
            public const string USE_MULTIMETER_RECEIPE_MESSAGE = "MultimeterRecipeMsg";
            
            /// <summary>
            /// The numeric suffix in each name ties a profile index to a message: index 0 gives
            /// "NormalMode", 1 gives "ToolMode" and 2 gives "FittingMode". Any mapping from an
            /// index must stay in that order.
            /// </summary>
            public const string PROFILE_0_MESSAGE = "NormalMode";
            public const string PROFILE_1_MESSAGE = "ToolMode";
            public const string PROFILE_2_MESSAGE = "FittingMode";
        }

        public class ChemlabKeys
        {
            /// <summary>
            /// The only member is the string "Fill".
            /// </summary>
            public const string FIRST_BUTTON_SABATIE = "Fill";
        }

        public class ScenesKeys
        {
            /// <summary>
            /// Scene names are matched exactly by Unity when a scene is loaded by name. Each value
            /// must equal a scene's name in the build, which is why MAIN_SCENE is "new1" rather
            /// than its field name.
            /// </summary>
            public const string TERRAIN_SCENE = "Teren";
            public const string FREEPLAY_SCENE = "Freeplay";
            public const string TERRAIN_INTRO_SCENE = "IntroBaseTerrain";
            public const string TERRAIN_MENU_SCENE = "MainMenuTeren";
            public const string CAMPAIGN_SCENE = "Campaign";
            public const string MAIN_SCENE = "new1";
            public const string INTRO_BASE_SCENE = "IntroBaseScene";
            public const string INTRO_BASE_NEW_SYSTEM_SCENE = "IntroBaseSceneNewSystem";
            public const string DESTROYED_BASE_SCENE = "DestroyedBase";
            public const string DESTROYED_BASE_QUESTS = "DestroyedBaseQuests";
            public const string FREEPLAY_AFTER_INTRO_SCENE = "FreeplayAfterIntro";
            public const string MENU_SCENE = "mainMenuNewUI";
            public const string START_SCENE = "startGame";
            /// <summary>
            /// Both Olympus names contain a space and a suffix, and must be written exactly, spaces
            /// included.
            /// </summary>
            public const string OLYMPUS_SCENE = "Olympus scene_additive";
            public const string OLYMPUS_SCENE_STUFF = "Olympus scene_additive_Stuff";

            //Tutorials
            public const string TUT_POWER_SCENE = "PowerManagmentTutorial";
            public const string TUT_CHEMLAB = "ChemlabTutorialScene";
            public const string TUT_WORKBENCH = "WorkbenchTutorialScene";
            public const string TUT_BASIC_MOVEMENT = "BasicMovementTutorial";
            public const string TUT_BASIC_BUILDING = "BasicBuildingTutorial";
            public const string TUT_PLANTS_GROWING = "PlantsGrowingTutorial";
            public const string TUT_SHREDDER_CRUSHING_PRINTING = "ShredderTutorial";
            public const string TUT_HEAVY_ROVER = "HeavyRoverTutorial";
            public const string TUT_RADAR = "MapRadarTutorial";

        }

        public class OptionsKeys
        {
            public const string UI_FLOATING_OPTION = "uiFloating";
        }
        
        
        public class QuestKeys
        {
            //Intro Base Scene
            public const string FIND_ROVER_NAME = "1 FindRover";
            public const string OPEN_ROVER_NAME = "2 OpenRoverDoor";
            public const string EAT_NAME = "2 Eat";
            public const string REGENERATE_NAME = "3 Regenerate";
            public const string REGENERATE_OXYGEN_NAME = "1 Regenerate Oxygen";
            public const string REGENERATE_WATER_NAME = "3 Fill in fluids";
            public const string TAKE_HELMET_NAME = "4 TakeHelmet";
            public const string TAKE_NAP_NAME = "5 Take a nap";
            public const string FIND_TOOLS_NAME = "4 FindTools";
            public const string CONNECT_KIPPER_NAME = "5 ConnectKeeper";
            public const string FIND_SAW_NAME = "4 FindToolSaw";
            public const string FIND_WATER_DETECTOR_NAME = "1 FindToolWaterDetector";
            public const string FIND_SEED_TOOL_NAME = "5 FindSeedTool";
            public const string FIND_SEED_MAGAZINE_NAME = "5 FindSeedToolMagazine";
            public const string GO_TO_OLD_BASE_NAME = "GoToOldBase";
            public const string SEARCH_CALADAN_BASE_NAME = "SearchCaladanBase";
            public const string EQUIP_SAW_NAME = "EquipSaw";
            public const string CLEAR_THE_WAY = "ClearTheWay";
            public const string FIND_PARTS_TO_RUN_HQ_NAME = "FindPartsToRunHQ";

            /// <summary>
            /// Dotted prefixes such as "22.4" are still plain text. Sorting the strings puts "22
            /// BuildFoodDevice" before "22.4 PlantingPotato", but puts "10 PutRockInTrailer" before
            /// "6 DriveToRocks", so order cannot be taken from the text.
            /// </summary>
            public const string BUILD_FOOD_DEVICE_NAME = "22 BuildFoodDevice";
            public const string PLANTING_POTATO_NAME = "22.4 PlantingPotato";
            public const string CREATE_POWER_SYSTEM_NAME = "23 CreatePowerSystem";
            public const string BUILD_SOLARS_NAME = "23.1 BuildSolars";
            public const string RUN_HQ_NAME = "RunHQ";
            public const string EQUIP_SEED_TOOL_NAME = "EquipSeedTool";
            public const string OPEN_HANGAR_NAME = "OpenHangar";
            public const string TAKE_KEEPER_NAME = "TakeKeeper";

            public const string DRIVE_TO_ROCK_NAME = "6 DriveToRocks";
            public const string EQUIP_HAMMER_NAME = "7 EquipHammer";
            public const string MINE_ROCK_NAME = "8 MineSomeRocks";
            public const string USE_CRAINE_NAME = "9 UseCraine";
            public const string PUT_ROCK_IN_TRAILER_NAME = "10 PutRockInTrailer";
            public const string FIND_CRUSHER_NAME = "11 FindCrusher";
            public const string UNLOAD_ROCKS_NAME = "13 UnloadRocks";
            public const string USE_CRUSHER_PANEL_NAME = "14 UseCrusherPanel";
            public const string USE_SPECTRAL_DETECTOR_NAME = "15 UseSpectralDetector";
            public const string FIND_WATER_NAME = "16 FindWater";
            public const string RESTORE_WATER_NAME = "18 RestoreWaterForWell";
            public const string PREPARE_BASE_FOR_COLONIST_NAME = "PrepareBaseForColonist";
            public const string COLECT_WATER_FOR_COLONIST_NAME = "CollectWaterForColonist";
            public const string COLECT_OXYGEN_FOR_COLONIST_NAME = "CollectOxygenForColonist";
            public const string CREATE_FOOD_PRODUCTION_FACILITIES_NAME = "CreateFoodProductionFacilities";
            public const string BUILD_GREENHOUSE_NAME = "BuildGreenhouse";
            public const string SUPPLY_SUBSTANCE_TO_GREENHOUSE_NAME = "SupplyWaterAndElectricityToGreenhouse";
            public const string RESEARCH_SABATIER_NAME = "ResearchSabatierReaction";
            public const string BUILD_WELL_UPGRADE_NAME = "BuildWellUpgrade";
            public const string BUILD_OXYGEN_TANKS_NAME = "BuildOxygenTanks";
            public const string BUILD_PumpStation_NAME = "BuildPumpStation";
            public const string SUPPLY_OXYGEN_TO_GREENHOUSE_NAME = "SupplyOxygenToGreenhouse";
            public const string BUILD_SEED_INCUBATOR_INSIDE_GREENHOUSE_NAME = "BuildSeedIncubatorInsideGreenhouse";
            public const string BUILD_HYDROPHONIC_INSIDE_GREENHOUSE_NAME = "BuildHydroponicShelvesInsideGreenhouse";
            public const string PLANTS_INSIDE_GREENHOUSE_NAME = "PlantPotatoesInsideGreenhouse";
            public const string RESEARCH_FERTILIZER_NAME = "ResearchImprovedFerilizer";
            public const string FILL_FIELD_WITH_SOIL_NAME = "FillFieldsWithSoil";
            public const string PRODUCE_SOIL_NAME = "ProduceSoil";
            public const string REPLANT_PLANTS_TO_FIELD_NAME = "ReplantPlantsToTheField";
            public const string BUILD_SMALL_DOME_NAME = "BuildSmallDome";
            public const string PLANT_OXYTREE_NAME = "PlantOxytreeInsideDome";
            public const string STORE_FOOD_FOR_COLONIST_NAME = "StoreFoodForColonist";

            //Destroyed Base Scene
            public const string SearchOutpostBase = "SearchOutpostBase";
            public const string BuildJetpack = "BuildJetpack";
            
            //Free play Scene
            public const string FreePlayOpenDoor = "OpenCapsuleDoor";
            public const string FreePlayEquipWaterDetector = "EquipWaterDetector";
            public const string FreePlayMarkWaterSpot = "MarkWaterSpot";
            /// <summary>
            /// This differs from OPEN_ROVER_NAME only by the missing "2 " prefix, and
            /// FREE_PLAY_FIND_WATER_NAME likewise differs from FIND_WATER_NAME. The free play and
            /// intro quests are therefore distinct keys.
            /// </summary>
            public const string FREE_PLAY_OPEN_ROVER = "OpenRoverDoor";
            public const string FREE_PLAY_FIND_WATER_NAME = "FindWater";
            public const string FreePlayTrackWaterSpot = "TrackWaterMapPin";
        }
        public class CracksShaderDetectorKeys
        {
            /// <summary>
            /// These are integer IDs from Shader.PropertyToID, computed once when this nested class
            /// is first initialized. They avoid a string lookup on each material call. The fields
            /// are static but not readonly, so any code can overwrite them at runtime.
            /// </summary>
            public static int DIRT_MULTIPLER = UnityEngine.Shader.PropertyToID("_DirtMultipler");
            public static int ICE_INT = UnityEngine.Shader.PropertyToID("_Ice_Int");
            public static int SMOG_INT = UnityEngine.Shader.PropertyToID("_Smog_Int");
            public static int CRACKS_INTENSE = UnityEngine.Shader.PropertyToID("_Cracks_Intense");
            /// <summary>
            /// SICS is kept as the raw property name, not an ID. Callers must pass it to a string
            /// overload or convert it themselves.
            /// </summary>
            public const string SICS = "_sics";
        }

        public class PlayerAnimatorKeys
        {
            /// <summary>
            /// Each value is Animator.StringToHash of a parameter or trigger name, computed once on
            /// first use of this class. The hash depends on the exact, case-sensitive text, so
            /// "working" and "Grounded" must keep the casing used on the animator side.
            /// </summary>
            public static int WORKING = UnityEngine.Animator.StringToHash("working");
            public static int TOOL_ID = UnityEngine.Animator.StringToHash("toolID");
            public static int ROTATION = UnityEngine.Animator.StringToHash("rotation");
            public static int CROUCH = UnityEngine.Animator.StringToHash("crouch");
            public static int JUMP = UnityEngine.Animator.StringToHash("jump");
            public static int SPEED = UnityEngine.Animator.StringToHash("speed");
            public static int DIE = UnityEngine.Animator.StringToHash("die");
            public static int RETAKE_HELMET = UnityEngine.Animator.StringToHash("RetakeHelmet");
            public static int TORNADO = UnityEngine.Animator.StringToHash("tornado");
            public static int TYPE_OF_DEAD = UnityEngine.Animator.StringToHash("TypeOfDead");
            public static int IK_ALL = UnityEngine.Animator.StringToHash("IKAll");
            public static int REMOVE_HELMET = UnityEngine.Animator.StringToHash("RemoveHelmet");
            public static int TAKE_HELMET = UnityEngine.Animator.StringToHash("TakeHelmet");
            public static int GROUNDED = UnityEngine.Animator.StringToHash("Grounded");
            public static int IK_HANDS_WEIGHT = UnityEngine.Animator.StringToHash("IKHandsWeight");
            public static int DRAW = UnityEngine.Animator.StringToHash("Draw");
            public static int HOLSTER = UnityEngine.Animator.StringToHash("Holster");
            public static int SWAP_TOOL = UnityEngine.Animator.StringToHash("SwapTool");
            public static int PAY_RESPECT = UnityEngine.Animator.StringToHash("PayRespect");
            public static int WALK_DIRECTION = UnityEngine.Animator.StringToHash("walkDirection");
            public static int WALK_DIRECTION_X = UnityEngine.Animator.StringToHash("walkDirectionX");
            public static int FLY_H = UnityEngine.Animator.StringToHash("FlyH");
            public static int FLY = UnityEngine.Animator.StringToHash("Fly");
            public static int Y_VELOCITY_GET = UnityEngine.Animator.StringToHash("YVelocityGet");
            public static int GRD_DST = UnityEngine.Animator.StringToHash("GrdDst");
            public static int PIPBOY_LOOK_START = UnityEngine.Animator.StringToHash("PipboyLookStart");
            public static int TIME_AFTER_JUMP = UnityEngine.Animator.StringToHash("timeAfterJump");
            public static int TOOL_SPEED = UnityEngine.Animator.StringToHash("toolSpeed");
            public static int MISS = UnityEngine.Animator.StringToHash("Miss");
            public static int HIT = UnityEngine.Animator.StringToHash("Hit");
            public static int FLY_DIRECTION = UnityEngine.Animator.StringToHash("FlyDirection");
            public static int LAYING = UnityEngine.Animator.StringToHash("Laying");
            public static int LMOTION_STATE_SPEED = UnityEngine.Animator.StringToHash("LMotionStateSpeed");
            public static int LOOK_Y = UnityEngine.Animator.StringToHash("LookY");
            public static int SIT = UnityEngine.Animator.StringToHash("Sit");
            public static int LIE = UnityEngine.Animator.StringToHash("Lie");

            /// <summary>
            /// This is kept apart from the movement parameters above but is hashed the same way.
            /// </summary>
            public static int PICKUP_TYPE = UnityEngine.Animator.StringToHash("pickupType");

            /// <summary>
            /// The field names and hashed names differ. LEVER_TRIGGER hashes "LeverOpen" and
            /// DOOR_TRIGGER hashes "OpenDoors", and only the hashed text has to match.
            /// </summary>
            public static int LEVER_TRIGGER = UnityEngine.Animator.StringToHash("LeverOpen");
            public static int DOOR_TRIGGER = UnityEngine.Animator.StringToHash("OpenDoors");
            public static int DOOR_CLOSE_TRIGGER = UnityEngine.Animator.StringToHash("CloseDoors");

            public static int IS_FPP = UnityEngine.Animator.StringToHash("IsFPP");
            public static int REPICK_TRIGGER = UnityEngine.Animator.StringToHash("Repick");
            /// <summary>
            /// From here on, the values are literal integers written directly, not produced by
            /// StringToHash. No source name is kept alongside them, so they cannot be recomputed
            /// from this class. A replacement must be the exact integer the comparing code expects.
            /// </summary>
            public static int LOCOMOTION_HASH = -1722677511;
            public static int LARGE_OBJECT_HOLD_HASH = -1085275086;
            public static int SMALL_OBJECT_HOLD_HASH = -948163139;
            public static int LARGE_OBJECT_PICKUP_HASH = -817932678;
            public static int SMALL_OBJECT_PICKUP_FPP_HASH = -799205096;
            public static int SMALL_OBJECT_PICKUP_TPP_HASH = -502659173;
            public static int LEVER_ANIMATION_FPP = 1600322967;
            public static int LEVER_ANIMATION_TPP = -290764907;
            public static int OPEN_DOOR_ANIMATION = -1231916599;
            public static int CLOSE_DOOR_ANIMATION = 1054915861;
        }

        public class TipKeys
        {
            /// <summary>
            /// These are static, not const, so callers read them at runtime rather than compiling
            /// the text in. The fields are not readonly, and any code can reassign them.
            /// </summary>
            public static string INTRO_MOVEMENT = "IntroMovement";
            public static string FREE_PLAY_ROVER_TIP = "FreePlayRoverTip";
            public static string FREE_PLAY_WATER_DETECTOR_TIP = "WaterDetectorTip";
            public static string FREE_PLAY_TRACK_WATER_TIP = "TrackWaterSpotPinTip";
        }

        public class CoopKeys
        {
            /// <summary>
            /// CoopKeys holds one static string, "Seed". Like TipKeys, it is read at runtime and
            /// can be reassigned.
            /// </summary>
            public static string SEED = "Seed";
        }

    }
}
