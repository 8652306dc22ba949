/*
 * An item produced by the seed machine. SetBonus adds to the item's existing GHSpeedBonus and
 * GHSeedsBonus but overwrites Durability. For example, speed 0.1 on a stored 0.2 gives 0.3.
 */
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;

public class SeedMachineCreatedItem : DeviceCreatedItem
{
	public void SetBonus(float speed, float seed, float durability)
	{
		Float @float = ItemToAdd.GetPropertyValue("GHSpeedBonus").Float;
		Float float2 = ItemToAdd.GetPropertyValue("GHSeedsBonus").Float;
		Float float3 = ItemToAdd.GetPropertyValue("Durability").Float;
		@float.Current += speed;
		float2.Current += seed;
		float3.Current = durability;
		ItemToAdd.GetPropertyValue("GHSpeedBonus").SetValue(ItemProperty.Type.Float, @float);
		ItemToAdd.GetPropertyValue("GHSeedsBonus").SetValue(ItemProperty.Type.Float, float2);
		ItemToAdd.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, float3);
	}
}
