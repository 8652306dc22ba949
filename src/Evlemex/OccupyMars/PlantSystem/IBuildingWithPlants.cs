/*
 * Declares what a plant-holding building exposes: settable nitrogen and soil Values, its plant
 * controller, water and power devices, a float usage per SelectedParam, an hourly update and its
 * BuildingRoom.
 */
using UltimateSurvival;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.BuildingRoomSystem;

namespace Evlemex.OccupyMars.PlantSystem
{
	public interface IBuildingWithPlants
	{
		Value<float> Nitrogen { get; set; }

		Value<int> Soil { get; set; }

		BasePlantController BasePlantController { get; }

		SingleWaterDevice WaterDevice { get; }

		SinglePowerDevice PowerDevice { get; }

		float CalculateUse(SelectedParam param);

		void hourUpdate();

		BuildingRoom GetRoom();
    }
}
