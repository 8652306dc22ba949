/*
 * Collects fixed game settings, Unity layer indices, item property keys, save versions and name
 * strings as constants grouped in nested classes of Values, so other code can refer to them by
 * name. Most members are const, so compiled callers hold the value itself and see a change only
 * when rebuilt. Two members do work at run time: BatteryType.GetValues builds a fresh list of its
 * four names on each call, and ToolsName fills ToolsNames, a dictionary from PlayerTools to tool
 * strings, in its static constructor.
 */
using System;

namespace Evlemex.OccupyMars.Utils.Keys
{
	public class Values
	{
		public class BotAnimatorValues
		{
			public const int SIT_ANIMATIONS_COUNT = 11;

			public const int IDLE_ANIMATIONS_COUNT = 6;

			public const int TALK_ANIMATIONS_COUNT = 6;

			public const int ACTIVITY_ANIMATIONS_COUNT = 6;
		}

		/// <summary>
		/// The Sabatier and alcohol entries each pair a temperature with a pressure;
		/// BURNER_TARGET_TEMPERATURE (78) lies above ALCOHOL_REQUIRED_TEMPERATURE (50) and below
		/// SABATIER_REQUIRED_TEMPERATURE (400).
		/// </summary>
		public class ChemlabValues
		{
			public const float KNOB_TEMPERATURE_CHANGE_VALUE = 25f;

			public const float KNOB_PRESSURE_CHANGE_VALUE = 100f;

			public const float TAP_REFILL_TIME = 1f;

			public const float BIG_PHIAL_PORTION_SIZE = 0.1f;

			public const float SABATIER_REQUIRED_TEMPERATURE = 400f;

			public const float SABATIER_REQUIRED_PRESSURE = 1000f;

			public const float ALCOHOL_REQUIRED_TEMPERATURE = 50f;

			public const float ALCOHOL_REQUIRED_PRESSURE = 1100f;

			public const float BURNER_TARGET_TEMPERATURE = 78f;
		}

		public class WorkbenchValues
		{
			public const float NOTIFICATION_SPEED_MULTIPLIER = 1.85f;

			/// <summary>
			/// Keep ZOOM_CAMERA_MAX_ZOOM (0.85) above ZOOM_CAMERA_MIN_ZOOM (0.6) so the pair still
			/// spans a range from 0.6 to 0.85.
			/// </summary>
			public const float ZOOM_CAMERA_MAX_ZOOM = 0.85f;

			public const float ZOOM_CAMERA_MIN_ZOOM = 0.6f;

			/// <summary>
			/// TOOL_UPGRADE_TIME (30) is twice TOOL_REPAIR_TIME (15) and equals
			/// ROCKET_ASSEMBLY_TIME.
			/// </summary>
			public const float TOOL_UPGRADE_TIME = 30f;

			public const float TOOL_REPAIR_TIME = 15f;

			public const float ROCKET_ASSEMBLY_TIME = 30f;
		}

		public class SleepValues
		{
			public const int HOURS_TO_SLEEP_DEPRIVATION = 16;

			public const int HOURS_TO_REGENERATE_SLEEP_DEPRIVATION = 7;
		}

		public class BuldingDamageValues
		{
			public const float HULL_DAMAGE_REPAIR_VALUE = 450f;

			public const float HULL_DAMAGE_FADEOUT_DURATION = 2f;
		}

		public class UtilsValues
		{
			public const float CAMERA_BLEND_DURATION = 3.5f;
		}

		public class ElecSubsValue
		{
			/// <summary>
			/// Each per-hour limit is six times its per-10-minute limit: 6000 = 6 × 1000 for the
			/// water device and 12000 = 6 × 2000 for the battery. Change both values of a pair
			/// together to keep them consistent.
			/// </summary>
			public const float MAX_SPEED_PER_HOUR_WATER_DEVICE = 6000f;

			public const float MAX_SPEED_PER_10MIN_WATER_DEVICE = 1000f;

			public const float MAX_SPEED_PER_HOUR_BATTERY = 12000f;

			public const float MAX_SPEED_PER_10MIN_BATTERY = 2000f;

			public const float WELL_UPGRADE_METHANE_PRODUCTION = 1f;

			public const float WELL_UPGRADE_OXYGEN_PRODUCTION = 2f;

			public const float WELL_UPGRADE_WATER_PRODUCTION = 6f;

			public const float BATTERY_OUTDOOR_UPGRADE_CAPACITY = 270f;

			public const float MAX_STORE_VALUE_TO_CHANGE_SUBSTANCE = 0.04f;

			public const float BATTERY_OUTDOOR_UPGRADE_BONUS_CAPACITY = 30f;

			public const float BATTERY_OUTDOOR_BONUS_CAPACITY = 20f;

			public const float SCRUBBER_OXYGEN_PRODUCTION = 15f;

			/// <summary>
			/// At 2.083 per 10 minutes the usage comes to about 12.5 per hour (6 × 2.083 = 12.498);
			/// the escape-helmet figure of 15 per 10 minutes is about 7.2 times that.
			/// </summary>
			public const float PLAYER_OXYGEN_USAGE_FOR_10MIN = 2.083f;

			public const float PLAYER_OXYGEN_ESCAPE_HELMET_FOR_10MIN = 15f;

			public const float OXYGEN_PER_1_VOLUME = 8f;

			public const float ROVER_CRAIN_ENERGY_USE_PER_HOUR = 5f;

			public const float VEHICLE_DRIVING_ENERGY_USE_PER_HOUR = 10f;
		}

		public class NotificationValue
		{
			public const float HIDE_TIME = 5f;

			/// <summary>
			/// Priorities run HIGH (100) &gt; MEDOUM (50) &gt; LOW (10), which leaves room between
			/// them for further levels.
			/// </summary>
			public const int HIGH_PRIORITY = 100;

			public const int MEDOUM_PRIORITY = 50;

			public const int LOW_PRIORITY = 10;
		}

		public class TouchscreenValue
		{
			public const float HIDE_TIME = 0.5f;

			public const float SHOW_TIME = 0.5f;
		}

		public class BuildSystemValue
		{
			/// <summary>
			/// This value is a fraction (0.3, that is 30%), while
			/// MINIMUM_PROCENTAGE_OF_PRESSURE_TO_BREATHING uses a 0–100 scale (20), so check the
			/// scale before comparing either with a computed ratio.
			/// </summary>
			public const float MAX_HP_PROCENTAGE_TO_LOOSE_PRESSURE = 0.3f;

			public const float ROOM_PRESSURE_RAISE = 2000f;

			public const float ROOM_PRESSURE_DROP = 640f;

			/// <summary>
			/// ROOM_PRESSURE_DROP_OUTSIDE (8000) is 12.5 times ROOM_PRESSURE_DROP (640), and
			/// ROOM_TEMPERATURE_DROP_OUTSIDE (5000) is 200 times ROOM_TEMPERATURE_DROP (25).
			/// </summary>
			public const float ROOM_PRESSURE_DROP_OUTSIDE = 8000f;

			public const float ROOM_PRESSURE_DECOMPRESS = 2000f;

			public const float MINIMUM_PROCENTAGE_OF_PRESSURE_TO_BREATHING = 20f;

			public const float ROOM_TEMPERATURE_DROP_OUTSIDE = 5000f;

			public const float TARGET_TEMPERATURE = 21f;

			public const float ROOM_TEMPERATURE_RAISE = 75f;

			public const float ROOM_TEMPERATURE_DROP = 25f;
		}

		public class CableSystemValue
		{
			public const int INDEX_TO_INSERT_NODE = 3;

			public const float DRAW_CABLE_PLAYER_BACKWARD_SHIFT = -1.65f;
		}

		public class PlayerValue
		{
			/// <summary>
			/// CROUCH_COLLIDER_RADIUS and STANDARD_COLLIDER_RADIUS hold the same value (0.35); a
			/// different crouch width needs this constant changed.
			/// </summary>
			public const float CROUCH_COLLIDER_RADIUS = 0.35f;

			public const float STANDARD_COLLIDER_RADIUS = 0.35f;

			public const float HEALTH_PAUSE_TIME = 20.1f;

			public const float STAMINA_PAUSE_TIME = 0.7f;

			public const float HUNGER_CONSUME_MULTIPLIER = 6f;

			public const float THIRST_CONSUME_MULTIPLIER = 1.5f;

			public const float OXYGEN_CONSUME_MULTIPLIER = 1f;

			public const float BASE_COMSUMPTION_RATE = 3f;
		}

		public class RoverValue
		{
			public const float MAX_ROCK_MASS_TO_GRAB = 1.6E+16f;

			public const string OXYGEN_EXTENSION_NAME = "RoverOxExtension";

			/// <summary>
			/// This string matches BatteryType.ROVER_BATTERY, so keep the two in step if either
			/// changes.
			/// </summary>
			public const string POWER_EXTENSION_NAME = "RoverPowerExtension";

			public const float BATTERY_EXTENSION_VALUE = 120f;

			public const float OXYGEN_EXTENSION_VALUE = 100f;

			public const string ROVER_BUILDING_NAME = "RoverBuilding";
		}

		public class DragableValue
		{
			public const float ROTATE_SPEED = 3.5f;
		}

		/// <summary>
		/// Every Unity layer index from 0 to 31 appears exactly once, and the built-in layers sit
		/// at 0, 1, 2, 4 and 5 as DEFAULT, TRANSPARENT_FX, IGNORE_RAYCAST, WATER and UI. A
		/// LayerMask for one layer is 1 &lt;&lt; index; for example PLAYER_LAYER 24 gives 1
		/// &lt;&lt; 24 = 16777216.
		/// </summary>
		public class LayerValue
		{
			public const int DEFAULT = 0;

			public const int TRANSPARENT_FX = 1;

			public const int IGNORE_RAYCAST = 2;

			public const int EMPTY3 = 3;

			public const int WATER = 4;

			public const int UI = 5;

			public const int MINERDETECTOR = 6;

			public const int OUTPOST_ROOM_SYSTEM = 7;

			public const int MINIMAP = 8;

			public const int PATH_WORKBENCH = 9;

			public const int FIRST_PERSON = 10;

			public const int PICKUP = 11;

			public const int HITBOX = 12;

			public const int PLACE_POS_WORKBENCH = 13;

			public const int BUILDING_PIECE = 14;

			public const int ONLY_RAYCAST_OUTLINE = 15;

			public const int POST_PROCESSING = 16;

			public const int BUILDINGS_INTSIDES = 17;

			public const int EMPTY1 = 18;

			public const int TRAX = 19;

			public const int UI_HUD = 20;

			public const int CRAIN_COLLIDERS = 21;

			public const int MAPMAGIC = 22;

			public const int MINIMAP_HIDE = 23;

			public const int PLAYER_LAYER = 24;

			public const int SKALY = 25;

			public const int WHEELS_COLIDER_IGNORE = 26;

			public const int EXPLOSION_EFFECT = 27;

			public const int ONLY_HELMET = 28;

			public const int SPOTTY = 29;

			public const int BUILDINGS_OUTSIDES = 30;

			/// <summary>
			/// 31 is the highest layer index Unity allows, and 1 &lt;&lt; 31 as an int is negative
			/// (-2147483648).
			/// </summary>
			public const int NOT_RENDERER = 31;
		}

		public class GreenHouseValue
		{
			public const int FIELD_MAX_SOIL = 18;

			public const float GRAIN_BONUS_MAX = 0.5f;

			public const float GRAIN_BONUS_PARAMETER = 250f;

			public const float PLANT_CONDITION_TO_GRAIN_BONUS = 0.9f;

			public const float BAD_DEVICE_MINUS_PLANT_GROW = 0.25f;

			/// <summary>
			/// DURABILITY_LOSS carries its own sign (-10) and DURABILITY_GAIN is the same size but
			/// positive (10), so either can be added to a value directly.
			/// </summary>
			public const float DURABILITY_LOSS = -10f;

			public const float DURABILITY_GAIN = 10f;

			public const float PLANT_SPEED_MODIFIER = 1f;
		}

		public class SaveValue
		{
			public const int SAVE_VERSION = 45;

			public const int PLAYER_PROFILE_SAVE_VERSION = 9;

			public const int REVIRED_DATA_VERSION = 41;
		}

		public class UI
		{
			/// <summary>
			/// Both are const bool with opposite values, so flipping one needs a rebuild of every
			/// assembly that reads it.
			/// </summary>
			public const bool DISABLE_ALL_HUD_HELMET_REMOVE = false;

			public const bool DISABLE_PART_OF_HUD_HELMET_REMOVE = true;
		}

		public class ToolsValue
		{
			/// <summary>
			/// BASE_GRINDER_MULTIPLIER (1.5) is the only base tool multiplier above 1.
			/// </summary>
			public const float BASE_GRINDER_MULTIPLIER = 1.5f;

			public const float BASE_WELDER_MULTIPLIER = 1f;

			public const float BASE_DRILL_MULTIPLIER = 1f;

			public const float AIR_COMPRESSOR_CLEANING_STEP = 0.1f;

			public const float AIR_COMPRESSOR_BUILDING_MAXHP_FOR_CLEANING_STEP = 374f;

			public const float AIR_COMPRESSOR_RESOURCES_SOURCE_MAXHP_FOR_CLEANING_STEP = 350f;

			public const float AIR_COMPRESSOR_BOTTLE_USAGE_FOR_CLEANING_STEP = 1f;
		}

		public class ResourcesValue
		{
			public const float SHREDDER_EFFICIENCY = 0.03f;
		}

		/// <summary>
		/// The string text is the key, and several differ from their constant names. DEFAULTICON
		/// holds "Default Icon", MATUSEFULLITEM begins in lowercase ("matUseFullItem") and the
		/// PRAFAB entries use that spelling in their text as well. Editing a string changes the key
		/// itself, not just its label.
		/// </summary>
		public class ItemPropertyValue
		{
			public const string HEALTH_CHANGE = "Health Change";

			public const string THIRST_CHANGE = "Thirst Change";

			public const string HUNGER_CHANGE = "Hunger Change";

			public const string DRUNK_CHANGE = "Drunk Change";

			public const string DEFENSE = "Defense";

			public const string DEFAULTICON = "Default Icon";

			public const string DURABILITY = "Durability";

			public const string AMMO_TYPE = "Ammo Type";

			public const string CONSUME_SOUND = "Consume Sound";

			public const string FUEL_TIME = "Fuel Time";

			public const string BURN_TIME = "Burn Time";

			public const string BURN_RESULT = "Burn Result";

			public const string CAN_DISMANTLE = "Can Dismantle";

			public const string CAN_CONSUME = "Can Consume";

			public const string DISABLE_UNDERWEAR = "Disable Underwear";

			public const string ALLOWS_BUILDING = "Allows Building";

			public const string IS_PLACEABLE = "Is Placeable";

			public const string SCHEDULE_PRAFAB_PATH = "Schedule Prafab Path";

			public const string SCHEDULE_REPAIR_PRAFAB_PATH = "Schedule Repair Prafab Path";

			public const string WORKBENCH_ELE_PRAFAB_PATH = "Workbench Ele Prafab Path";

			public const string SCHEDULE_CREATE_NAME = "Schedule Create Name";

			public const string WORKBENCH_ELEMENTS_LIST = "Workbench Elements List";

			public const string WORKBENCH_ELE_TYPE = "Workbench Ele Type";

			public const string OXYGEN_AMOUNT = "Oxygen Amount";

			public const string OXYGEN_PRIORITY = "Oxygen Priority";

			public const string GHNEXTSTAGE = "GHNextStage";

			public const string GHTIMETOGROW = "GHTimeToGrow";

			public const string GHGROWSTATUS = "GHGrowStatus";

			public const string GHPLANT = "GHPlant";

			public const string GHGRAINBONUS = "GHGrainBonus";

			public const string GHWATER = "GHWater";

			public const string GHNITROGEN = "GHNitrogen";

			public const string GHLIGHT = "GHLight";

			public const string GHCO2 = "GHCO2";

			public const string GHFRUITCOUNT = "GHFruitCount";

			public const string GHWASTE = "GHWaste";

			public const string GHSEEDCOUNT = "GHSeedCount";

			public const string GHSEEDNAME = "GHSeedName";

			public const string GHFRUITNAME = "GHFruitName";

			public const string GHSPECIES = "GHSpecies";

			public const string GHWASTEEARTH = "GHWasteEarth";

			public const string GHSPEEDBONUS = "GHSpeedBonus";

			public const string GHSEEDSBONUS = "GHSeedsBonus";

			public const string MATUSE = "MatUse";

			public const string OXYGEN = "Oxygen";

			public const string METHANE = "Methane";

			public const string USEONWORKBENCH = "UseOnWorkbench";

			public const string USEONCHEMLAB = "UseOnChemlab";

			public const string MATUSEFULLITEM = "matUseFullItem";

			public const string UPGRADABLE = "Upgradable";

			public const string TOOLLEVEL = "ToolLevel";

			public const string GHPLANTNAME = "GHPlantName";

			public const string PLANTSCRATE = "PlantsCrate";

			public const string GHPREVSTAGE = "GHPrevStage";

			public const string GHO2PRODUCTION = "GHO2Production";

			public const string TAKEN = "Taken";

			public const string UPDATEDATE = "UpdateDate";

			public const string BUILDMATERIAL = "BuildMaterial";

			public const string BUILDINGNAME = "BuildingName";

			public const string PLANTMAXSTAGE = "PlantMaxStage";

			public const string CAN_USE = "Can Use";

			public const string GHREGROWSTATUS = "GHRegrowStatus";

			public const string ACTIVATED = "Activated";

			public const string MODELTYPE = "ModelType";

			public const string DURABILITY_ON_PRINT = "DurabilityOnPrint";

			public const string ITEM_PACK = "ItemPack";

			public const string CAN_OPEN = "Can Open";

			public const string BOX = "Box";

			public const string CONTAIN_BOARDS = "Contain boards";

			public const string CAN_REPAIR = "Can Repair";

			public const string BOARD = "Board";

			public const string DURABILITY_BEFORE_WITHER = "DurabilityBeforeWither";

			public const string ASSEMBLED = "Assembled";

			public const string TECHTREE_PENDRIVE = "TechtreePendrive";

			public const string TECHTREE_TIME_TO_RESEARCH_PACKAGE = "TechTreeTimeToResearchPackage";
		}

		public class PlayerPrefsValue
		{
			/// <summary>
			/// Each key string pairs with an int flag value of 1. IS_BASE_TUTORIAL_COMPLETED holds
			/// the text "IsBaseTutorialFinished", so the text, not the constant name, decides which
			/// stored entry is meant.
			/// </summary>
			public const string LAST_SAVE = "LastSave";

			public const string IS_CAMPAIGN_FINISHED = "IsCampaignFinished";

			public const int CAMPAIGN_FINISHED = 1;

			public const string IS_BASE_TUTORIAL_COMPLETED = "IsBaseTutorialFinished";

			public const int BASE_TUTORIAL_COMPLETED = 1;

			public const string IS_TUTORIAL_POPUP_SHOWN = "IsTutorialPopupShown";

			public const int TUTORIAL_POPUP_SHOWN = 1;
		}

		public class ItemNameValues
		{
			/// <summary>
			/// BATTERY_CELL has the same text as BatteryType.SUIT_BATTER; HELMET, BROKEN_HELMET and
			/// REPAIRING_KIT hold texts that differ from their constant names.
			/// </summary>
			public const string BATTERY_CELL = "SuitBattery";

			public const string OXYGEN_BOTTLE = "Oxygen Bottle";

			public const string HELMET = "Basic Space Helmet";

			public const string BROKEN_HELMET = "Broken Space Helmet";

			public const string WATER_BOTTLE = "Water Bottle";

			public const string REPAIRING_KIT = "HelmetRepairingKit";
		}

		public class TechTabletWeightValues
		{
			/// <summary>
			/// Weights rise from I (10) to VIII (31870000) and then drop to IX (5) and X (1); all
			/// ten added together make 33707516, well within int range.
			/// </summary>
			public const int TECHTABLET_WEIGHT_I = 10;

			public const int TECHTABLET_WEIGHT_II = 300;

			public const int TECHTABLET_WEIGHT_III = 1200;

			public const int TECHTABLET_WEIGHT_IV = 7000;

			public const int TECHTABLET_WEIGHT_V = 100000;

			public const int TECHTABLET_WEIGHT_VI = 200000;

			public const int TECHTABLET_WEIGHT_VII = 1529000;

			public const int TECHTABLET_WEIGHT_VIII = 31870000;

			public const int TECHTABLET_WEIGHT_IX = 5;

			public const int TECHTABLET_WEIGHT_X = 1;
		}

		public class ToolDurabilityValues
		{
			/// <summary>
			/// Multipliers range from 0.25 for the drill to 2.5 for the remote controller, water
			/// detector and air compressor; a value of 1 leaves what it scales unchanged.
			/// </summary>
			public const float SEED_TOOL_DURABILITY_MULTIPLIER = 1f;

			public const float REMOTE_CONTROLLER_DURABILITY_MULTIPLIER = 2.5f;

			public const float DRILL_DURABILITY_MULTIPLIER = 0.25f;

			public const float GRINDER_DURABILITY_MULTIPLIER = 0.5f;

			public const float WELDER_DURABILITY_MULTIPLIER = 1f;

			public const float WATER_DETECTOR_DURABILITY_MULTIPLIER = 2.5f;

			public const float DETONATOR_DURABILITY_MULTIPLIER = 1f;

			public const float AIR_COMPRESSOR_DURABILITY_MULTIPLIER = 2.5f;

			public const float EXTINGUISHER_DURABILITY_MULTIPLIER = 1f;

			public const float CORDLESS_DRILL_DURABILITY_MULTIPLIER = 1f;
		}

		public class BatteryType
		{
			public const string ROVER_BATTERY = "RoverPowerExtension";

			public const string SUIT_BATTER = "SuitBattery";

			public const string TRUCK_BATTERY = "TruckBattery";

			public const string NONE = "None";

			/// <summary>
			/// Builds a new list on each call from the same literals as the four constants, in
			/// declaration order, so a caller can change the returned list without affecting other
			/// callers. A new constant must also be added here to appear in the list.
			/// </summary>
			public static System.Collections.Generic.List<string> GetValues()
			{
				return new System.Collections.Generic.List<string> { "RoverPowerExtension", "SuitBattery", "TruckBattery", "None" };
			}
		}

		/// <summary>
		/// Several constant names differ from their text: BLOWTORCH holds "Welder", JACK_HAMMER
		/// holds "HandDrill", SPECTRAL_DETECTOR holds "WaterDetector" and ROCKET holds "RocketKit".
		/// </summary>
		public class ToolsName
		{
			public const string NONE = "None";

			public const string BLOWTORCH = "Welder";

			public const string JACK_HAMMER = "HandDrill";

			public const string GRINDER = "Grinder";

			public const string EXTINGUISHER = "Extinguisher";

			public const string SPECTRAL_DETECTOR = "WaterDetector";

			public const string OTHERS = "Others";

			public const string DETONATOR = "Detonator";

			public const string ROVER_CONTROLLER = "RoverController";

			public const string SEED_TOOL = "SeedTool";

			public const string AIR_COMPRESSOR_TOOL = "AirCompressorTool";

			public const string CORDLESS_DRILL = "CordlessDrill";

			public const string ROCKET = "RocketKit";

			/// <summary>
			/// Filled once by the static constructor before ToolsName is first used; it maps each
			/// listed PlayerTools value to its name string.
			/// </summary>
			public static System.Collections.Generic.Dictionary<PlayerTools, string> ToolsNames;

			static ToolsName()
			{
				System.Collections.Generic.Dictionary<PlayerTools,string> dictionary = new System.Collections.Generic.Dictionary<PlayerTools, string>();
				// Three kit values share the text "RocketKit", so going back from a string to a
				// single PlayerTools value is not one-to-one.
				dictionary.Add(PlayerTools.RocketKit, "RocketKit");
				dictionary.Add(PlayerTools.SolidRocketAKit, "RocketKit");
				dictionary.Add(PlayerTools.SolidRocketBKit, "RocketKit");
				// Dictionary.Add throws on a repeated key. Inside this static constructor that
				// would surface as a TypeInitializationException on first use of ToolsName, so
				// each PlayerTools value may be added only once.
				dictionary.Add(PlayerTools.None, "None");
				dictionary.Add(PlayerTools.Welder, "Welder");
				dictionary.Add(PlayerTools.HandDrill, "HandDrill");
				dictionary.Add(PlayerTools.Grinder, "Grinder");
				dictionary.Add(PlayerTools.Extinguisher, "Extinguisher");
				dictionary.Add(PlayerTools.WaterDetector, "WaterDetector");
				dictionary.Add(PlayerTools.Others, "Others");
				dictionary.Add(PlayerTools.Detonator, "Detonator");
				dictionary.Add(PlayerTools.RoverController, "RoverController");
				dictionary.Add(PlayerTools.SeedTool, "SeedTool");
				dictionary.Add(PlayerTools.AirCompressorTool, "AirCompressorTool");
				dictionary.Add(PlayerTools.CordlessDrill, "CordlessDrill");
				ToolsNames = dictionary;
			}
		}

		/// <summary>
		/// Unlike the other nested groups this one is a static class, so it cannot be instantiated.
		/// </summary>
		public static class LogCategory
		{
			public const string ACHIEVEMENTS = "[Achievements]";

			public const string STARTUP = "[Startup]";

			public const string INPUT = "[Input]";

			public const string PLAYER_STATE = "[Player State]";

			public const string MESSAGES = "[Messages]";

			public const string WEATHER = "[Weather]";
		}
	}
}
