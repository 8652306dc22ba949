/*
 * A plant in pickup form, whose state lives in `ItemToAdd`'s properties. On `Start` it seeks the
 * Grow animation to the stored growth fraction. The withered look takes a durability fraction.
 * `setDurabilityToProperty` stores an absolute value, and `updateDurability` reapplies the stored
 * one.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class PlantItemPickup : ItemPickup
    {
        [Header("Plant")]
        public Animator anim;

        public List<MeshRenderer> witheredMaterial = new List<MeshRenderer>();
        public List<SkinnedMeshRenderer> witheredMaterialSkin = new List<SkinnedMeshRenderer>();

        protected override void Start()
        {
            base.Start();
            changeAnimState();
        }

        [ContextMenu("testAnimation")]
        public virtual void changeAnimState()
        {
            // For example, current 50 in a 0–200 range plays at 0.25.
            ItemProperty.FloatRange rang = ItemToAdd.GetPropertyValue("GHGrowStatus").FloatRange;
            anim.Play("Grow", 0, ((rang.Current - rang.Min) / (rang.Max - rang.Min)));
        }

        /// <summary>
        /// `value` is a fraction from 0 to 1 and is written to the shader as 1 minus it. A single
        /// material is set directly. With several materials, only those with the property are set.
        /// </summary>
        public void setDurability(float value)
        {
            foreach (MeshRenderer item in witheredMaterial)
            {
                if (item.materials.Length == 1)
                {
                    item.material.SetFloat("_WitheredProgress", 1 - value);
                    continue;
                }

                for (int i = 0; i < item.materials.Length; i++)
                {
                    if (item.materials[i].HasProperty("_WitheredProgress"))
                        item.materials[i].SetFloat("_WitheredProgress", 1 - value);
                }
            }
            foreach (SkinnedMeshRenderer item in witheredMaterialSkin)
            {
                if (item.materials.Length == 1)
                {
                    item.material.SetFloat("_WitheredProgress", 1 - value);
                    continue;
                }

                for (int i = 0; i < item.materials.Length; i++)
                {
                    if (item.materials[i].HasProperty("_WitheredProgress"))
                        item.materials[i].SetFloat("_WitheredProgress", 1 - value);
                }
            }
        }

        /// <summary>
        /// Clamps to the range 0 to `Default`: a value of 150 with `Default` 100 stores 100. The
        /// visuals are then updated with the resulting fraction.
        /// </summary>
        public void setDurabilityToProperty(float value)
        {
            ItemProperty.Float Durability = ItemToAdd.GetPropertyValue("Durability").Float;
            Durability.Current = Mathf.Clamp(value, 0, Durability.Default);
            ItemToAdd.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, Durability);
            setDurability(Durability.Current / Durability.Default);
        }

        /// <summary>
        /// Reapplies the visuals from the durability already stored on the item.
        /// </summary>
        public void updateDurability()
        {
            ItemProperty.Float Durability = ItemToAdd.GetPropertyValue("Durability").Float;
            setDurability(Durability.Current / Durability.Default);
        }
    }
}
