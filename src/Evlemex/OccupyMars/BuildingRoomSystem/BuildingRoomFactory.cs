/*
 * Creates bare GameObjects that carry the building-system components, and names them. Only
 * CreateBuilding registers its result, by adding it to the game controller's allBuildings list,
 * which OnSave later walks. Rooms and sections are left unattached, so the caller must add them to
 * a building. Water and oxygen sections share one component type and differ only in the substance
 * set on it.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingRoomFactory
	{
		public BuildingHolder CreateBuilding()
		{
			BuildingHolder result = new GameObject().AddComponent<BuildingHolder>();
			result.name = "Building";
			// A holder missing from this list is not written by
			// BuildingRoomSaveLoadHandler.OnSave.
			MonoSingleton<GameControllerSecond>.Instance.allBuildings.Add(result);
			return result;
		}

		public BuildingRoom CreateRoom()
		{
			BuildingRoom buildingRoom = new GameObject().AddComponent<BuildingRoom>();
			buildingRoom.name = "Room";
			return buildingRoom;
		}

		public SingleSectionManager CreatePowerSection()
		{
			SingleSectionManager result = new GameObject().AddComponent<SingleSectionManager>();
			result.name = "PowerSection";
			return result;
		}

		public WaterSectionManager CreateWaterSection()
		{
			WaterSectionManager waterSectionManager = new GameObject().AddComponent<WaterSectionManager>();
			waterSectionManager.name = "WaterSection";
			waterSectionManager.substance = SubstanceType.Water;
			return waterSectionManager;
		}

		public WaterSectionManager CreateOxygenSection()
		{
			WaterSectionManager waterSectionManager = new GameObject().AddComponent<WaterSectionManager>();
			waterSectionManager.name = "OxygenSection";
			waterSectionManager.substance = SubstanceType.Oxygen;
			return waterSectionManager;
		}
	}
}
