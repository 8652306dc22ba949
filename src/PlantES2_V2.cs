/*
 * A save record for one plant. It stores the slot position, the prefab name, growth, the three
 * bonuses, durability and fruit count. Regrow status is stored only for PlantLastStage and stays 0
 * otherwise.
 */
using Evlemex.OccupyMars.PlantSystem;

public class PlantES2_V2
{
	public string prefabName;

	public int position;

	public float growStatus;

	public float grainBonus;

	public float speedBonus;

	public float seedsBonus;

	public float durability;

	public int fruitCount;

	public float regrowStatus;

	public PlantES2_V2()
	{
	}

	public PlantES2_V2(Plant plant, int position)
	{
		this.position = position;
		// Removes the instance suffix so the name matches the prefab: "Crop(Clone)" becomes
		// "Crop".
		prefabName = plant.gameObject.name.Replace("(Clone)", "");
		growStatus = plant.growStatusFloatRange.Current;
		grainBonus = plant.grainBonus;
		speedBonus = plant.speedBonus;
		seedsBonus = plant.seedsBonus;
		durability = plant.getDurability();
		fruitCount = plant.fruitCount;
		if (plant is PlantLastStage plantLastStage)
		{
			regrowStatus = plantLastStage.RegrowStatusFloatRange.Current;
		}
	}
}
