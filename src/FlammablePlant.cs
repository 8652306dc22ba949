/*
 * Heat handling for a plant slot. While the plant is not burning, each Heating call first adds 3
 * heat and schedules Cooling after 1 s. Once heat reaches susceptibility, each call removes 2% of
 * the default durability instead, and the plant ignites and unlocks an achievement when durability
 * hits zero.
 */
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvivalMod;
using UnityEngine;

public class FlammablePlant : FlammableObject
{
	private PlaceForPlant placeForPlant;

	private Plant plant;

	protected void Start()
	{
		placeForPlant = GetComponent<PlaceForPlant>();
	}

	public override void Heating(Vector3 target)
	{
		// The plant is cached on the first heating call that finds one, and heat restarts from 0
		// at that point. With a default durability of 100, each hot call removes 2, so ignition
		// takes 50 calls from full.
		if (plant == null)
		{
			plant = placeForPlant.plant;
			if (plant == null)
			{
				return;
			}
			heatValue = 0;
		}
		if (!isFire)
		{
			CancelInvoke("Cooling");
			if (heatValue >= susceptibility)
			{
				plant.setDurability(Mathf.Clamp(plant.getDurability() - plant.defaultDurability * 0.02f, 0f, plant.defaultDurability));
				if (plant.getDurability() == 0f)
				{
					Fire(target);
				}
			}
			else
			{
				heatValue += 3;
				Invoke("Cooling", 1f);
			}
		}
	}

	protected override void Fire(Vector3 firePlace)
	{
		base.Fire(firePlace);
		GameControllerSecond.Achievements.UnlockAchievement(Achievement.ACHIEVEMENT_COOKING_VEGE);
	}
}
