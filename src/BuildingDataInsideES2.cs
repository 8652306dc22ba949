using System;
using UltimateSurvival.Building;
using UnityEngine;

/// <summary>
/// The save record of a building placed inside another (furniture, devices in a room): the common
/// building record plus the id of the building it stands in.
/// </summary>
[Serializable]
public class BuildingDataInsideES2 : BuildingDataES2
{
	public int insideWhoID;

	public BuildingDataInsideES2()
	{
	}

	public BuildingDataInsideES2(int id, Transform buildingTrans, BuildingPiece insideWho, Color buildingColor)
	{
		UpdateValues(id, buildingTrans, insideWho, buildingColor);
	}

	public void UpdateValues(int id, Transform buildingTrans, BuildingPiece insideWho, Color buildingColor)
	{
		insideWhoID = insideWho != null ? insideWho.ID : 0;
		UpdateValues(id, buildingTrans, buildingColor);
	}
}
