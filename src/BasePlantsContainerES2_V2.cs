/*
 * Turns a plant container into a save record. It counts the occupied slots, fills a compact array
 * with one record per plant, tags each record with its slot index, and copies the container's
 * water, nitrogen, power and soil.
 */
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using UnityEngine;

public class BasePlantsContainerES2_V2
{
	public PlantES2_V2[] plants;

	public float water;

	public float nitrogen;

	public float lightParam;

	public int soil;

	public BasePlantsContainerES2_V2()
	{
	}

	public BasePlantsContainerES2_V2(BasePlantsContainer container)
	{
		int occupiedCount = 0;
		foreach (PlaceForPlant place in container.PlacesForPlants)
		{
			if (place.plant != null)
			{
				occupiedCount++;
			}
		}
		plants = new PlantES2_V2[occupiedCount];
		// slotIndex advances for every place, but plantIndex advances only for occupied ones. For
		// example, plants in slots 0 and 2 give plants[0].position 0 and plants[1].position 2.
		int slotIndex = 0;
		int plantIndex = 0;
		foreach (PlaceForPlant place in container.PlacesForPlants)
		{
			if (place.plant != null)
			{
				plants[plantIndex] = new PlantES2_V2(place.plant, slotIndex);
				plantIndex++;
			}
			slotIndex++;
		}
		water = container.water;
		nitrogen = container.nitrogen;
		lightParam = container.power;
		soil = container.soil;
	}
}
