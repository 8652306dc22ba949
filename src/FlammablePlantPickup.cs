/*
 * Heat handling for a picked plant item. While it is not burning, each Heating call removes 20% of
 * the item's default Durability, so an item at full durability ignites on the fifth call, which
 * also unlocks an achievement.
 */
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;
using UltimateSurvivalMod;
using UnityEngine;

public class FlammablePlantPickup : FlammableObject
{
	private PlantItemPickup plantPickup;

	private float defaultDurability;

	protected void Start()
	{
		plantPickup = GetComponent<PlantItemPickup>();
		// The default durability is read once at Start and used as both the step base and the
		// upper clamp.
		defaultDurability = plantPickup.ItemToAdd.GetPropertyValue("Durability").Float.Default;
	}

	public override void Heating(Vector3 target)
	{
		if (!isFire)
		{
			CancelInvoke("Cooling");
			Float @float = plantPickup.ItemToAdd.GetPropertyValue("Durability").Float;
			@float.Current = Mathf.Clamp(@float.Current - defaultDurability * 0.2f, 0f, defaultDurability);
			// The reduced value is stored back into the item's property. With a default of 10,
			// durability goes 10, 8, 6, 4, 2, 0 and ignites at 0.
			plantPickup.ItemToAdd.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, @float);
			if (@float.Current == 0f)
			{
				Fire(target);
			}
		}
	}

	protected override void Fire(Vector3 firePlace)
	{
		base.Fire(firePlace);
		GameControllerSecond.Achievements.UnlockAchievement(Achievement.ACHIEVEMENT_COOKING_VEGE);
	}
}
