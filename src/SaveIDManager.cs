/*
 * Hands out and tracks integer save IDs for buildings, resource sources, terrain-spawned objects,
 * power and water devices, containers and light vehicles, and stores the per-category counters
 * with ES2 under GameData tags. Init hooks Save to DataManager.OnSaveData and then calls Load, so
 * the counters come back before any new ID is issued. An ID of 0 means unset: each GetID either
 * adopts an existing nonzero ID and raises the counter to it, or issues counter + 1 and writes it
 * back to the object. Cables that load before the building they attach to are queued by that
 * building's ID and replayed by CheckCablesWaintingForBuildingID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.QuestEventSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine.AI;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityStandardAssets.Vehicles.Car;
using UltimateSurvival;

public class SaveIDManager
{
	//Keys Of Saves
	Dictionary<int, BuildingPiece> buildingsID = new Dictionary<int, BuildingPiece>();
	Dictionary<int, ResourcesSourcue> RS_ID = new Dictionary<int, ResourcesSourcue>();
	Dictionary<int, DragableObject> DragableID = new Dictionary<int, DragableObject>();
	Dictionary<int, TerrainSpawnedObjectNotMono> terrainSpawnedObjectNotMono_ID = new Dictionary<int, TerrainSpawnedObjectNotMono>();
	/// <summary>
	/// Keyed by the building ID the cables wait for; each list holds at most one entry per cable
	/// ID, because AddCablesWaintingForBuildingID checks for duplicates.
	/// </summary>
	Dictionary<int, List<CableWaitingForBuildingID>> cablesWaitingForBuildingID = new Dictionary<int, List<CableWaitingForBuildingID>>();

	/// <summary>
	/// A pending cable attachment: the building-piece ID of the cable and which of its two ends
	/// (IsEnd) waits for the building.
	/// </summary>
	public class CableWaitingForBuildingID
	{
		int cableID;
		bool isEnd;
		public CableWaitingForBuildingID(int cableID, bool isEnd)
		{
			this.cableID = cableID;
			this.isEnd = isEnd;
		}

		public bool IsEnd { get => isEnd; set => isEnd = value; }
		public int CableID { get => cableID; set => cableID = value; }
	}

	/// <summary>
	/// Returns the live dictionary rather than a copy, so callers such as
	/// FixBrokenIDFromSaveVersion42 change the manager's own state through it.
	/// </summary>
	public Dictionary<int, TerrainSpawnedObjectNotMono> TerrainSpawnedObjectNotMono_ID { get => terrainSpawnedObjectNotMono_ID;}

	//Last ID of the last object save
	int LastBuildingID;
	/// <summary>
	/// The Current* fields serve only as out targets for the TryGet methods and keep the result of
	/// the last lookup.
	/// </summary>
	BuildingPiece CurrentBuilding;

	int LastResourceSourcegID;
	ResourcesSourcue CurrentRS;

	int LasDragableID;
	DragableObject CurrentDragable;

	int LastTerrainSpawnedObjectID;
	TerrainSpawnedObjectNotMono CurrentTSO;

	int LastSingleWaterDeviceID;

	int LastSinglePowerDeviceID;

	int LastContainerDataID;

	int lastLightVehicleID;

	/// <summary>
	/// Save is subscribed before Load runs; pair each Init with DeInit, or Save will run once per
	/// extra subscription.
	/// </summary>
	public void Init()
	{
		DataManager.OnSaveData += Save;
		Load();
	}

	public void DeInit()
	{
		DataManager.OnSaveData -= Save;
	}

	/// <summary>
	/// Looks up each waiting cable's own building piece and takes the first IDragCable under it
	/// whose GetIsEnd matches the stored IsEnd. It calls OnLoad on that cable and redraws the tube.
	/// The loop runs backwards because each step removes its entry from the same list.
	/// </summary>
	public void CheckCablesWaintingForBuildingID(int id)
	{
		List<CableWaitingForBuildingID> ids;
		if (cablesWaitingForBuildingID.TryGetValue(id, out ids))
		{
			for (int i = ids.Count - 1; i >= 0; i--)
			{
				if (buildingsID.TryGetValue(ids[i].CableID, out var bp) && bp != null)
				{
					var pcs = (bp as UltimateSurvival.Building.BuildingCable).Cable.GetComponentsInChildren<IDragCable>();
					for(int j = 0; j < pcs.Length; j++)
					{
						if (ids[i].IsEnd)
						{
							if (pcs[j].GetIsEnd())
							{
								pcs[j].OnLoad(out bool aa);
								((bp as UltimateSurvival.Building.BuildingCable).Cable as CableSystemFreezeTube).tubeRenderer.rotationAndDrawing();
								break;
							}
							continue;
						}
						else
						{
							if (!pcs[j].GetIsEnd())
							{
								pcs[j].OnLoad(out bool aa);
								((bp as UltimateSurvival.Building.BuildingCable).Cable as CableSystemFreezeTube).tubeRenderer.rotationAndDrawing();
								break;
							}
						}
					}
				}
				// Runs whether or not the cable piece was found, so each queued entry is used
				// once. When the list empties, the key is dropped.
				RemoveCablesWaintingForBuildingID(id, ids[i]);
			}
		}
	}

	/// <summary>
	/// Duplicates are judged by CableID only, so if cable 4 already waits with IsEnd false, a later
	/// entry for cable 4 with IsEnd true is ignored.
	/// </summary>
	public void AddCablesWaintingForBuildingID(int id, CableWaitingForBuildingID cable)
	{
		List<CableWaitingForBuildingID> ids;
		if (cablesWaitingForBuildingID.TryGetValue(id, out ids))
		{
			bool found = false;
			for(int i = 0; i < ids.Count; i ++)
			{
				if(ids[i].CableID == cable.CableID)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				ids.Add(cable);
			}
			
		}
		else
		{
			ids = new List<CableWaitingForBuildingID>();
			ids.Add(cable);
			cablesWaitingForBuildingID.Add(id, ids);
		}
	}

	/// <summary>
	/// The class does not override Equals, so List.Remove matches the same instance, not an equal
	/// pair of values.
	/// </summary>
	public void RemoveCablesWaintingForBuildingID(int id, CableWaitingForBuildingID cable)
	{
		List<CableWaitingForBuildingID> ids;
		if (cablesWaitingForBuildingID.TryGetValue(id, out ids))
		{
			ids.Remove(cable);
			if (ids.Count == 0)
			{
				cablesWaitingForBuildingID.Remove(id);
			}
		}
	}

	/// <summary>
	/// There are three cases. A registered ID that maps to a non-null entry is returned as it is,
	/// even if that entry is a different piece. A nonzero ID that is not registered is adopted. An
	/// ID of 0 gets a new one. Example: with LastBuildingID 5, a piece with ID 0 gets 6, while a
	/// piece carrying 9 is registered as 9 and the counter moves to 9.
	/// </summary>
	public int GetID(BuildingPiece piece)
	{
		if (buildingsID.ContainsKey(piece.ID))
		{
			// A stored entry that compares equal to null is dropped, so the ID can be registered
			// again to this piece below.
			if (buildingsID[piece.ID] == null)
			{
				buildingsID.Remove(piece.ID);
			}
			else
			{
				return piece.ID;
			}
		}


		// Add cannot hit an existing key here, because the branch above either returned or removed
		// that key.
		if(piece.ID != 0)
		{
			buildingsID.Add(piece.ID, piece);
			if(piece.ID > LastBuildingID)
			{
				LastBuildingID = piece.ID;
			}
			return piece.ID;
		}

		LastBuildingID++;
		buildingsID.Add(LastBuildingID, piece);

		piece.ID = LastBuildingID;
		return LastBuildingID;
	}

	/// <summary>
	/// Follows the same three cases as the building overload, using RS_ID and
	/// LastResourceSourcegID.
	/// </summary>
	public int GetID(ResourcesSourcue RS)
	{
		if (RS_ID.ContainsKey(RS.ID))
		{
			if (RS_ID[RS.ID] == null)
			{
                RS_ID.Remove(RS.ID);
			}
			else
			{
				return RS.ID;
			}
		}

		if (RS.ID != 0)
		{
			RS_ID.Add(RS.ID, RS);
            if (RS.ID > LastResourceSourcegID)
			{
                LastResourceSourcegID = RS.ID;
			}
			return RS.ID;
		}
		LastResourceSourcegID++;
		RS.ID = LastResourceSourcegID;
        RS_ID.Add(LastResourceSourcegID, RS);
		return LastResourceSourcegID;
	}

	/// <summary>
	/// Follows the same three cases again, for terrain-spawned objects.
	/// </summary>
	public int GetID(TerrainSpawnedObjectNotMono terrainSpawnedObject)
	{
		if (terrainSpawnedObjectNotMono_ID.ContainsKey(terrainSpawnedObject.ID))
		{
			if (terrainSpawnedObjectNotMono_ID[terrainSpawnedObject.ID] == null)
			{
				terrainSpawnedObjectNotMono_ID.Remove(terrainSpawnedObject.ID);
			}
			else
			{
				return terrainSpawnedObject.ID;
			}
		}

		if (terrainSpawnedObject.ID != 0)
		{
			terrainSpawnedObjectNotMono_ID.Add(terrainSpawnedObject.ID, terrainSpawnedObject);
			if (terrainSpawnedObject.ID > LastTerrainSpawnedObjectID)
			{
				LastTerrainSpawnedObjectID = terrainSpawnedObject.ID;
			}
			return terrainSpawnedObject.ID;
		}
		LastTerrainSpawnedObjectID++;
		terrainSpawnedObject.ID = LastTerrainSpawnedObjectID;
		terrainSpawnedObjectNotMono_ID.Add(LastTerrainSpawnedObjectID, terrainSpawnedObject);
		return LastTerrainSpawnedObjectID;
	}

	/// <summary>
	/// Device IDs only move the counter; these objects are not stored in any dictionary, so they
	/// cannot be looked up by ID.
	/// </summary>
	public int GetID(SinglePowerDevice powerDevice)
	{
		if(powerDevice.ID != 0) 
		{ 
			if(powerDevice.ID > LastSinglePowerDeviceID)
			{
				LastSinglePowerDeviceID = powerDevice.ID;
			}
			return powerDevice.ID;
		}

		LastSinglePowerDeviceID++;
		powerDevice.ID = LastSinglePowerDeviceID;
		return LastSinglePowerDeviceID;
	}

	public int GetID(SingleWaterDevice waterDevice)
	{
		if(waterDevice.ID != 0)
		{
			if(waterDevice.ID > LastSingleWaterDeviceID)
			{
				LastSingleWaterDeviceID = waterDevice.ID;
			}
			return waterDevice.ID;
		}
		LastSingleWaterDeviceID++;
		waterDevice.ID = LastSingleWaterDeviceID;
		return LastSingleWaterDeviceID;
	}

	public int GetID(ContainerData containerData)
	{
		if (containerData.ID != 0)
		{
			if (containerData.ID > LastContainerDataID)
			{
				LastContainerDataID = containerData.ID;
			}
			return containerData.ID;
		}
		LastContainerDataID++;
		containerData.ID = LastContainerDataID;
		return LastContainerDataID;
	}

	/// <summary>
	/// Only a newly generated vehicle ID switches the child SinglePowerDevice to string-keyed
	/// saving, for example "lightVehicle7" for ID 7. A vehicle that already has an ID leaves its
	/// device unchanged.
	/// </summary>
	public int GetIDAndGenerateIfNotSet(LightVehicleData lightVehicleData)
    {
		if (lightVehicleData.VehicleId != 0)
		{
			if (lightVehicleData.VehicleId > lastLightVehicleID)
			{
				lastLightVehicleID = lightVehicleData.VehicleId;
			}
			return lightVehicleData.VehicleId;
		}
		lastLightVehicleID ++;
		lightVehicleData.VehicleId = lastLightVehicleID;
		SinglePowerDevice power = 	lightVehicleData.GetComponentInChildren<SinglePowerDevice>();
		if(power != null)
        {
            power.useDefaultSave = false;
			power.UseStringSave = true;
			power.SavingString = 	"lightVehicle" + lightVehicleData.VehicleId.ToString();
        }
		return lastLightVehicleID;
	}

	/// <summary>
	/// Building keys are the bare number, while resource sources and dragables get the prefixes
	/// "RS" and "Dragable", for example "RS12".
	/// </summary>
	public string GetSaveString(BuildingPiece piece)
	{
		return piece.ID.ToString();
	}

	public string GetSaveString(ResourcesSourcue RS)
	{
		return "RS"+RS.ID.ToString();
	}

	public string GetSaveString(DragableObject dragableObject)
	{
		return "Dragable"+dragableObject.ID.ToString();
	}

	/// <summary>
	/// On a miss, TryGetValue writes null into CurrentBuilding, so the method returns null.
	/// </summary>
	public BuildingPiece TryGetBuildingOfID(int ID)
	{
		buildingsID.TryGetValue(ID, out CurrentBuilding);

		return CurrentBuilding;
	}

	public ResourcesSourcue TryGetRSOfID(int ID)
	{
		RS_ID.TryGetValue(ID, out CurrentRS);

		return CurrentRS;
	}

	public DragableObject TryGetPickableOfID(int ID)
	{
		DragableID.TryGetValue(ID, out CurrentDragable);

		return CurrentDragable;
	}


	public TerrainSpawnedObjectNotMono TryGetTerrainSpawnedObjectOfID(int ID)
	{
		terrainSpawnedObjectNotMono_ID.TryGetValue(ID, out CurrentTSO);

		return CurrentTSO;
	}

	/// <summary>
	/// Nothing is read unless the LastBuildingID key exists; the other keys are then loaded without
	/// an existence check.
	/// </summary>
	public void Load()
	{

		if (ES2.Exists("GameData?tag=LastBuildingID"))
		{
			int? saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;
            LastBuildingID = ES2.Load<int>("GameData?tag=LastBuildingID");

            LastResourceSourcegID = ES2.Load<int>("GameData?tag=LastResourceSourcegID");

			LasDragableID = ES2.Load<int>("GameData?tag=LasDragableID");
			// Saves older than version 39 keep the terrain counter under the LastWaterSpotID tag.
			// A missing SaveVersion reads the newer tag and leaves the vehicle counter unloaded.
			if(saveVersion.HasValue && saveVersion.Value < 39)
			{
				LastTerrainSpawnedObjectID = ES2.Load<int>("GameData?tag=LastWaterSpotID");
			}
			else
            {
				LastTerrainSpawnedObjectID = ES2.Load<int>("GameData?tag=LastTerrainSpawnedObjectID");
			}

			LastSinglePowerDeviceID = ES2.Load<int>("GameData?tag=LastSinglePowerDeviceID");

			LastSingleWaterDeviceID = ES2.Load<int>("GameData?tag=LastSingleWaterDeviceID");

			LastContainerDataID = ES2.Load<int>("GameData?tag=LastContainerDataID");

			if (saveVersion.HasValue && saveVersion.Value >= 14)
			{
				lastLightVehicleID = ES2.Load<int>("GameData?tag=LastLightVehicleID");
			}
		}
	}

	/// <summary>
	/// Always writes the current tag names. An exception is logged and not rethrown, and any writes
	/// after the failing one are skipped.
	/// </summary>
	void Save()
	{
		try
		{
			ES2.Save(LastBuildingID, "GameData?tag=LastBuildingID");
			ES2.Save(LastResourceSourcegID, "GameData?tag=LastResourceSourcegID");
			ES2.Save(LasDragableID, "GameData?tag=LasDragableID");
			ES2.Save(LastTerrainSpawnedObjectID, "GameData?tag=LastTerrainSpawnedObjectID");
			ES2.Save(LastSinglePowerDeviceID, "GameData?tag=LastSinglePowerDeviceID");
			ES2.Save(LastSingleWaterDeviceID, "GameData?tag=LastSingleWaterDeviceID");
			ES2.Save(LastContainerDataID, "GameData?tag=LastContainerDataID");
			ES2.Save(lastLightVehicleID, "GameData?tag=LastLightVehicleID");

		}
		catch (System.Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	/// <summary>
	/// Renumbers every terrain-spawned object from 1 upward, in the order the snapshot enumerates
	/// them, and reports each old-to-new pair for event objects to EventSpawnerManager before its
	/// final call.
	/// </summary>
	public void FixBrokenIDFromSaveVersion42()
	{
		// The snapshot is needed because GetID adds to the dictionary being rebuilt; enumerating
		// the live dictionary while changing it would throw.
		var oldTSO = new Dictionary<int, TerrainSpawnedObjectNotMono>(TerrainSpawnedObjectNotMono_ID);
		TerrainSpawnedObjectNotMono_ID.Clear();
		LastTerrainSpawnedObjectID = 0;
		foreach(var tso in oldTSO)
        {
			var oldId = tso.Value.ID;
			// Setting the ID to 0 makes GetID issue the next counter value instead of adopting the
			// old ID.
			tso.Value.ID = 0;
            var newId = GetID(tso.Value);
            tso.Value.NeedUpdate = true;
            if (tso.Value is ISpawnedEventNotMono)
            {
				GameControllerSecond.Instance.EventSpawnerManager.FixBrokenIDFromSaveVersion42(oldId, newId);
            }
		}

		GameControllerSecond.Instance.EventSpawnerManager.FinalFixBrokenIDFromSaveVersion42();
	}
}
