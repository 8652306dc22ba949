/*
 * Tracks light vehicles by id and saves and loads them through the DataManager events. Registered
 * vehicles go both into an id-to-holder dictionary and into a list of id/type pairs. Saving
 * flattens that list into VehiclesManagerES2's parallel arrays, and loading rebuilds the list,
 * spawns each vehicle and lets it load its own data. Init must run before any save or load reaches
 * this manager.
 */
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class VehicleSaveData
{
	private int vehicleId;
	private VehicleType vehicleType;

	public int VehicleId => vehicleId;
	public VehicleType VehicleType => vehicleType;

	public VehicleSaveData(int vehicleId, VehicleType vehicleType)
	{
		this.vehicleId = vehicleId;
		this.vehicleType = vehicleType;
	}
}

public class VehiclesManager
{
	/// <summary>
	/// Single ES2 key under which all vehicle ids and types are stored together.
	/// </summary>
	private const string IDENTIFIER = "GameData?tag=" + nameof(VehiclesManager);

	public Dictionary<int, LightVehicleReferencesHolder> LightVehicles
	{
		get { return lightVehicles; }
		set { lightVehicles = value; }
	}

	private Dictionary<int, LightVehicleReferencesHolder> lightVehicles = new Dictionary<int, LightVehicleReferencesHolder>();
	private List<VehicleSaveData> vehiclesSaveData = new List<VehicleSaveData>();

	public void Init()
	{
		DataManager.OnSaveData += SaveGame;
		DataManager.OnLoadData += LoadGame;
	}

	public void Deinit()
	{
		DataManager.OnSaveData -= SaveGame;
		DataManager.OnLoadData -= LoadGame;
	}

	private void SaveGame()
	{
		try
		{
			ES2.Save<VehiclesManagerES2>(new VehiclesManagerES2(vehiclesSaveData), IDENTIFIER);
		}
		catch (System.Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	/// <summary>
	/// Does nothing if the key is absent. Index i of the id array pairs with index i of the type
	/// array. Each vehicle is spawned at the origin with identity rotation, given its saved id, and
	/// then loads its own data. Any exception stops the rest of the loop and is logged.
	/// </summary>
	private void LoadGame()
	{
		try
		{
			if (ES2.Exists(IDENTIFIER))
			{
				VehiclesManagerES2 holder = ES2.Load<VehiclesManagerES2>(IDENTIFIER);
				vehiclesSaveData = new List<VehicleSaveData>(); //Reset save data to not duplicate vehicles save data
				for (int i = 0; i < holder.VehicleIds.Length; i++)
				{
					vehiclesSaveData.Add(new VehicleSaveData(holder.VehicleIds[i], holder.VehicleTypes[i]));
				}
                foreach (VehicleSaveData vehicleSaveData in vehiclesSaveData)
                {
                    LightVehicleReferencesHolder holder2 = MonoSingleton<VehiclesSpawner>.Instance.SpawnLightVehicle(vehicleSaveData.VehicleType, Vector3.zero, Quaternion.identity, true);

                    LightVehicleData data = holder2.GetReference<LightVehicleData>();
                    data.VehicleId = vehicleSaveData.VehicleId;
                    data.LoadGame();

                    // Dictionary.Add throws on an id that is already present, which the catch
                    // below would log.
                    lightVehicles.Add(vehicleSaveData.VehicleId, holder2);
                }
            }
        }
		catch (System.Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	/// <summary>
	/// Rejects a holder that is already a dictionary value, a linear scan over all entries.
	/// Otherwise it stores the holder under its own id and queues its id and type for saving; a
	/// different holder with the same id makes Add throw.
	/// </summary>
	public bool TryRegisterLightVehicle(LightVehicleReferencesHolder referencesHolder)
	{
		if (lightVehicles.ContainsValue(referencesHolder))
		{
			return false;
		}
		else
		{
			int vehicleId = referencesHolder.GetReference<LightVehicleData>().VehicleId;
			lightVehicles.Add(vehicleId, referencesHolder);
			vehiclesSaveData.Add(new VehicleSaveData(vehicleId, referencesHolder.GetReference<LightVehicleData>().VehicleType));
			return true;
		}
	}

	public bool ContainsLightVehicle(LightVehicleReferencesHolder referencesHolder)
	{
		return lightVehicles.ContainsValue(referencesHolder);
	}

	public bool TryGetLightVehicle(int id, out LightVehicleReferencesHolder referencesHolder)
	{
		return lightVehicles.TryGetValue(id, out referencesHolder);
	}

	public List<LightVehicleReferencesHolder> GetUnlockedLightVehicles()
	{
		// Filters the registered vehicles, keeping only those whose data reports IsUnlocked.
		return lightVehicles.Values.Where(x => x.GetReference<LightVehicleData>().IsUnlocked).ToList();
	}
}

/// <summary>
/// Save shape for the manager, with ids and types in two arrays of equal length where the same
/// index describes one vehicle.
/// </summary>
public class VehiclesManagerES2
{
	private int[] vehicleIds;
	private VehicleType[] vehicleTypes;

	public int[] VehicleIds
	{
		get { return vehicleIds; }
		set { vehicleIds = value; }
	}

	public VehicleType[] VehicleTypes
	{
		get { return vehicleTypes; }
		set { vehicleTypes = value; }
	}

	public VehiclesManagerES2()
	{
	}

	/// <summary>
	/// Copies the list in order, so an empty list gives two empty arrays.
	/// </summary>
	public VehiclesManagerES2(List<VehicleSaveData> vehiclesSaveData)
	{
		vehicleIds = new int[vehiclesSaveData.Count];
		vehicleTypes = new VehicleType[vehiclesSaveData.Count];

		for (int i = 0; i < vehiclesSaveData.Count; i++)
		{
			vehicleIds[i] = vehiclesSaveData[i].VehicleId;
			vehicleTypes[i] = vehiclesSaveData[i].VehicleType;
		}
	}
}
