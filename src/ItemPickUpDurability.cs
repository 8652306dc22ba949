/*
 * Sets the item's Durability property to a fraction of its default during Awake.
 * SetDurabilityToHalf can apply the fraction again later.
 */
using UltimateSurvival;
using UnityEngine;
using static UltimateSurvival.ItemProperty;


public class ItemPickUpDurability : ItemPickup
{
    [Range(0, 1)]
    public float startDurabilityProcentage;

    public override void Awake()
    {
        // An already initialized pickup skips both base.Awake and the durability change, so the
        // value is not scaled twice.
        if (initialized)
            return;

        base.Awake();
        UpdateItemPickUpDurability();
    }

    public void UpdateItemPickUpDurability()
    {
        Float durability = ItemToAdd.GetPropertyValue("Durability").Float;
        // With a default of 100 and a fraction of 0.3, Current becomes 30.
        durability.Current = durability.Default * startDurabilityProcentage;
        ItemToAdd.GetPropertyValue("Durability").SetValue(Type.Float, durability);
    }

    public void SetDurabilityToHalf()
    {
        startDurabilityProcentage = 0.5f;
        UpdateItemPickUpDurability();
    }
}
