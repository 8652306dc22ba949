/*
 * A pickup for a seed magazine item. It scales the item's starting durability and lets callers add
 * greenhouse speed and seed bonuses. Each item property is read, changed, and then written back
 * with SetValue.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class ItemPickUpSeedMagazine : ItemPickup
    {
        /// <summary>
        /// Fraction of the default durability the item starts with, from 0 to 1.
        /// </summary>
        [Range(0, 1)]
        public float startDurabilityProcentage;
        
        public override void Awake()
        {
            if (initialized == true)
            {
                return;
            }

            base.Awake();

            ItemProperty.Float durability = ItemToAdd.GetPropertyValue("Durability").Float;
            // A default of 100 with 0.25 gives a current durability of 25.
            durability.Current = durability.Default * startDurabilityProcentage;
            ItemToAdd.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, durability);
            // The Rigidbody is cached after base Awake has run.
            rigid = GetComponent<Rigidbody>();
        }

        public void SetBonus(float seed, float speed, float durability)
        {
            ItemProperty.Float speedBonus = ItemToAdd.GetPropertyValue("GHSpeedBonus").Float;
            ItemProperty.Float seedBonus = ItemToAdd.GetPropertyValue("GHSeedsBonus").Float;
            ItemProperty.Float dura = ItemToAdd.GetPropertyValue("Durability").Float;

            // Speed and seed bonuses add to their current values, so repeated calls accumulate;
            // durability is replaced outright.
            speedBonus.Current += speed;
            seedBonus.Current += seed;
            dura.Current = durability;

            ItemToAdd.GetPropertyValue("GHSpeedBonus").SetValue(ItemProperty.Type.Float, speedBonus);
            ItemToAdd.GetPropertyValue("GHSeedsBonus").SetValue(ItemProperty.Type.Float, seedBonus);
            ItemToAdd.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, dura);
        }
    }

}
