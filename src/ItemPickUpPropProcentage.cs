/*
 * Scales each float property named in propertyNames to the fraction stored at the same index, once
 * in Awake.
 */
using UltimateSurvival;
using UnityEngine;
using static UltimateSurvival.ItemProperty;


public class ItemPickUpPropProcentage : ItemPickup
{
    [SerializeField]
    public string[] propertyNames;

    [Header("property must be float"),Range(0, 1), SerializeField]
    public float[] startDurabilityProcentage;

    public override void Awake()
    {
        // An already initialized pickup skips the scaling, so the values are not reduced again.
        if (initialized)
            return;

        base.Awake();

        // startDurabilityProcentage must be at least as long as propertyNames; for example a
        // default of 50 with a fraction of 0.5 gives a Current of 25.
        for (int i = 0; i < propertyNames.Length; i++)
        {
            Float durability = ItemToAdd.GetPropertyValue(propertyNames[i]).Float;
            durability.Current = durability.Default * startDurabilityProcentage[i];
            ItemToAdd.GetPropertyValue(propertyNames[i]).SetValue(Type.Float, durability);
        }
    }
}
