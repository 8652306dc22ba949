/*
 * Collects gameplay statistics: a singleton component owns eleven serializable groups of keyed
 * records and fills them from game and timer events. Init fetches the GameEvents singleton, and in
 * FreePlay only, AssignEvents binds each group's handlers to its delegates; OnDestroy unbinds
 * them. Each handler adds a record to a DictionaryLists, and many also award exp, mostly through
 * SendActivityToDevPoints. SaveStatisticsData stores each group as '@'-joined JSON segments under
 * an ES2 key, with copies through PlayerPrefsManager, and LoadStatisticsData reads them back,
 * falling back to empty lists. A group's lists must exist before its handlers run, whether from
 * initAll, a Load or ResetAllStatisticsData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Evlemex.OccupyMars.TechTree;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;

namespace Statistics
{
	/// <summary>
	/// Singleton component that owns one instance of each statistics group below. Its public group
	/// fields are what AssignEvents binds, SaveStatisticsData writes and LoadStatisticsData fills.
	/// </summary>
	public class GlobalStatistics : MonoSingleton<GlobalStatistics>
	{
		/// <summary>
		/// Vehicle counters and amounts, each list keyed by a VehicleType name or by a fixed label.
		/// Save and Load exchange them as nine '@'-separated JSON segments, and both methods must
		/// use the same order.
		/// </summary>
		[Serializable]
		public class VehicleStatistics : ISaveLoad
		{
			/// <summary>
			/// Times a vehicle of each type was entered; every entry event adds a record of 1 under
			/// the type's enum name.
			/// </summary>
			[Header("Vehicles statistics")]
			public DictionaryLists<DictionaryListsUlong> vehicleEnterCount;
			/// <summary>
			/// Distance per vehicle type, stored as a whole number: OnVehicleDistanceTraveled casts
			/// the float to ulong, so 12.7 is recorded as 12.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> vehicleDistanceTraveled;
			public DictionaryLists<DictionaryListsUlong> vehicleFellOffCount;
			public DictionaryLists<DictionaryListsUlong> vehicleDestroyedCount;
			/// <summary>
			/// Completed recharges per vehicle type, one record of 1 per OnVehicleRechargeCompleted
			/// event.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> vehicleRechargeSesion;
			public DictionaryLists<DictionaryListsUlong> trailerChange;
			/// <summary>
			/// Rover-controller time under the single key RoverController, taken from the int
			/// passed to OnRoverControllerEnd.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> timeinRoverController;
			/// <summary>
			/// Power received per vehicle type. Only positive amounts reach it; see
			/// OnVehicleGetPower.
			/// </summary>
			public DictionaryLists<DictionaryListsFloat> powerCharged;
			/// <summary>
			/// Unloaded trailer amounts under the single key trailerUnload, kept as floats so
			/// fractions are kept.
			/// </summary>
			public DictionaryLists<DictionaryListsFloat> semiTrailerUnloaded;

			/// <summary>
			/// Reused buffer for Save. It is cleared at the start of every call, and ToString
			/// returns a new string, so a string returned earlier is not changed by a later save.
			/// </summary>
			private StringBuilder stringBuilder = new StringBuilder();

			/// <summary>
			/// Replaces every list with a new empty one, dropping all counts. Load calls it when
			/// the saved string has too few segments.
			/// </summary>
			public void Init()
			{
				vehicleEnterCount = new DictionaryLists<DictionaryListsUlong>();
				vehicleDistanceTraveled = new DictionaryLists<DictionaryListsUlong>();
				vehicleFellOffCount = new DictionaryLists<DictionaryListsUlong>();
				vehicleDestroyedCount = new DictionaryLists<DictionaryListsUlong>();
				vehicleRechargeSesion = new DictionaryLists<DictionaryListsUlong>();
				trailerChange = new DictionaryLists<DictionaryListsUlong>();
				timeinRoverController = new DictionaryLists<DictionaryListsUlong>();
				powerCharged = new DictionaryLists<DictionaryListsFloat>();
				semiTrailerUnloaded = new DictionaryLists<DictionaryListsFloat>();
			}

			/// <summary>
			/// Writes the lists in a fixed order that is not the field order: semiTrailerUnloaded
			/// is segment 7 and powerCharged is last, at segment 8. Load reads by these indexes, so
			/// moving, adding or removing a segment here needs the same change in Load.
			/// </summary>
			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(vehicleEnterCount.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(vehicleDistanceTraveled.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(vehicleFellOffCount.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(vehicleDestroyedCount.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(vehicleRechargeSesion.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(trailerChange.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(timeinRoverController.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(semiTrailerUnloaded.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(powerCharged.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Rebuilds the lists from a Save string. Fewer than eight segments resets everything.
			/// Exactly eight loads segments 0 to 7 and starts powerCharged empty. Nine or more also
			/// loads powerCharged from segment 8, and any further segments are ignored.
			/// </summary>
			public void Load(string load)
			{
				// The segment indexes only line up while no JSON segment contains '@'. An empty
				// string splits into one empty segment, so Load("") takes the reset branch.
				string[] segments = load.Split('@');
				if (segments.Length < 8)
				{
					Init();
				}
				else
				{
					if (segments.Length < 9)
					{
						powerCharged = new DictionaryLists<DictionaryListsFloat>();
					}
					else
					{
						powerCharged = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[8]);
					}
					// Indexes 0 to 7 mirror the write order in Save. JsonUtility.FromJson builds a
					// new object for each list, replacing the old reference.
					vehicleEnterCount = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[0]);
					vehicleDistanceTraveled = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[1]);
					vehicleFellOffCount = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[2]);
					vehicleDestroyedCount = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[3]);
					vehicleRechargeSesion = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[4]);
					trailerChange = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[5]);
					timeinRoverController = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[6]);
					semiTrailerUnloaded = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[7]);
				}
			}

			/// <summary>
			/// Counts an entry by adding a record of 1 under the VehicleType name. The destroyed,
			/// recharged and fell-off handlers follow the same pattern with their own lists.
			/// </summary>
			public void OnVehicleEnter(VehicleType type)
			{
				vehicleEnterCount.AddRecord(type.ToString(), new DictionaryListsUlong(1uL));
			}

			public void OnVehicleDestroyed(VehicleType type)
			{
				vehicleDestroyedCount.AddRecord(type.ToString(), new DictionaryListsUlong(1uL));
			}

			public void OnVehicleRecharged(VehicleType type)
			{
				vehicleRechargeSesion.AddRecord(type.ToString(), new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// Counts trailer changes under the single key trailerchange, with no exp.
			/// </summary>
			public void OnTrailerChange()
			{
				trailerChange.AddRecord("trailerchange", new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// Records the unloaded amount and passes the same amount as activity units for
			/// UnloadTrailerRover, so an unload of 3.5 is worth 3.5 units.
			/// </summary>
			public void OnSemiTrailerUnload(float amount)
			{
				semiTrailerUnloaded.AddRecord("trailerUnload", new DictionaryListsFloat(amount));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.UnloadTrailerRover, amount);
			}

			/// <summary>
			/// Fell-off events are counted per vehicle type and award no exp.
			/// </summary>
			public void OnVehicleFellOff(VehicleType type)
			{
				vehicleFellOffCount.AddRecord(type.ToString(), new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// The cast drops any fraction of the distance before it is stored.
			/// </summary>
			public void OnVehicleDistanceTraveled(VehicleType type, float distance)
			{
				vehicleDistanceTraveled.AddRecord(type.ToString(), new DictionaryListsUlong((ulong)distance));
			}

			/// <summary>
			/// The int is cast to ulong as it stands before being stored under RoverController.
			/// </summary>
			public void OnRoverControllerEnd(int time)
			{
				timeinRoverController.AddRecord("RoverController", new DictionaryListsUlong((ulong)time));
			}

			/// <summary>
			/// Zero or negative power is ignored completely: nothing is stored and no
			/// VehicleRecharge exp is sent. A positive amount is both stored and used as the
			/// activity units.
			/// </summary>
			public void OnVehicleGetPower(VehicleType type, float power)
			{
				if (power > 0f)
				{
					powerCharged.AddRecord(type.ToString(), new DictionaryListsFloat(power));
					SendActivityToDevPoints(TechTreeEnums.ActivityType.VehicleRecharge, power);
				}
			}
		}

		/// <summary>
		/// Workbench, chemistry and tech-tree table usage, kept as seven '@'-separated JSON
		/// segments. Every list holds ulong counts keyed by the names the events pass in.
		/// </summary>
		[Serializable]
		public class TableStatistics : ISaveLoad
		{
			[Header("Tables Statistics")]
			public DictionaryLists<DictionaryListsUlong> boardsRepaired;
			public DictionaryLists<DictionaryListsUlong> tabletRepaired;
			public DictionaryLists<DictionaryListsUlong> boardsStartedRepair;
			public DictionaryLists<DictionaryListsUlong> productsCreated;
			public DictionaryLists<DictionaryListsUlong> tablesEntered;
			public DictionaryLists<DictionaryListsUlong> partsRepaired;
			/// <summary>
			/// Tech-tree table uses, keyed by category name plus package name; see
			/// OnTechTreeTableUse.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> techTreeTableUsed;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				boardsRepaired = new DictionaryLists<DictionaryListsUlong>();
				tabletRepaired = new DictionaryLists<DictionaryListsUlong>();
				boardsStartedRepair = new DictionaryLists<DictionaryListsUlong>();
				productsCreated = new DictionaryLists<DictionaryListsUlong>();
				tablesEntered = new DictionaryLists<DictionaryListsUlong>();
				partsRepaired = new DictionaryLists<DictionaryListsUlong>();
				techTreeTableUsed = new DictionaryLists<DictionaryListsUlong>();
			}

			/// <summary>
			/// Segment order is boardsRepaired, boardsStartedRepair, productsCreated,
			/// tablesEntered, partsRepaired, tabletRepaired, techTreeTableUsed. This differs from
			/// field order, and Load reads the same indexes.
			/// </summary>
			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(boardsRepaired.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(boardsStartedRepair.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(productsCreated.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(tablesEntered.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(partsRepaired.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(tabletRepaired.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(techTreeTableUsed.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Needs all seven segments; anything shorter, including the empty string, resets every
			/// list through Init. Extra segments are ignored.
			/// </summary>
			public void Load(string load)
			{
				string[] segments = load.Split('@');
				if (segments.Length < 7)
				{
					Init();
				}
				else
				{
					boardsRepaired = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[0]);
					boardsStartedRepair = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[1]);
					productsCreated = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[2]);
					tablesEntered = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[3]);
					partsRepaired = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[4]);
					tabletRepaired = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[5]);
					techTreeTableUsed = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[6]);
				}
			}

			/// <summary>
			/// Counts the repair under the board name and awards one unit of BoardRepairedWorkbench
			/// exp. The tablet, product and part handlers work the same way with their own activity
			/// types.
			/// </summary>
			public void OnBoardRepaired(string name)
			{
				boardsRepaired.AddRecord(name, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.BoardRepairedWorkbench);
			}

			public void OnTabletRepaired(string name)
			{
				tabletRepaired.AddRecord(name, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.TabletRepairedWorkbench);
			}

			/// <summary>
			/// Only counts the started repair; unlike the finished-repair handlers, it sends no
			/// exp.
			/// </summary>
			public void OnBoardStartRepair(string name)
			{
				boardsStartedRepair.AddRecord(name, new DictionaryListsUlong(1uL));
			}

			public void OnProductCreated(string type)
			{
				productsCreated.AddRecord(type, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.ProductCreatedChemlab);
			}

			public void OnPartRepaired(string type)
			{
				partsRepaired.AddRecord(type, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.PartRepairedWorkbench);
			}

			/// <summary>
			/// Counts one entry per TableType name, with no exp.
			/// </summary>
			public void OnTableEnter(TableType type)
			{
				tablesEntered.AddRecord(type.ToString(), new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// Counts one use under a combined key, then awards exp for the category, using expSize
			/// as the activity units.
			/// </summary>
			public void OnTechTreeTableUse(TechTreeEnums.Category type, string packageName, float expSize)
			{
				// The key joins the category name and the package name with one space. Chemistry
				// with package X and expSize 2.5 counts under "Chemistry X" and sends 2.5 units of
				// TechTableUseChemistry.
				techTreeTableUsed.AddRecord(type.ToString() + " " + packageName, new DictionaryListsUlong(1uL));
				// Only the five listed categories give exp; any other Category value is counted
				// above but awards nothing.
				switch (type)
				{
				case TechTreeEnums.Category.Botany:
					SendActivityToDevPoints(TechTreeEnums.ActivityType.TechTableUseBotany, expSize);
					break;
				case TechTreeEnums.Category.Chemistry:
					SendActivityToDevPoints(TechTreeEnums.ActivityType.TechTableUseChemistry, expSize);
					break;
				case TechTreeEnums.Category.Electricity:
					SendActivityToDevPoints(TechTreeEnums.ActivityType.TechTableUseElectricity, expSize);
					break;
				case TechTreeEnums.Category.Materials:
					SendActivityToDevPoints(TechTreeEnums.ActivityType.TechTableUseMaterials, expSize);
					break;
				case TechTreeEnums.Category.Mechanics:
					SendActivityToDevPoints(TechTreeEnums.ActivityType.TechTableUseMechanics, expSize);
					break;
				}
			}
		}

		/// <summary>
		/// Construction, destruction and presence in buildings, keyed by the building id strings
		/// the events pass. Save and Load use seven '@'-separated segments.
		/// </summary>
		[Serializable]
		public class BuildingsStatistics : ISaveLoad
		{
			[Header("Buildings Statistics")]
			public DictionaryLists<DictionaryListsUlong> buildingsStartedBuilding;
			public DictionaryLists<DictionaryListsUlong> buildingsFinishedBuilding;
			public DictionaryLists<DictionaryListsUlong> buildingsDestroyed;
			/// <summary>
			/// Time spent in each building, recorded from OnBuildingStay as whole units with the
			/// fraction dropped.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> buildingPlayerStayTime;
			public DictionaryLists<DictionaryListsUlong> buildingEnterCount;
			public DictionaryLists<DictionaryListsUlong> buildingFinishedByRover;
			/// <summary>
			/// Pieces built inside others. Each entry is keyed by the container name, and each
			/// record pairs the built item's name with a count of 1.
			/// </summary>
			public DictionaryLists<DictionaryListsStringUlongPair> buildedInside;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				buildingsStartedBuilding = new DictionaryLists<DictionaryListsUlong>();
				buildingsFinishedBuilding = new DictionaryLists<DictionaryListsUlong>();
				buildingsDestroyed = new DictionaryLists<DictionaryListsUlong>();
				buildingPlayerStayTime = new DictionaryLists<DictionaryListsUlong>();
				buildingEnterCount = new DictionaryLists<DictionaryListsUlong>();
				buildingFinishedByRover = new DictionaryLists<DictionaryListsUlong>();
				buildedInside = new DictionaryLists<DictionaryListsStringUlongPair>();
			}

			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(buildingsStartedBuilding.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(buildingsFinishedBuilding.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(buildingsDestroyed.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(buildingPlayerStayTime.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(buildingEnterCount.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(buildingFinishedByRover.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(buildedInside.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Fewer than six segments resets everything. Exactly six loads segments 0 to 5 and
			/// starts buildedInside empty. Seven or more also reads buildedInside from segment 6.
			/// </summary>
			public void Load(string load)
			{
				string[] segments = load.Split('@');
				if (segments.Length < 6)
				{
					Init();
				}
				else
				{
					if (segments.Length < 7)
					{
						buildedInside = new DictionaryLists<DictionaryListsStringUlongPair>();
					}
					else
					{
						buildedInside = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[6]);
					}
					buildingsStartedBuilding = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[0]);
					buildingsFinishedBuilding = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[1]);
					buildingsDestroyed = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[2]);
					buildingPlayerStayTime = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[3]);
					buildingEnterCount = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[4]);
					buildingFinishedByRover = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[5]);
				}
			}

			/// <summary>
			/// Counts a construction start per id, with no exp; only finishing, by hand or by
			/// rover, is rewarded in the two handlers below.
			/// </summary>
			public void OnBuildingStartBuilding(string id)
			{
				buildingsStartedBuilding.AddRecord(id, new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// Counts the finished building and awards one unit of BuildingFinishedWelder exp. The
			/// rover variant below sends BuildingFinishedByRoverWelder instead.
			/// </summary>
			public void OnBuildingFinishedBuilding(string id)
			{
				buildingsFinishedBuilding.AddRecord(id, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.BuildingFinishedWelder);
			}

			public void OnBuildingFinishedByRover(string id)
			{
				buildingFinishedByRover.AddRecord(id, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.BuildingFinishedByRoverWelder);
			}

			/// <summary>
			/// Destruction counts per id award no exp; entry counts in OnBuildingEnter work the
			/// same way.
			/// </summary>
			public void OnBuildingDestroyed(string id)
			{
				buildingsDestroyed.AddRecord(id, new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// Casting the float time to ulong drops the fraction, so a stay of 59.9 is stored as
			/// 59.
			/// </summary>
			public void OnBuldingStayTime(string id, float time)
			{
				buildingPlayerStayTime.AddRecord(id, new DictionaryListsUlong((ulong)time));
			}

			public void OnBuildingEnter(string id)
			{
				buildingEnterCount.AddRecord(id, new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// Counts what was built inside insideWho and awards one unit of BuildedInsideWelder
			/// exp.
			/// </summary>
			public void OnBuildedInside(string insideWho, string what)
			{
				buildedInside.AddRecord(insideWho, new DictionaryListsStringUlongPair(what, 1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.BuildedInsideWelder);
			}
		}

		/// <summary>
		/// Resource amounts and resource-gathering actions, kept as ten '@'-separated segments.
		/// Most lists count actions under a fixed label or under a tool or rock name.
		/// </summary>
		[Serializable]
		public class ResourcesStatistics : ISaveLoad
		{
			[Header("Resources Statistics")]
			public DictionaryLists<DictionaryListsUlong> totalResourcesCount;
			/// <summary>
			/// Current resource amount per RockResources name, fed by every OnResourceChange value.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> currentResourcesCount;
			public DictionaryLists<DictionaryListsUlong> resourcesGainedFromRS;
			public DictionaryLists<DictionaryListsUlong> destroyedResourceSource;
			public DictionaryLists<DictionaryListsUlong> mineRocks;
			public DictionaryLists<DictionaryListsUlong> findWaterSpot;
			public DictionaryLists<DictionaryListsUlong> scanRocks;
			/// <summary>
			/// Mined rocks per rock type name, saved as the last segment at index 9.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> mineRocksType;
			public DictionaryLists<DictionaryListsUlong> fillWaterBottle;
			public DictionaryLists<DictionaryListsUlong> fillOxygenTank;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				totalResourcesCount = new DictionaryLists<DictionaryListsUlong>();
				currentResourcesCount = new DictionaryLists<DictionaryListsUlong>();
				resourcesGainedFromRS = new DictionaryLists<DictionaryListsUlong>();
				destroyedResourceSource = new DictionaryLists<DictionaryListsUlong>();
				mineRocks = new DictionaryLists<DictionaryListsUlong>();
				findWaterSpot = new DictionaryLists<DictionaryListsUlong>();
				scanRocks = new DictionaryLists<DictionaryListsUlong>();
				mineRocksType = new DictionaryLists<DictionaryListsUlong>();
				fillWaterBottle = new DictionaryLists<DictionaryListsUlong>();
				fillOxygenTank = new DictionaryLists<DictionaryListsUlong>();
			}

			/// <summary>
			/// mineRocksType is written last although it is declared earlier, so its segment is 9,
			/// while fillWaterBottle and fillOxygenTank sit at 7 and 8.
			/// </summary>
			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(totalResourcesCount.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(currentResourcesCount.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(resourcesGainedFromRS.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(destroyedResourceSource.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(mineRocks.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(findWaterSpot.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(scanRocks.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(fillWaterBottle.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(fillOxygenTank.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(mineRocksType.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Fewer than nine segments resets everything and returns early. Exactly nine loads
			/// segments 0 to 8 and starts mineRocksType empty. Ten or more also reads mineRocksType
			/// from segment 9.
			/// </summary>
			public void Load(string load)
			{
				string[] segments = load.Split('@');
				if (segments.Length < 9)
				{
					Init();
					return;
				}
				if (segments.Length < 10)
				{
					mineRocksType = new DictionaryLists<DictionaryListsUlong>();
				}
				else
				{
					mineRocksType = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[9]);
				}
				totalResourcesCount = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[0]);
				currentResourcesCount = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[1]);
				resourcesGainedFromRS = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[2]);
				destroyedResourceSource = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[3]);
				mineRocks = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[4]);
				findWaterSpot = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[5]);
				scanRocks = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[6]);
				fillWaterBottle = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[7]);
				fillOxygenTank = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[8]);
			}

			/// <summary>
			/// Every change reaches currentResourcesCount, while totalResourcesCount only takes
			/// positive changes or changes flagged with removeFromTotal.
			/// </summary>
			public void OnResourceChange(RockResources type, int value, bool removeFromTotal)
			{
				// AddRecord adds to the current count; a loss comes as a negative value and wraps it back down.
				currentResourcesCount.AddRecord(type.ToString(), new DictionaryListsUlong((ulong)value));
				// With value -3 and removeFromTotal false, only the current count changes. With
				// removeFromTotal true, the total gets the same cast value. With value 5, both
				// always change.
				if (value > 0 || removeFromTotal)
				{
					totalResourcesCount.AddRecord(type.ToString(), new DictionaryListsUlong((ulong)value));
				}
			}

			/// <summary>
			/// Counts every gain under the single key ResourceGained and awards one unit of
			/// ResourcefromRSGainSaw exp.
			/// </summary>
			public void OnResourcefromRSGain(string buildingname, string item)
			{
				resourcesGainedFromRS.AddRecord("ResourceGained", new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.ResourcefromRSGainSaw);
			}

			public void OnDestroyedResourceSource(string buildingname)
			{
				destroyedResourceSource.AddRecord(buildingname, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.DestroyedResourceSourceSaw);
			}

			/// <summary>
			/// Counts the mining under the tool name, then picks the activity type by comparing
			/// that name with the Rover member's enum name. A match sends MineRocksRover; any other
			/// string, including unknown ones, sends MineRocksDrill.
			/// </summary>
			public void OnMineRocks(string tool)
			{
				mineRocks.AddRecord(tool, new DictionaryListsUlong(1uL));
				if (tool == TreeDestroyRocksRecipe.Tool.Rover.ToString())
				{
					SendActivityToDevPoints(TechTreeEnums.ActivityType.MineRocksRover);
				}
				else
				{
					SendActivityToDevPoints(TechTreeEnums.ActivityType.MineRocksDrill);
				}
			}

			/// <summary>
			/// Counts water spot finds under one fixed key, with no exp.
			/// </summary>
			public void OnFindWaterSpot()
			{
				findWaterSpot.AddRecord("WaterSpotFind", new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// Every scan is counted, but ScanRockRover exp is sent only when the event says the
			/// rock was scanned for the first time.
			/// </summary>
			public void OnScanRock(bool firstTimeScanned)
			{
				scanRocks.AddRecord("RockScaned", new DictionaryListsUlong(1uL));
				if (firstTimeScanned)
				{
					SendActivityToDevPoints(TechTreeEnums.ActivityType.ScanRockRover);
				}
			}

			/// <summary>
			/// Counts mining by rock type, with no exp; the tool-based count and its exp are
			/// handled in OnMineRocks.
			/// </summary>
			public void OnMineRocksType(string rockType)
			{
				mineRocksType.AddRecord(rockType, new DictionaryListsUlong(1uL));
			}

			/// <summary>
			/// The amount is both stored and used as the activity units for FillWaterBottle.
			/// OnFillOxygenTank does the same for FillOxygenTank.
			/// </summary>
			public void OnFillWaterBottle(ulong amount)
			{
				fillWaterBottle.AddRecord("WaterBottle", new DictionaryListsUlong(amount));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.FillWaterBottle, amount);
			}

			public void OnFillOxygenTank(ulong amount)
			{
				fillOxygenTank.AddRecord("OxygenTank", new DictionaryListsUlong(amount));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.FillOxygenTank, amount);
			}
		}

		/// <summary>
		/// Pipboy window openings per window name, kept as a single segment with no '@' separator.
		/// </summary>
		[Serializable]
		public class UIStatistics : ISaveLoad
		{
			[Header("Pipboy statistics")]
			public DictionaryLists<DictionaryListsUlong> pipboyWindowsOpened;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				pipboyWindowsOpened = new DictionaryLists<DictionaryListsUlong>();
			}

			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(pipboyWindowsOpened.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Only an exact empty string resets; any other string is parsed directly as JSON.
			/// </summary>
			public void Load(string load)
			{
				if (load == string.Empty)
				{
					Init();
				}
				else
				{
					pipboyWindowsOpened = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(load);
				}
			}

			/// <summary>
			/// Adds a count of 1 under the window name; this group sends no exp.
			/// </summary>
			public void OnPipboyWindowOpened(string name)
			{
				pipboyWindowsOpened.AddRecord(name, new DictionaryListsUlong(1uL));
			}
		}

		/// <summary>
		/// Substance network statistics: connection counts tagged by substance, produced amounts,
		/// peaks, current levels by day and night, and solar panel cleanings. They are kept as
		/// sixteen '@'-separated segments.
		/// </summary>
		[Serializable]
		public class ElecSubsStatistics : ISaveLoad
		{
			[Header("Elec Subs statistics")]
			public DictionaryLists<DictionaryListsStringUlongPair> buildingElecSubsSupplied;
			public DictionaryLists<DictionaryListsStringUlongPair> connectedIN;
			public DictionaryLists<DictionaryListsStringUlongPair> disconnectedIN;
			public DictionaryLists<DictionaryListsStringUlongPair> connectedOUT;
			public DictionaryLists<DictionaryListsStringUlongPair> disconnectedOUT;
			/// <summary>
			/// Produced amounts, keyed directly by the three-letter tag with no piece name.
			/// </summary>
			public DictionaryLists<DictionaryListsFloat> producedSubstance;
			/// <summary>
			/// Peak production per tag, shared by the day and night handlers.
			/// </summary>
			public DictionaryLists<DictionaryListsFloat> maxProduction;
			public DictionaryLists<DictionaryListsFloat> maxMagazine;
			/// <summary>
			/// Peak number of inputs connected at once, per piece and tag, maintained by
			/// OnConnectedIn.
			/// </summary>
			public DictionaryLists<DictionaryListsStringUlongPair> maxConnectedIN;
			public DictionaryLists<DictionaryListsFloat> maxSubsUsage;
			/// <summary>
			/// Each current-level list is moved toward the latest reported value per tag by
			/// CurrentValueMethodSub.
			/// </summary>
			public DictionaryLists<DictionaryListsFloat> currentMagazine;
			public DictionaryLists<DictionaryListsFloat> currentProductionDay;
			public DictionaryLists<DictionaryListsFloat> currentSubsUsageDay;
			public DictionaryLists<DictionaryListsFloat> currentProductionNight;
			public DictionaryLists<DictionaryListsFloat> currentSubsUsageNight;
			/// <summary>
			/// Solar panel cleanings per panel name.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> solarPanelCleaned;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				buildingElecSubsSupplied = new DictionaryLists<DictionaryListsStringUlongPair>();
				connectedIN = new DictionaryLists<DictionaryListsStringUlongPair>();
				disconnectedIN = new DictionaryLists<DictionaryListsStringUlongPair>();
				connectedOUT = new DictionaryLists<DictionaryListsStringUlongPair>();
				disconnectedOUT = new DictionaryLists<DictionaryListsStringUlongPair>();
				producedSubstance = new DictionaryLists<DictionaryListsFloat>();
				maxProduction = new DictionaryLists<DictionaryListsFloat>();
				maxMagazine = new DictionaryLists<DictionaryListsFloat>();
				maxConnectedIN = new DictionaryLists<DictionaryListsStringUlongPair>();
				maxSubsUsage = new DictionaryLists<DictionaryListsFloat>();
				currentMagazine = new DictionaryLists<DictionaryListsFloat>();
				currentProductionDay = new DictionaryLists<DictionaryListsFloat>();
				currentSubsUsageDay = new DictionaryLists<DictionaryListsFloat>();
				currentProductionNight = new DictionaryLists<DictionaryListsFloat>();
				currentSubsUsageNight = new DictionaryLists<DictionaryListsFloat>();
				solarPanelCleaned = new DictionaryLists<DictionaryListsUlong>();
			}

			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(buildingElecSubsSupplied.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(connectedIN.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(disconnectedIN.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(connectedOUT.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(disconnectedOUT.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(producedSubstance.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(maxProduction.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(maxMagazine.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(maxConnectedIN.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(maxSubsUsage.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(currentProductionDay.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(currentMagazine.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(currentSubsUsageDay.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(currentProductionNight.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(currentSubsUsageNight.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(solarPanelCleaned.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// All sixteen segments are required, with no partial case: fewer resets every list and
			/// returns. The assignments run in a different order than Save writes, but each reads
			/// the index Save used, so the order of these lines does not matter.
			/// </summary>
			public void Load(string load)
			{
				string[] segments = load.Split('@');
				if (segments.Length < 16)
				{
					Init();
					return;
				}
				maxProduction = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[6]);
				maxMagazine = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[7]);
				maxConnectedIN = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[8]);
				maxSubsUsage = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[9]);
				currentProductionDay = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[10]);
				currentMagazine = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[11]);
				currentSubsUsageDay = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[12]);
				currentProductionNight = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[13]);
				currentSubsUsageNight = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[14]);
				solarPanelCleaned = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[15]);
				buildingElecSubsSupplied = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[0]);
				connectedIN = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[1]);
				disconnectedIN = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[2]);
				connectedOUT = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[3]);
				disconnectedOUT = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[4]);
				producedSubstance = JsonUtility.FromJson<DictionaryLists<DictionaryListsFloat>>(segments[5]);
			}

			/// <summary>
			/// Maps the substance type to a tag (Wat, Pow, Oxy, Met, or Und for None), adds a count
			/// of 1 for that tag under the piece name in the given list, and returns the tag. Every
			/// connect, disconnect and supply handler goes through it.
			/// </summary>
			private string subMethod(DictionaryLists<DictionaryListsStringUlongPair> dictonary, BuildingPiece piece, SubstanceType subsType)
			{
				if (subsType == SubstanceType.Water)
				{
					dictonary.AddRecord(piece.Name, new DictionaryListsStringUlongPair("Wat", 1uL));
					return "Wat";
				}
				if (subsType == SubstanceType.Power)
				{
					dictonary.AddRecord(piece.Name, new DictionaryListsStringUlongPair("Pow", 1uL));
					return "Pow";
				}
				if (subsType == SubstanceType.Oxygen)
				{
					dictonary.AddRecord(piece.Name, new DictionaryListsStringUlongPair("Oxy", 1uL));
					return "Oxy";
				}
				if (subsType == SubstanceType.Methane)
				{
					dictonary.AddRecord(piece.Name, new DictionaryListsStringUlongPair("Met", 1uL));
					return "Met";
				}
				if (subsType == SubstanceType.None)
				{
					dictonary.AddRecord(piece.Name, new DictionaryListsStringUlongPair("Und", 1uL));
					return "Und";
				}
				// Any other substance type adds nothing and yields an empty tag.
				return "";
			}

			/// <summary>
			/// Only records the tagged count; the returned tag is discarded.
			/// </summary>
			public void OnSubstanceSupply(BuildingPiece piece, SubstanceType subsType)
			{
				subMethod(buildingElecSubsSupplied, piece, subsType);
			}

			/// <summary>
			/// Counts the connection through subMethod, then works out how many inputs with this
			/// tag the piece has connected now. If that number is higher than the stored peak in
			/// maxConnectedIN, it raises the peak.
			/// </summary>
			public void OnConnectedIn(BuildingPiece piece, SubstanceType subsType)
			{
				string tag = subMethod(connectedIN, piece, subsType);
				// Read after subMethod's AddRecord, so this connection is already in the list when
				// the records are counted.
				List<DictionaryListsStringUlongPair> connectedRecords = connectedIN.GetRecordsValue(piece.Name);
				List<DictionaryListsStringUlongPair> peakRecords = maxConnectedIN.GetRecordsValue(piece.Name);
				List<DictionaryListsStringUlongPair> disconnectedRecords = disconnectedIN.GetRecordsValue(piece.Name);
				ulong connections = 0uL;
				ulong disconnections = 0uL;
				ulong peak = 0uL;
				// Takes only the first connected record that carries the tag, then stops.
				for (int i = 0; i < connectedRecords.Count; i++)
				{
					if (connectedRecords[i].stringValue == tag)
					{
						connections += connectedRecords[i].ulongValue;
						break;
					}
				}
				// Sums every disconnected record that carries the tag, with no early stop.
				for (int j = 0; j < disconnectedRecords.Count; j++)
				{
					if (disconnectedRecords[j].stringValue == tag)
					{
						disconnections += disconnectedRecords[j].ulongValue;
					}
				}
				// The peak stays 0 when no record carries the tag yet.
				for (int k = 0; k < peakRecords.Count; k++)
				{
					if (peakRecords[k].stringValue == tag)
					{
						peak = peakRecords[k].ulongValue;
						break;
					}
				}
				// With 5 connections, 2 disconnections and a peak of 2, the live count of 3 beats
				// the peak, so a record of 3 - 2 = 1 is added, the gap between the live count and
				// the old peak. A live count at or below the peak adds nothing.
				if (connections - disconnections > peak)
				{
					maxConnectedIN.AddRecord(piece.Name, new DictionaryListsStringUlongPair(tag, connections - disconnections - peak));
				}
			}

			public void OnConnectedOut(BuildingPiece piece, SubstanceType subsType)
			{
				subMethod(connectedOUT, piece, subsType);
			}

			/// <summary>
			/// Disconnections are only counted here; OnConnectedIn subtracts them when it computes
			/// the live input count.
			/// </summary>
			public void OnDisconnectedIn(BuildingPiece piece, SubstanceType subsType)
			{
				subMethod(disconnectedIN, piece, subsType);
			}

			public void OnDisconnectedOut(BuildingPiece piece, SubstanceType subsType)
			{
				subMethod(disconnectedOUT, piece, subsType);
			}

			/// <summary>
			/// Stores the amount under the substance tag. Only power also awards exp, as
			/// ProduceEnergy with the amount as activity units.
			/// </summary>
			public void OnSubstaceProduced(SubstanceType subsType, float value)
			{
				if (subsType == SubstanceType.Water)
				{
					producedSubstance.AddRecord("Wat", new DictionaryListsFloat(value));
					return;
				}
				if (subsType == SubstanceType.Power)
				{
					producedSubstance.AddRecord("Pow", new DictionaryListsFloat(value));
					SendActivityToDevPoints(TechTreeEnums.ActivityType.ProduceEnergy, value);
					return;
				}
				if (subsType == SubstanceType.Oxygen)
				{
					producedSubstance.AddRecord("Oxy", new DictionaryListsFloat(value));
					return;
				}
				if (subsType == SubstanceType.Methane)
				{
					producedSubstance.AddRecord("Met", new DictionaryListsFloat(value));
					return;
				}
				if (subsType == SubstanceType.None)
				{
					producedSubstance.AddRecord("Und", new DictionaryListsFloat(value));
				}
			}

			/// <summary>
			/// Keeps a running maximum per tag: it reads the stored value and, when the new value
			/// is higher, adds the difference. With a stored 10 and a new 14 it adds 4; with a new
			/// 9 nothing changes.
			/// </summary>
			private void MaxValueMethodSub(DictionaryLists<DictionaryListsFloat> dictonary, SubstanceType subsType, float value)
			{
				if (subsType == SubstanceType.Water)
				{
					float storedValue = dictonary.GetRecordValue("Wat").value;
					if (storedValue < value)
					{
						dictonary.AddRecord("Wat", new DictionaryListsFloat(value - storedValue));
						// Reference comparison: exp is sent only when the list passed in is
						// maxProduction, with the gain over the old peak as units. Peaks in
						// maxSubsUsage and maxMagazine give no exp.
						if (dictonary == maxProduction)
						{
							SendActivityToDevPoints(TechTreeEnums.ActivityType.ChangedMaxSubstanceChemProducedDay, value - storedValue);
						}
					}
				}
				else if (subsType == SubstanceType.Power)
				{
					float storedValue = dictonary.GetRecordValue("Pow").value;
					if (storedValue < value)
					{
						dictonary.AddRecord("Pow", new DictionaryListsFloat(value - storedValue));
						if (dictonary == maxProduction)
						{
							// Power peaks report ChangedMaxSubstancePowProducedDay; water, oxygen,
							// methane and None all report ChangedMaxSubstanceChemProducedDay.
							SendActivityToDevPoints(TechTreeEnums.ActivityType.ChangedMaxSubstancePowProducedDay, value - storedValue);
						}
					}
				}
				else if (subsType == SubstanceType.Oxygen)
				{
					float storedValue = dictonary.GetRecordValue("Oxy").value;
					if (storedValue < value)
					{
						dictonary.AddRecord("Oxy", new DictionaryListsFloat(value - storedValue));
						if (dictonary == maxProduction)
						{
							SendActivityToDevPoints(TechTreeEnums.ActivityType.ChangedMaxSubstanceChemProducedDay, value - storedValue);
						}
					}
				}
				else if (subsType == SubstanceType.Methane)
				{
					float storedValue = dictonary.GetRecordValue("Met").value;
					if (storedValue < value)
					{
						dictonary.AddRecord("Met", new DictionaryListsFloat(value - storedValue));
						if (dictonary == maxProduction)
						{
							SendActivityToDevPoints(TechTreeEnums.ActivityType.ChangedMaxSubstanceChemProducedDay, value - storedValue);
						}
					}
				}
				else if (subsType == SubstanceType.None)
				{
					float storedValue = dictonary.GetRecordValue("Und").value;
					if (storedValue < value)
					{
						dictonary.AddRecord("Und", new DictionaryListsFloat(value - storedValue));
						if (dictonary == maxProduction)
						{
							SendActivityToDevPoints(TechTreeEnums.ActivityType.ChangedMaxSubstanceChemProducedDay, value - storedValue);
						}
					}
				}
			}


			/// <summary>
			/// Records the new value minus the stored value rather than the value itself, so a
			/// stored 8 and a new 5 record -3. Unlike the max helper, it runs for rises and falls
			/// alike.
			/// </summary>
			private void CurrentValueMethodSub(DictionaryLists<DictionaryListsFloat> dictonary, SubstanceType subsType, float value)
			{
				if (subsType == SubstanceType.Water)
				{
					float storedValue = dictonary.GetRecordValue("Wat").value;
					dictonary.AddRecord("Wat", new DictionaryListsFloat(value - storedValue));
				}
				else if (subsType == SubstanceType.Power)
				{
					float storedValue = dictonary.GetRecordValue("Pow").value;
					dictonary.AddRecord("Pow", new DictionaryListsFloat(value - storedValue));
				}
				else if (subsType == SubstanceType.Oxygen)
				{
					float storedValue = dictonary.GetRecordValue("Oxy").value;
					dictonary.AddRecord("Oxy", new DictionaryListsFloat(value - storedValue));
				}
				else if (subsType == SubstanceType.Methane)
				{
					float storedValue = dictonary.GetRecordValue("Met").value;
					dictonary.AddRecord("Met", new DictionaryListsFloat(value - storedValue));
				}
				else if (subsType == SubstanceType.None)
				{
					float storedValue = dictonary.GetRecordValue("Und").value;
					dictonary.AddRecord("Und", new DictionaryListsFloat(value - storedValue));
				}
			}

			/// <summary>
			/// Each production or usage handler feeds the shared peak list first, then its own
			/// current list. Day and night production share maxProduction, so a night peak also
			/// awards production exp.
			/// </summary>
			public void OnChangeProductionDay(SubstanceType subsType, float value)
			{
				MaxValueMethodSub(maxProduction, subsType, value);
				CurrentValueMethodSub(currentProductionDay, subsType, value);
			}

			/// <summary>
			/// Usage peaks go to maxSubsUsage, which never triggers exp in MaxValueMethodSub.
			/// </summary>
			public void OnChangeUsageDay(SubstanceType subsType, float value)
			{
				MaxValueMethodSub(maxSubsUsage, subsType, value);
				CurrentValueMethodSub(currentSubsUsageDay, subsType, value);
			}

			public void OnChangeProductionNight(SubstanceType subsType, float value)
			{
				MaxValueMethodSub(maxProduction, subsType, value);
				CurrentValueMethodSub(currentProductionNight, subsType, value);
			}

			public void OnChangeUsageNight(SubstanceType subsType, float value)
			{
				MaxValueMethodSub(maxSubsUsage, subsType, value);
				CurrentValueMethodSub(currentSubsUsageNight, subsType, value);
			}

			/// <summary>
			/// Magazine levels go to maxMagazine and currentMagazine, with no exp.
			/// </summary>
			public void OnChangeMagazine(SubstanceType subsType, float value)
			{
				MaxValueMethodSub(maxMagazine, subsType, value);
				CurrentValueMethodSub(currentMagazine, subsType, value);
			}

			/// <summary>
			/// Counts one cleaning per panel name and awards one unit of SolarPanelCleaned exp.
			/// </summary>
			public void OnSolarPanelCleaned(string name)
			{
				solarPanelCleaned.AddRecord(name, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.SolarPanelCleaned);
			}
		}

		/// <summary>
		/// Snapshots of the total stored water and oxygen, taken on a timer rather than from
		/// GameEvents and kept as two '@'-separated segments.
		/// </summary>
		[Serializable]
		public class SubstanceStoredStatistics : ISaveLoad
		{
			[Header("Stored water")]
			public DictionaryLists<DictionaryListsStringUlongPair> storedWater;
			[Header("Stored power")]
			public DictionaryLists<DictionaryListsStringUlongPair> storedOxygen;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				storedWater = new DictionaryLists<DictionaryListsStringUlongPair>();
				storedOxygen = new DictionaryLists<DictionaryListsStringUlongPair>();
			}

			/// <summary>
			/// Takes one snapshot: it builds a label from the in-game hour, minute and day, then
			/// stores the oxygen and water magazine totals under that label. AssignEvents ties it
			/// to MainTimeControler's ten-minute events.
			/// </summary>
			public void RefreshStorededSubstance()
			{
				try
				{
					string name = GameControllerSecond.unistorm.Hour + ":" + GameControllerSecond.unistorm.Minute + ":" + GameControllerSecond.unistorm.Day;
					// The totals are cast to ulong, so any fractional part is dropped.
					storedOxygen.AddRecord("O2", new DictionaryListsStringUlongPair(name, (ulong)MainTimeControler.waterManager.allMagazineOxygen));
					storedWater.AddRecord("H2O", new DictionaryListsStringUlongPair(name, (ulong)MainTimeControler.waterManager.allMagazineWater));
				}
				catch (Exception ex)
				{
					Debug.LogError($"Exception caught: {ex.Message}");
					Debug.LogError($"Stack Trace: {ex.StackTrace}");
				}
			}

			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(storedWater.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(storedOxygen.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Both segments are required; fewer, including an empty string, resets the lists.
			/// </summary>
			public void Load(string load)
			{
				string[] segments = load.Split('@');
				if (segments.Length < 2)
				{
					Init();
					return;
				}
				storedWater = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[0]);
				storedOxygen = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[1]);
			}
		}

		/// <summary>
		/// Plant growth, seeding, mutation, fruit and recycling statistics, kept as ten
		/// '@'-separated segments. Plant lists are keyed by plant name and pair the place type with
		/// a count.
		/// </summary>
		[Serializable]
		public class GreenhouseStatistics : ISaveLoad
		{
			[Header("Greenhouse statistics")]
			public DictionaryLists<DictionaryListsStringUlongPair> plantGrowed;
			public DictionaryLists<DictionaryListsStringUlongPair> plantWithered;
			/// <summary>
			/// Mutations per plant name; each record pairs the mutation value times 100, truncated,
			/// with the seed count.
			/// </summary>
			public DictionaryLists<DictionaryListsUlongUlongPair> seedsMutated;
			public DictionaryLists<DictionaryListsStringUlongPair> plantSeeded;
			public DictionaryLists<DictionaryListsStringUlongPair> plantRemoved;
			public DictionaryLists<DictionaryListsUlong> processedFruits;
			/// <summary>
			/// Highest number of plants of each name seeded at the same time, maintained by
			/// OnPlantSeeded.
			/// </summary>
			public DictionaryLists<DictionaryListsUlong> maxPlantSeeded;
			public DictionaryLists<DictionaryListsUlong> fruitGathered;
			public DictionaryLists<DictionaryListsUlong> wasteTankProduced;
			/// <summary>
			/// Recycle clicks under the key Recycle; each record pairs the nitrogen and earth
			/// amounts.
			/// </summary>
			public DictionaryLists<DictionaryListsUlongUlongPair> recycledItems;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				plantGrowed = new DictionaryLists<DictionaryListsStringUlongPair>();
				plantWithered = new DictionaryLists<DictionaryListsStringUlongPair>();
				seedsMutated = new DictionaryLists<DictionaryListsUlongUlongPair>();
				plantSeeded = new DictionaryLists<DictionaryListsStringUlongPair>();
				plantRemoved = new DictionaryLists<DictionaryListsStringUlongPair>();
				processedFruits = new DictionaryLists<DictionaryListsUlong>();
				maxPlantSeeded = new DictionaryLists<DictionaryListsUlong>();
				fruitGathered = new DictionaryLists<DictionaryListsUlong>();
				wasteTankProduced = new DictionaryLists<DictionaryListsUlong>();
				recycledItems = new DictionaryLists<DictionaryListsUlongUlongPair>();
			}

			/// <summary>
			/// maxPlantSeeded and fruitGathered come last, as segments 8 and 9, although they are
			/// declared earlier; Load relies on these indexes.
			/// </summary>
			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(plantGrowed.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(plantWithered.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(seedsMutated.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(plantSeeded.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(plantRemoved.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(processedFruits.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(wasteTankProduced.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(recycledItems.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(maxPlantSeeded.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(fruitGathered.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Three tiers: fewer than eight segments resets everything. Eight loads segments 0 to
			/// 7 with both later lists empty. Nine adds maxPlantSeeded from segment 8. Ten or more
			/// adds fruitGathered from segment 9.
			/// </summary>
			public void Load(string load)
			{
				string[] segments = load.Split('@');
				if (segments.Length < 8)
				{
					Init();
					return;
				}
				if (segments.Length < 9)
				{
					maxPlantSeeded = new DictionaryLists<DictionaryListsUlong>();
					fruitGathered = new DictionaryLists<DictionaryListsUlong>();
				}
				else if (segments.Length < 10)
				{
					maxPlantSeeded = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[8]);
					fruitGathered = new DictionaryLists<DictionaryListsUlong>();
				}
				else
				{
					maxPlantSeeded = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[8]);
					fruitGathered = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[9]);
				}
				plantGrowed = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[0]);
				plantWithered = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[1]);
				seedsMutated = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlongUlongPair>>(segments[2]);
				plantSeeded = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[3]);
				plantRemoved = JsonUtility.FromJson<DictionaryLists<DictionaryListsStringUlongPair>>(segments[4]);
				processedFruits = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[5]);
				wasteTankProduced = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[6]);
				recycledItems = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlongUlongPair>>(segments[7]);
			}

			public void OnPlantGrowed(string plantName, string placeType)
			{
				plantGrowed.AddRecord(plantName, new DictionaryListsStringUlongPair(placeType, 1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.PlantGrowed);
			}

			public void OnPlantWithered(string plantName, string placeType)
			{
				plantWithered.AddRecord(plantName, new DictionaryListsStringUlongPair(placeType, 1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.PlantWithered);
			}

			/// <summary>
			/// A mutation value of 0.257 becomes 25.7 and is stored as 25, paired with the count
			/// cast to ulong.
			/// </summary>
			public void OnSeedsMutated(string plantName, float mutationValue, int count)
			{
				seedsMutated.AddRecord(plantName, new DictionaryListsUlongUlongPair((ulong)(mutationValue * 100f), (ulong)count));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.SeedsMutated);
			}

			/// <summary>
			/// Counts the seeding, then compares the number of this plant seeded at present with
			/// the stored maximum. When the maximum is exceeded, it raises it and sends one unit of
			/// MaxPlantSeeded exp.
			/// </summary>
			public void OnPlantSeeded(string plantName, string placeType)
			{
				plantSeeded.AddRecord(plantName, new DictionaryListsStringUlongPair(placeType, 1uL));
				List<DictionaryListsStringUlongPair> seededRecords = plantSeeded.GetRecordsValue(plantName);
				ulong value = maxPlantSeeded.GetRecordValue(plantName).value;
				List<DictionaryListsStringUlongPair> removedRecords = plantRemoved.GetRecordsValue(plantName);
				ulong seeded = 0uL;
				ulong removed = 0uL;
				// Sums over every place type, so the comparison is made per plant name, not per
				// place.
				for (int i = 0; i < seededRecords.Count; i++)
				{
					seeded += seededRecords[i].ulongValue;
				}
				for (int j = 0; j < removedRecords.Count; j++)
				{
					removed += removedRecords[j].ulongValue;
				}
				// With 6 seeded, 1 removed and a stored maximum of 4, 5 exceeds 4, so a record of
				// 1 is added and exp is sent; at 4 or below nothing happens.
				if (seeded - removed > value)
				{
					maxPlantSeeded.AddRecord(plantName, new DictionaryListsUlong(seeded - removed - value));
					SendActivityToDevPoints(TechTreeEnums.ActivityType.MaxPlantSeeded);
				}
			}

			/// <summary>
			/// Removals feed the subtraction in OnPlantSeeded but award no exp.
			/// </summary>
			public void OnPlantRemoved(string plantName, string placeType)
			{
				plantRemoved.AddRecord(plantName, new DictionaryListsStringUlongPair(placeType, 1uL));
			}

			/// <summary>
			/// Uses the fruit count as the activity units for FruitProcessed.
			/// </summary>
			public void OnFruitProcessed(string fruitName, ulong count)
			{
				processedFruits.AddRecord(fruitName, new DictionaryListsUlong(count));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.FruitProcessed, count);
			}

			/// <summary>
			/// Stores the count, but the exp call uses the default of one unit per event whatever
			/// the count is.
			/// </summary>
			public void OnFruitGathered(string fruitName, ulong count)
			{
				fruitGathered.AddRecord(fruitName, new DictionaryListsUlong(count));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.FruitGathered);
			}

			public void OnWasteTankProduced(ulong count)
			{
				wasteTankProduced.AddRecord("WasteTank", new DictionaryListsUlong(count));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.GetWasteTank);
			}

			/// <summary>
			/// Stores both amounts and awards nitrogen + earth * 7 units of Recycle exp, so 3
			/// nitrogen and 2 earth give 17 units.
			/// </summary>
			public void OnRecycleClicked(ulong nitrogen, ulong earth)
			{
				recycledItems.AddRecord("Recycle", new DictionaryListsUlongUlongPair(nitrogen, earth));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.Recycle, nitrogen + earth * 7);
			}
		}

		/// <summary>
		/// Consumption counts per item name, kept as a single JSON string with no separator.
		/// </summary>
		[Serializable]
		public class PlayerStatistics : ISaveLoad
		{
			[Header("Player statistics")]
			public DictionaryLists<DictionaryListsUlong> consumed;
			/// <summary>
			/// Holds the last string Save produced; it is overwritten on every call.
			/// </summary>
			private string classSave;

			public void Init()
			{
				consumed = new DictionaryLists<DictionaryListsUlong>();
			}

			public string Save()
			{
				classSave = $"{consumed.ConvertListToJSon()}";
				return classSave;
			}

			/// <summary>
			/// Only an exact empty string resets; any other string is parsed as JSON.
			/// </summary>
			public void Load(string load)
			{
				if (load == string.Empty)
				{
					Init();
				}
				else
				{
					consumed = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(load);
				}
			}

			/// <summary>
			/// Adds the consumed count under the item name, with no exp.
			/// </summary>
			public void OnConsumed(string consumedName, ulong count)
			{
				consumed.AddRecord(consumedName, new DictionaryListsUlong(count));
			}
		}

		/// <summary>
		/// Picked-up items, printed items and finished drag builds, kept as three '@'-separated
		/// segments, each keyed by the name the event passes.
		/// </summary>
		[Serializable]
		public class ItemsStatistics : ISaveLoad
		{
			[Header("Player statistics")]
			public DictionaryLists<DictionaryListsUlong> item;
			public DictionaryLists<DictionaryListsUlong> printedItems;
			public DictionaryLists<DictionaryListsUlong> finishDragBuilder;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				item = new DictionaryLists<DictionaryListsUlong>();
				printedItems = new DictionaryLists<DictionaryListsUlong>();
				finishDragBuilder = new DictionaryLists<DictionaryListsUlong>();
			}

			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(item.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(printedItems.ConvertListToJSon());
				stringBuilder.Append("@");
				stringBuilder.Append(finishDragBuilder.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			public void Load(string load)
			{
				// All three segments are required; fewer resets the lists.
				string[] segments = load.Split('@');
				if (segments.Length < 3)
				{
					Init();
					return;
				}
				item = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[0]);
				printedItems = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[1]);
				finishDragBuilder = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(segments[2]);
			}

			/// <summary>
			/// Stores the picked-up count per item name, with no exp.
			/// </summary>
			public void OnPickup(string pickupName, ulong count)
			{
				item.AddRecord(pickupName, new DictionaryListsUlong(count));
			}

			/// <summary>
			/// The printed count is stored and also used as the activity units for PrintItem.
			/// </summary>
			public void OnPrint(string itemname, ulong count)
			{
				printedItems.AddRecord(itemname, new DictionaryListsUlong(count));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.PrintItem, count);
			}

			/// <summary>
			/// Counts one finished drag build per builder name and awards one unit of
			/// DragBuilderFinish exp.
			/// </summary>
			public void OnDragBuilderFinish(string buildername)
			{
				finishDragBuilder.AddRecord(buildername, new DictionaryListsUlong(1uL));
				SendActivityToDevPoints(TechTreeEnums.ActivityType.DragBuilderFinish);
			}
		}

		/// <summary>
		/// Tasks received per RobotType name, saved as a single JSON string.
		/// </summary>
		[Serializable]
		public class RobotStatistics : ISaveLoad
		{
			[Header("Robots statistics")]
			public DictionaryLists<DictionaryListsUlong> robotTaskReceived;
			private StringBuilder stringBuilder = new StringBuilder();

			public void Init()
			{
				robotTaskReceived = new DictionaryLists<DictionaryListsUlong>();
			}

			public string Save()
			{
				stringBuilder.Clear();
				stringBuilder.Append(robotTaskReceived.ConvertListToJSon());
				return stringBuilder.ToString();
			}

			public void Load(string load)
			{
				if (load == string.Empty)
				{
					Init();
				}
				else
				{
					robotTaskReceived = JsonUtility.FromJson<DictionaryLists<DictionaryListsUlong>>(load);
				}
			}

			/// <summary>
			/// Counts one task per robot type and awards one unit of RobotTaskReceived exp.
			/// </summary>
			public void OnRobotTaskReceived(RobotType type)
			{
				robotTaskReceived.AddRecord(type.ToString(), new DictionaryListsUlong(1uL));
				// Calls AddExp directly instead of SendActivityToDevPoints, so none of its
				// load-state or game-mode checks apply here.
				MonoSingleton<GameControllerSecond>.Instance.DevPointsManager.AddExp(TechTreeEnums.ActivityType.RobotTaskReceived, 1f);
			}
		}

		/// <summary>
		/// Set by AssignEvents so that repeated calls do not add the handlers twice; UnassignEvents
		/// clears it.
		/// </summary>
		private bool isAssigned;

		/// <summary>
		/// GameEvents singleton captured by Init. AssignEvents and UnassignEvents read it, so Init
		/// must run before either of them.
		/// </summary>
		private GameEvents events;

		/// <summary>
		/// The eleven group fields below are what the save and load methods read and write. Each is
		/// checked for null before its handlers are bound or unbound.
		/// </summary>
		public VehicleStatistics vehicleStatistics;

		public TableStatistics tableStatistics;

		public BuildingsStatistics buildingsStatistics;

		public UIStatistics uiStatistics;

		public ElecSubsStatistics elecSubsStatistics;

		public ResourcesStatistics resourcesStatistics;

		public SubstanceStoredStatistics storedStatistics;

		public GreenhouseStatistics greenhouseStatistics;

		public PlayerStatistics playerStatistics;

		public ItemsStatistics itemsStatistics;

		public RobotStatistics robotStatistics;

		private void Awake()
		{
		}

		/// <summary>
		/// Captures GameEvents and subscribes the handlers only in FreePlay; in any other mode,
		/// nothing is recorded from GameEvents.
		/// </summary>
		public void Init()
		{
			events = MonoSingleton<GameEvents>.Instance;
			if (DataManager.Instance.GetMode() == GameMode.FreePlay)
			{
				AssignEvents();
			}
		}

		/// <summary>
		/// Gives every group fresh empty lists without replacing the group objects, so handlers
		/// already bound stay on the same instances and write into the new lists.
		/// </summary>
		public void initAll()
		{
			vehicleStatistics.Init();
			tableStatistics.Init();
			buildingsStatistics.Init();
			uiStatistics.Init();
			resourcesStatistics.Init();
			elecSubsStatistics.Init();
			storedStatistics.Init();
			greenhouseStatistics.Init();
			playerStatistics.Init();
			itemsStatistics.Init();
			robotStatistics.Init();
		}

		/// <summary>
		/// Shared exp gate for the handlers. It forwards the activity to DevPointsManager.AddExp
		/// only when a GameControllerSecond instance exists, no data load is running, and the game
		/// mode is not Tutorial, MainMenu or the enum's zero value. activityUnits defaults to 1 for
		/// events that carry no amount.
		/// </summary>
		private static void SendActivityToDevPoints(TechTreeEnums.ActivityType type, float activityUnits = 1f)
		{
			if (!MonoSingleton<GameControllerSecond>.Instance)
			{
				return;
			}
			// The handlers still write their records while DataManager.isLoadData is set; only the
			// exp is held back.
			if (DataManager.isLoadData)
			{
				return;
			}
			GameMode mode = DataManager.Instance.GetMode();
			if (mode == GameMode.Tutorial)
			{
				return;
			}
			if (mode == GameMode.MainMenu)
			{
				return;
			}
			if (mode == 0)
			{
				return;
			}
			MonoSingleton<GameControllerSecond>.Instance.DevPointsManager.AddExp(type, activityUnits);
		}

		/// <summary>
		/// Binds each non-null group's handlers, appending them to the GameEvents delegates with
		/// Delegate.Combine so existing subscribers keep running. The isAssigned check makes a
		/// second call do nothing.
		/// </summary>
		public void AssignEvents()
		{
			if (isAssigned)
			{
				return;
			}
			isAssigned = true;
			if (vehicleStatistics != null)
			{
				events.OnVehicleEnter = (UnityAction<VehicleType>)Delegate.Combine(events.OnVehicleEnter, new UnityAction<VehicleType>(vehicleStatistics.OnVehicleEnter));
				events.OnVehicleFellOff = (UnityAction<VehicleType>)Delegate.Combine(events.OnVehicleFellOff, new UnityAction<VehicleType>(vehicleStatistics.OnVehicleFellOff));
				events.OnVehicleDestroyed = (UnityAction<VehicleType>)Delegate.Combine(events.OnVehicleDestroyed, new UnityAction<VehicleType>(vehicleStatistics.OnVehicleDestroyed));
				events.OnVehicleRechargeCompleted = (UnityAction<VehicleType>)Delegate.Combine(events.OnVehicleRechargeCompleted, new UnityAction<VehicleType>(vehicleStatistics.OnVehicleRecharged));
				events.OnVehicleDistanceTraveled = (UnityAction<VehicleType, float>)Delegate.Combine(events.OnVehicleDistanceTraveled, new UnityAction<VehicleType, float>(vehicleStatistics.OnVehicleDistanceTraveled));
				events.OnTrailerChange = (UnityAction)Delegate.Combine(events.OnTrailerChange, new UnityAction(vehicleStatistics.OnTrailerChange));
				events.OnRoverControllerEnd = (UnityAction<int>)Delegate.Combine(events.OnRoverControllerEnd, new UnityAction<int>(vehicleStatistics.OnRoverControllerEnd));
				events.OnVehicleGetPower = (UnityAction<VehicleType, float>)Delegate.Combine(events.OnVehicleGetPower, new UnityAction<VehicleType, float>(vehicleStatistics.OnVehicleGetPower));
				events.OnSemiTrailerUnload = (UnityAction<float>)Delegate.Combine(events.OnSemiTrailerUnload, new UnityAction<float>(vehicleStatistics.OnSemiTrailerUnload));
			}
			if (tableStatistics != null)
			{
				events.OnTableEnter = (UnityAction<TableType>)Delegate.Combine(events.OnTableEnter, new UnityAction<TableType>(tableStatistics.OnTableEnter));
				events.OnPartRepaired = (UnityAction<string>)Delegate.Combine(events.OnPartRepaired, new UnityAction<string>(tableStatistics.OnPartRepaired));
				events.OnBoardRepaired = (UnityAction<string>)Delegate.Combine(events.OnBoardRepaired, new UnityAction<string>(tableStatistics.OnBoardRepaired));
				events.OnTabletRepaired = (UnityAction<string>)Delegate.Combine(events.OnTabletRepaired, new UnityAction<string>(tableStatistics.OnTabletRepaired));
				events.OnProductCreated = (UnityAction<string>)Delegate.Combine(events.OnProductCreated, new UnityAction<string>(tableStatistics.OnProductCreated));
				events.OnBoardStartRepair = (UnityAction<string>)Delegate.Combine(events.OnBoardStartRepair, new UnityAction<string>(tableStatistics.OnBoardStartRepair));
				events.OnTechTreeTableUsed = (UnityAction<TechTreeEnums.Category, string, float>)Delegate.Combine(events.OnTechTreeTableUsed, new UnityAction<TechTreeEnums.Category, string, float>(tableStatistics.OnTechTreeTableUse));
			}
			if (buildingsStatistics != null)
			{
				events.OnBuildingStay = (UnityAction<string, float>)Delegate.Combine(events.OnBuildingStay, new UnityAction<string, float>(buildingsStatistics.OnBuldingStayTime));
				events.OnBuildingEnter = (UnityAction<string>)Delegate.Combine(events.OnBuildingEnter, new UnityAction<string>(buildingsStatistics.OnBuildingEnter));
				events.OnBuildingDestroyed = (UnityAction<string>)Delegate.Combine(events.OnBuildingDestroyed, new UnityAction<string>(buildingsStatistics.OnBuildingDestroyed));
				events.OnBuildingStartConstructing = (UnityAction<string>)Delegate.Combine(events.OnBuildingStartConstructing, new UnityAction<string>(buildingsStatistics.OnBuildingStartBuilding));
				events.OnBuildingFinishedConstructing = (UnityAction<string>)Delegate.Combine(events.OnBuildingFinishedConstructing, new UnityAction<string>(buildingsStatistics.OnBuildingFinishedBuilding));
				events.OnBuildingFinishedByRover = (UnityAction<string>)Delegate.Combine(events.OnBuildingFinishedByRover, new UnityAction<string>(buildingsStatistics.OnBuildingFinishedByRover));
				events.OnBuildedInside = (UnityAction<string, string>)Delegate.Combine(events.OnBuildedInside, new UnityAction<string, string>(buildingsStatistics.OnBuildedInside));
			}
			if (uiStatistics != null)
			{
				events.OnPipboyWindowOpened = (UnityAction<string>)Delegate.Combine(events.OnPipboyWindowOpened, new UnityAction<string>(uiStatistics.OnPipboyWindowOpened));
			}
			if (resourcesStatistics != null)
			{
				events.OnResourceChange = (UnityAction<RockResources, int, bool>)Delegate.Combine(events.OnResourceChange, new UnityAction<RockResources, int, bool>(resourcesStatistics.OnResourceChange));
				events.ResourcefromRSGain = (UnityAction<string, string>)Delegate.Combine(events.ResourcefromRSGain, new UnityAction<string, string>(resourcesStatistics.OnResourcefromRSGain));
				events.DestroyedResourceSource = (UnityAction<string>)Delegate.Combine(events.DestroyedResourceSource, new UnityAction<string>(resourcesStatistics.OnDestroyedResourceSource));
				events.MineRocks = (UnityAction<string>)Delegate.Combine(events.MineRocks, new UnityAction<string>(resourcesStatistics.OnMineRocks));
				events.OnFindWaterSpot = (UnityAction)Delegate.Combine(events.OnFindWaterSpot, new UnityAction(resourcesStatistics.OnFindWaterSpot));
				events.OnScanRock = (UnityAction<bool>)Delegate.Combine(events.OnScanRock, new UnityAction<bool>(resourcesStatistics.OnScanRock));
				events.MineRocksType = (UnityAction<string>)Delegate.Combine(events.MineRocksType, new UnityAction<string>(resourcesStatistics.OnMineRocksType));
				events.OnFillWaterBottle = (UnityAction<ulong>)Delegate.Combine(events.OnFillWaterBottle, new UnityAction<ulong>(resourcesStatistics.OnFillWaterBottle));
				events.OnFillOxygenTank = (UnityAction<ulong>)Delegate.Combine(events.OnFillOxygenTank, new UnityAction<ulong>(resourcesStatistics.OnFillOxygenTank));
			}
			if (elecSubsStatistics != null)
			{
				events.OnBuildingSubstanceSupply = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Combine(events.OnBuildingSubstanceSupply, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnSubstanceSupply));
				events.OnConnectedIN = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Combine(events.OnConnectedIN, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnConnectedIn));
				events.OnConnectedOUT = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Combine(events.OnConnectedOUT, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnConnectedOut));
				events.OnDisconnectedIN = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Combine(events.OnDisconnectedIN, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnDisconnectedIn));
				events.OnDisconnectedOUT = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Combine(events.OnDisconnectedOUT, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnDisconnectedOut));
				events.OnSubstanceProduced = (UnityAction<SubstanceType, float>)Delegate.Combine(events.OnSubstanceProduced, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnSubstaceProduced));
				events.OnChangedMaxSubstanceProducedDay = (UnityAction<SubstanceType, float>)Delegate.Combine(events.OnChangedMaxSubstanceProducedDay, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeProductionDay));
				events.OnSubstanceMagazineChanged = (UnityAction<SubstanceType, float>)Delegate.Combine(events.OnSubstanceMagazineChanged, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeMagazine));
				events.OnChangedMaxSubstanceUsageDay = (UnityAction<SubstanceType, float>)Delegate.Combine(events.OnChangedMaxSubstanceUsageDay, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeUsageDay));
				events.OnChangedMaxSubstanceProducedNight = (UnityAction<SubstanceType, float>)Delegate.Combine(events.OnChangedMaxSubstanceProducedNight, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeProductionNight));
				events.OnChangedMaxSubstanceUsageNight = (UnityAction<SubstanceType, float>)Delegate.Combine(events.OnChangedMaxSubstanceUsageNight, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeUsageNight));
				events.OnSolarPanelCleaned = (UnityAction<string>)Delegate.Combine(events.OnSolarPanelCleaned, new UnityAction<string>(elecSubsStatistics.OnSolarPanelCleaned));
			}
			if (storedStatistics != null)
			{
				// The stored-substance group listens to MainTimeControler's static ten-minute and
				// forced events instead of GameEvents.
				MainTimeControler.after10MinuteUpdateEvent += storedStatistics.RefreshStorededSubstance;
				MainTimeControler.forceAfter10MinuteEvent += storedStatistics.RefreshStorededSubstance;
			}
			if (greenhouseStatistics != null)
			{
				events.OnPlantGrowed = (UnityAction<string, string>)Delegate.Combine(events.OnPlantGrowed, new UnityAction<string, string>(greenhouseStatistics.OnPlantGrowed));
				events.OnPlantWithered = (UnityAction<string, string>)Delegate.Combine(events.OnPlantWithered, new UnityAction<string, string>(greenhouseStatistics.OnPlantWithered));
				events.OnSeedsMutated = (UnityAction<string, float, int>)Delegate.Combine(events.OnSeedsMutated, new UnityAction<string, float, int>(greenhouseStatistics.OnSeedsMutated));
				events.OnPlantSeeded = (UnityAction<string, string>)Delegate.Combine(events.OnPlantSeeded, new UnityAction<string, string>(greenhouseStatistics.OnPlantSeeded));
				events.OnPlantRemoved = (UnityAction<string, string>)Delegate.Combine(events.OnPlantRemoved, new UnityAction<string, string>(greenhouseStatistics.OnPlantRemoved));
				events.OnProcessedFruit = (UnityAction<string, ulong>)Delegate.Combine(events.OnProcessedFruit, new UnityAction<string, ulong>(greenhouseStatistics.OnFruitProcessed));
				events.OnFruitGathered = (UnityAction<string, ulong>)Delegate.Combine(events.OnFruitGathered, new UnityAction<string, ulong>(greenhouseStatistics.OnFruitGathered));
				events.OnWasteTankProduced = (UnityAction<ulong>)Delegate.Combine(events.OnWasteTankProduced, new UnityAction<ulong>(greenhouseStatistics.OnWasteTankProduced));
				events.OnRecycleClicked = (UnityAction<ulong, ulong>)Delegate.Combine(events.OnRecycleClicked, new UnityAction<ulong, ulong>(greenhouseStatistics.OnRecycleClicked));
			}
			if (playerStatistics != null)
			{
				events.OnConsumed = (UnityAction<string, ulong>)Delegate.Combine(events.OnConsumed, new UnityAction<string, ulong>(playerStatistics.OnConsumed));
			}
			if (itemsStatistics != null)
			{
				events.OnPickup = (UnityAction<string, ulong>)Delegate.Combine(events.OnPickup, new UnityAction<string, ulong>(itemsStatistics.OnPickup));
				events.OnPrint = (UnityAction<string, ulong>)Delegate.Combine(events.OnPrint, new UnityAction<string, ulong>(itemsStatistics.OnPrint));
				events.OnDragBuilderFinish = (UnityAction<string>)Delegate.Combine(events.OnDragBuilderFinish, new UnityAction<string>(itemsStatistics.OnDragBuilderFinish));
			}
			if (robotStatistics != null)
			{
				events.OnRobotTaskReceived = (UnityAction<RobotType>)Delegate.Combine(events.OnRobotTaskReceived, new UnityAction<RobotType>(robotStatistics.OnRobotTaskReceived));
			}
		}

		/// <summary>
		/// Removes the same handlers. Delegate.Remove matches by target and method, so a newly
		/// created delegate removes the one added earlier. Removing a delegate that was never added
		/// leaves the event unchanged.
		/// </summary>
		public void UnassignEvents()
		{
			isAssigned = false;
			if (vehicleStatistics != null)
			{
				events.OnVehicleEnter = (UnityAction<VehicleType>)Delegate.Remove(events.OnVehicleEnter, new UnityAction<VehicleType>(vehicleStatistics.OnVehicleEnter));
				events.OnVehicleFellOff = (UnityAction<VehicleType>)Delegate.Remove(events.OnVehicleFellOff, new UnityAction<VehicleType>(vehicleStatistics.OnVehicleFellOff));
				events.OnVehicleDestroyed = (UnityAction<VehicleType>)Delegate.Remove(events.OnVehicleDestroyed, new UnityAction<VehicleType>(vehicleStatistics.OnVehicleDestroyed));
				events.OnVehicleDistanceTraveled = (UnityAction<VehicleType, float>)Delegate.Remove(events.OnVehicleDistanceTraveled, new UnityAction<VehicleType, float>(vehicleStatistics.OnVehicleDistanceTraveled));
				events.OnVehicleRechargeCompleted = (UnityAction<VehicleType>)Delegate.Remove(events.OnVehicleRechargeCompleted, new UnityAction<VehicleType>(vehicleStatistics.OnVehicleRecharged));
				events.OnTrailerChange = (UnityAction)Delegate.Remove(events.OnTrailerChange, new UnityAction(vehicleStatistics.OnTrailerChange));
				events.OnRoverControllerEnd = (UnityAction<int>)Delegate.Remove(events.OnRoverControllerEnd, new UnityAction<int>(vehicleStatistics.OnRoverControllerEnd));
				events.OnVehicleGetPower = (UnityAction<VehicleType, float>)Delegate.Remove(events.OnVehicleGetPower, new UnityAction<VehicleType, float>(vehicleStatistics.OnVehicleGetPower));
				events.OnSemiTrailerUnload = (UnityAction<float>)Delegate.Remove(events.OnSemiTrailerUnload, new UnityAction<float>(vehicleStatistics.OnSemiTrailerUnload));
			}
			if (tableStatistics != null)
			{
				events.OnTableEnter = (UnityAction<TableType>)Delegate.Remove(events.OnTableEnter, new UnityAction<TableType>(tableStatistics.OnTableEnter));
				events.OnPartRepaired = (UnityAction<string>)Delegate.Remove(events.OnPartRepaired, new UnityAction<string>(tableStatistics.OnPartRepaired));
				events.OnTabletRepaired = (UnityAction<string>)Delegate.Remove(events.OnTabletRepaired, new UnityAction<string>(tableStatistics.OnTabletRepaired));
				events.OnBoardRepaired = (UnityAction<string>)Delegate.Remove(events.OnBoardRepaired, new UnityAction<string>(tableStatistics.OnBoardRepaired));
				events.OnProductCreated = (UnityAction<string>)Delegate.Remove(events.OnProductCreated, new UnityAction<string>(tableStatistics.OnProductCreated));
				events.OnBoardStartRepair = (UnityAction<string>)Delegate.Remove(events.OnBoardStartRepair, new UnityAction<string>(tableStatistics.OnBoardStartRepair));
				events.OnTechTreeTableUsed = (UnityAction<TechTreeEnums.Category, string, float>)Delegate.Remove(events.OnTechTreeTableUsed, new UnityAction<TechTreeEnums.Category, string, float>(tableStatistics.OnTechTreeTableUse));
			}
			if (buildingsStatistics != null)
			{
				events.OnBuildingStay = (UnityAction<string, float>)Delegate.Remove(events.OnBuildingStay, new UnityAction<string, float>(buildingsStatistics.OnBuldingStayTime));
				events.OnBuildingEnter = (UnityAction<string>)Delegate.Remove(events.OnBuildingEnter, new UnityAction<string>(buildingsStatistics.OnBuildingEnter));
				events.OnBuildingDestroyed = (UnityAction<string>)Delegate.Remove(events.OnBuildingDestroyed, new UnityAction<string>(buildingsStatistics.OnBuildingDestroyed));
				events.OnBuildingStartConstructing = (UnityAction<string>)Delegate.Remove(events.OnBuildingStartConstructing, new UnityAction<string>(buildingsStatistics.OnBuildingStartBuilding));
				events.OnBuildingFinishedConstructing = (UnityAction<string>)Delegate.Remove(events.OnBuildingFinishedConstructing, new UnityAction<string>(buildingsStatistics.OnBuildingFinishedBuilding));
				events.OnBuildingFinishedByRover = (UnityAction<string>)Delegate.Remove(events.OnBuildingFinishedByRover, new UnityAction<string>(buildingsStatistics.OnBuildingFinishedByRover));
				events.OnBuildedInside = (UnityAction<string, string>)Delegate.Remove(events.OnBuildedInside, new UnityAction<string, string>(buildingsStatistics.OnBuildedInside));
			}
			if (uiStatistics != null)
			{
				events.OnPipboyWindowOpened = (UnityAction<string>)Delegate.Remove(events.OnPipboyWindowOpened, new UnityAction<string>(uiStatistics.OnPipboyWindowOpened));
			}
			if (resourcesStatistics != null)
			{
				events.OnResourceChange = (UnityAction<RockResources, int, bool>)Delegate.Remove(events.OnResourceChange, new UnityAction<RockResources, int, bool>(resourcesStatistics.OnResourceChange));
				events.ResourcefromRSGain = (UnityAction<string, string>)Delegate.Remove(events.ResourcefromRSGain, new UnityAction<string, string>(resourcesStatistics.OnResourcefromRSGain));
				events.DestroyedResourceSource = (UnityAction<string>)Delegate.Remove(events.DestroyedResourceSource, new UnityAction<string>(resourcesStatistics.OnDestroyedResourceSource));
				events.MineRocks = (UnityAction<string>)Delegate.Remove(events.MineRocks, new UnityAction<string>(resourcesStatistics.OnMineRocks));
				events.OnFindWaterSpot = (UnityAction)Delegate.Remove(events.OnFindWaterSpot, new UnityAction(resourcesStatistics.OnFindWaterSpot));
				events.OnScanRock = (UnityAction<bool>)Delegate.Remove(events.OnScanRock, new UnityAction<bool>(resourcesStatistics.OnScanRock));
				events.MineRocksType = (UnityAction<string>)Delegate.Remove(events.MineRocksType, new UnityAction<string>(resourcesStatistics.OnMineRocksType));
				events.OnFillWaterBottle = (UnityAction<ulong>)Delegate.Remove(events.OnFillWaterBottle, new UnityAction<ulong>(resourcesStatistics.OnFillWaterBottle));
				events.OnFillOxygenTank = (UnityAction<ulong>)Delegate.Remove(events.OnFillOxygenTank, new UnityAction<ulong>(resourcesStatistics.OnFillOxygenTank));
			}
			if (elecSubsStatistics != null)
			{
				events.OnBuildingSubstanceSupply = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Remove(events.OnBuildingSubstanceSupply, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnSubstanceSupply));
				events.OnConnectedIN = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Remove(events.OnConnectedIN, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnConnectedIn));
				events.OnConnectedOUT = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Remove(events.OnConnectedOUT, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnConnectedOut));
				events.OnDisconnectedIN = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Remove(events.OnDisconnectedIN, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnDisconnectedIn));
				events.OnDisconnectedOUT = (UnityAction<BuildingPiece, SubstanceType>)Delegate.Remove(events.OnDisconnectedOUT, new UnityAction<BuildingPiece, SubstanceType>(elecSubsStatistics.OnDisconnectedOut));
				events.OnSubstanceProduced = (UnityAction<SubstanceType, float>)Delegate.Remove(events.OnSubstanceProduced, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnSubstaceProduced));
				events.OnChangedMaxSubstanceProducedDay = (UnityAction<SubstanceType, float>)Delegate.Remove(events.OnChangedMaxSubstanceProducedDay, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeProductionDay));
				events.OnSubstanceMagazineChanged = (UnityAction<SubstanceType, float>)Delegate.Remove(events.OnSubstanceMagazineChanged, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeMagazine));
				events.OnChangedMaxSubstanceUsageDay = (UnityAction<SubstanceType, float>)Delegate.Remove(events.OnChangedMaxSubstanceUsageDay, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeUsageDay));
				events.OnChangedMaxSubstanceProducedNight = (UnityAction<SubstanceType, float>)Delegate.Remove(events.OnChangedMaxSubstanceProducedNight, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeProductionNight));
				events.OnChangedMaxSubstanceUsageNight = (UnityAction<SubstanceType, float>)Delegate.Remove(events.OnChangedMaxSubstanceUsageNight, new UnityAction<SubstanceType, float>(elecSubsStatistics.OnChangeUsageNight));
				events.OnSolarPanelCleaned = (UnityAction<string>)Delegate.Remove(events.OnSolarPanelCleaned, new UnityAction<string>(elecSubsStatistics.OnSolarPanelCleaned));
			}
			if (storedStatistics != null)
			{
				MainTimeControler.after10MinuteUpdateEvent -= storedStatistics.RefreshStorededSubstance;
				MainTimeControler.forceAfter10MinuteEvent -= storedStatistics.RefreshStorededSubstance;
			}
			if (greenhouseStatistics != null)
			{
				events.OnPlantGrowed = (UnityAction<string, string>)Delegate.Remove(events.OnPlantGrowed, new UnityAction<string, string>(greenhouseStatistics.OnPlantGrowed));
				events.OnPlantWithered = (UnityAction<string, string>)Delegate.Remove(events.OnPlantWithered, new UnityAction<string, string>(greenhouseStatistics.OnPlantWithered));
				events.OnSeedsMutated = (UnityAction<string, float, int>)Delegate.Remove(events.OnSeedsMutated, new UnityAction<string, float, int>(greenhouseStatistics.OnSeedsMutated));
				events.OnPlantSeeded = (UnityAction<string, string>)Delegate.Remove(events.OnPlantSeeded, new UnityAction<string, string>(greenhouseStatistics.OnPlantSeeded));
				events.OnPlantRemoved = (UnityAction<string, string>)Delegate.Remove(events.OnPlantRemoved, new UnityAction<string, string>(greenhouseStatistics.OnPlantRemoved));
				events.OnProcessedFruit = (UnityAction<string, ulong>)Delegate.Remove(events.OnProcessedFruit, new UnityAction<string, ulong>(greenhouseStatistics.OnFruitProcessed));
				events.OnFruitGathered = (UnityAction<string, ulong>)Delegate.Remove(events.OnFruitGathered, new UnityAction<string, ulong>(greenhouseStatistics.OnFruitGathered));
				events.OnWasteTankProduced = (UnityAction<ulong>)Delegate.Remove(events.OnWasteTankProduced, new UnityAction<ulong>(greenhouseStatistics.OnWasteTankProduced));
				events.OnRecycleClicked = (UnityAction<ulong, ulong>)Delegate.Remove(events.OnRecycleClicked, new UnityAction<ulong, ulong>(greenhouseStatistics.OnRecycleClicked));
			}
			if (playerStatistics != null)
			{
				events.OnConsumed = (UnityAction<string, ulong>)Delegate.Remove(events.OnConsumed, new UnityAction<string, ulong>(playerStatistics.OnConsumed));
			}
			if (itemsStatistics != null)
			{
				events.OnPickup = (UnityAction<string, ulong>)Delegate.Remove(events.OnPickup, new UnityAction<string, ulong>(itemsStatistics.OnPickup));
				events.OnPrint = (UnityAction<string, ulong>)Delegate.Remove(events.OnPrint, new UnityAction<string, ulong>(itemsStatistics.OnPrint));
				events.OnDragBuilderFinish = (UnityAction<string>)Delegate.Remove(events.OnDragBuilderFinish, new UnityAction<string>(itemsStatistics.OnDragBuilderFinish));
			}
			if (robotStatistics != null)
			{
				events.OnRobotTaskReceived = (UnityAction<RobotType>)Delegate.Remove(events.OnRobotTaskReceived, new UnityAction<RobotType>(robotStatistics.OnRobotTaskReceived));
			}
		}

		/// <summary>
		/// Writes each group's Save string to ES2 under a StatisticsData?tag= key, then writes
		/// copies through PlayerPrefsManager. Save runs again for each copy; since every Save
		/// clears its buffer first, both calls give the same string.
		/// </summary>
		public void SaveStatisticsData()
		{
			// These ES2 keys, including the spelling ResorcesData, must match the ones
			// LoadStatisticsData checks.
			ES2.Save(vehicleStatistics.Save(), "StatisticsData?tag=VehicleData");
			ES2.Save(tableStatistics.Save(), "StatisticsData?tag=TablesData");
			ES2.Save(buildingsStatistics.Save(), "StatisticsData?tag=BuildingsData");
			ES2.Save(uiStatistics.Save(), "StatisticsData?tag=UIData");
			ES2.Save(resourcesStatistics.Save(), "StatisticsData?tag=ResorcesData");
			ES2.Save(elecSubsStatistics.Save(), "StatisticsData?tag=ElecSubsData");
			ES2.Save(storedStatistics.Save(), "StatisticsData?tag=StoredSubsData");
			ES2.Save(greenhouseStatistics.Save(), "StatisticsData?tag=GreenhouseData");
			ES2.Save(playerStatistics.Save(), "StatisticsData?tag=PlayerData");
			ES2.Save(itemsStatistics.Save(), "StatisticsData?tag=ItemsData");
			ES2.Save(robotStatistics.Save(), "StatisticsData?tag=RobotsData");
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("VehicleData", vehicleStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("TablesData", tableStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("BuildingsData", buildingsStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("UIData", uiStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("ResorcesData", resourcesStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("ElecSubsData", elecSubsStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("StoredSubsData", storedStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("GreenhouseData", greenhouseStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("PlayerData", playerStatistics.Save());
			DataManager.Instance.PlayerPrefsManager.SetSstatisticsTag("RobotsData", robotStatistics.Save());
		}

		/// <summary>
		/// Loads each group from its ES2 key when the key exists; otherwise it passes an empty
		/// string. Every group's Load turns that into empty lists, because "".Split gives a single
		/// segment, below every required count.
		/// </summary>
		public void LoadStatisticsData()
		{
			if (ES2.Exists("StatisticsData?tag=VehicleData"))
			{
				vehicleStatistics.Load(ES2.Load<string>("StatisticsData?tag=VehicleData"));
			}
			else
			{
				vehicleStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=TablesData"))
			{
				tableStatistics.Load(ES2.Load<string>("StatisticsData?tag=TablesData"));
			}
			else
			{
				tableStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=BuildingsData"))
			{
				buildingsStatistics.Load(ES2.Load<string>("StatisticsData?tag=BuildingsData"));
			}
			else
			{
				buildingsStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=UIData"))
			{
				uiStatistics.Load(ES2.Load<string>("StatisticsData?tag=UIData"));
			}
			else
			{
				uiStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=ResorcesData"))
			{
				resourcesStatistics.Load(ES2.Load<string>("StatisticsData?tag=ResorcesData"));
			}
			else
			{
				resourcesStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=ElecSubsData"))
			{
				elecSubsStatistics.Load(ES2.Load<string>("StatisticsData?tag=ElecSubsData"));
			}
			else
			{
				elecSubsStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=StoredSubsData"))
			{
				storedStatistics.Load(ES2.Load<string>("StatisticsData?tag=StoredSubsData"));
			}
			else
			{
				storedStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=GreenhouseData"))
			{
				greenhouseStatistics.Load(ES2.Load<string>("StatisticsData?tag=GreenhouseData"));
			}
			else
			{
				greenhouseStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=PlayerData"))
			{
				playerStatistics.Load(ES2.Load<string>("StatisticsData?tag=PlayerData"));
			}
			else
			{
				playerStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=ItemsData"))
			{
				itemsStatistics.Load(ES2.Load<string>("StatisticsData?tag=ItemsData"));
			}
			else
			{
				itemsStatistics.Load("");
			}
			if (ES2.Exists("StatisticsData?tag=RobotsData"))
			{
				robotStatistics.Load(ES2.Load<string>("StatisticsData?tag=RobotsData"));
			}
			else
			{
				robotStatistics.Load("");
			}
		}

		/// <summary>
		/// Unbinds the handlers when the component is destroyed, so the GameEvents delegates and
		/// MainTimeControler events no longer reference these groups.
		/// </summary>
		private void OnDestroy()
		{
			UnassignEvents();
		}

		/// <summary>
		/// Editor context-menu action: replaces every group with a new instance that has empty
		/// lists, then clears the PlayerPrefsManager statistics tags.
		/// </summary>
		[ContextMenu("ResetData")]
		public void ResetAllStatisticsData()
		{
			vehicleStatistics = new VehicleStatistics();
			vehicleStatistics.Init();
			tableStatistics = new TableStatistics();
			tableStatistics.Init();
			buildingsStatistics = new BuildingsStatistics();
			buildingsStatistics.Init();
			uiStatistics = new UIStatistics();
			uiStatistics.Init();
			resourcesStatistics = new ResourcesStatistics();
			resourcesStatistics.Init();
			elecSubsStatistics = new ElecSubsStatistics();
			elecSubsStatistics.Init();
			storedStatistics = new SubstanceStoredStatistics();
			storedStatistics.Init();
			greenhouseStatistics = new GreenhouseStatistics();
			greenhouseStatistics.Init();
			playerStatistics = new PlayerStatistics();
			playerStatistics.Init();
			itemsStatistics = new ItemsStatistics();
			itemsStatistics.Init();
			robotStatistics = new RobotStatistics();
			robotStatistics.Init();
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("BuildingsData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("TablesData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("VehicleData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("UIData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("ResorcesData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("ElecSubsData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("StoredSubsData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("GreenhouseData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("PlayerData");
			DataManager.Instance.PlayerPrefsManager.ClearSstatisticsTag("RobotsData");
		}

		/// <summary>
		/// Editor context-menu action that runs LoadStatisticsData.
		/// </summary>
		[ContextMenu("LoadDataInEditor")]
		public void LoadDataInEditor()
		{
			LoadStatisticsData();
		}
	}
}
