using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

/// <summary>
/// What the save keeps of one placed building: its id and prefab, where it stands (as cords),
/// its rotation and scale, health, smog, ice and dirt, colour, the ids of its power/water/oxygen/
/// methane devices and of its containers. Everything is read from the building when the record is
/// made or updated. A device or container id of 0 means none.
/// </summary>
[Serializable]
public class BuildingDataES2
{
	public int dataID;
	public string prefabName;
	public CordsES2 position;
	public Vector3 euler;
	public Vector3 lossyScale;
	public float hp;
	public float smogLevel;
	public float iceLevel;
	public float dirtLevel;
	public Color buildingColor;
	public int powerDeviceId;
	public int oxygenDeviceId;
	public int methaneDeviceId;
	public int waterDeviceId;
	public int[] containerDataId = new int[0];

	/// <summary>Easy Save builds records with this before reading them.</summary>
	public BuildingDataES2()
	{
	}

	public BuildingDataES2(int id, Transform buildingTrans, Color buildingColor)
	{
		UpdateValues(id, buildingTrans, buildingColor);
	}

	/// <summary>Reads the building's current state into the record.</summary>
	public virtual void UpdateValues(int id, Transform buildingTrans, Color buildingColor)
	{
		dataID = id;
		this.buildingColor = buildingColor;
		prefabName = buildingTrans.gameObject.name.Replace("(Clone)", "").Trim();

		StandardCords.Cords cords = StandardCords.GetCordsPosition(buildingTrans.position, false);
		position = new CordsES2 { X = cords.x, Y = cords.y, position = cords.position };
		euler = buildingTrans.eulerAngles;
		lossyScale = buildingTrans.lossyScale;

		GenericVitals genericVitals = buildingTrans.GetComponent<GenericVitals>();
		if (genericVitals != null && genericVitals.Entity != null)
		{
			hp = genericVitals.Entity.Health.Get();
		}

		UnitVitals unitVitals = genericVitals as UnitVitals;
		if (unitVitals != null)
		{
			smogLevel = unitVitals.smogLevel;
			iceLevel = unitVitals.iceLevel;
			dirtLevel = unitVitals.DirtLevel;

			powerDeviceId = unitVitals.powerDevice != null ? unitVitals.powerDevice.ID : 0;
			waterDeviceId = unitVitals.waterDevice != null ? unitVitals.waterDevice.ID : 0;
			oxygenDeviceId = unitVitals.oxygenDevice != null ? unitVitals.oxygenDevice.ID : 0;
			methaneDeviceId = unitVitals.methaneDevice != null ? unitVitals.methaneDevice.ID : 0;

			List<ContainerData> containers = unitVitals.ContainersDataToSave;
			containerDataId = new int[containers.Count];
			for (int i = 0; i < containers.Count; i++)
			{
				containerDataId[i] = containers[i] != null ? containers[i].ID : 0;
			}
		}
	}

	/// <summary>True when this record is the one kept for building id.</summary>
	public bool compareNotFull(int id, Transform buildingTrans)
	{
		return dataID == id;
	}
}
