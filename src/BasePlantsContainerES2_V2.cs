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

	/// <summary>
	/// Only occupied places are saved, and each plant keeps its slot index. Example: plants in
	/// slots 0 and 2 give two entries with positions 0 and 2.
	/// </summary>
	public BasePlantsContainerES2_V2(BasePlantsContainer GHBPC)
	{
		int num = 0;
		foreach (PlaceForPlant placesForPlant in GHBPC.PlacesForPlants)
		{
			if (placesForPlant.plant != null)
			{
				num++;
			}
		}
		plants = new PlantES2_V2[num];
		int num2 = 0;
		int num3 = 0;
		foreach (PlaceForPlant placesForPlant2 in GHBPC.PlacesForPlants)
		{
			if (placesForPlant2.plant != null)
			{
				plants[num3] = new PlantES2_V2(placesForPlant2.plant, num2);
				num3++;
			}
			num2++;
		}
		water = GHBPC.water;
		nitrogen = GHBPC.nitrogen;
		lightParam = GHBPC.power;
		soil = GHBPC.soil;
	}
}
