/*
 * Adds IsAlivePlant, which is true only for an item with GHPlant and Durability properties whose
 * current Durability is not zero.
 */
using UnityEngine;

namespace UltimateSurvival
{
    public static class ItemExtension
    {
        public static bool IsAlivePlant(this SavableItem savableItem)
        {
            if(savableItem.HasProperty("GHPlant") && savableItem.HasProperty("Durability"))
            {
                if(savableItem.GetPropertyValue("Durability").Float.Current != 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
