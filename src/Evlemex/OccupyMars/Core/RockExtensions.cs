/*
 * Scales rock mass and bucket capacity by the freeplay WEALTH_RESOURCES condition and maps between
 * RockResources values, item names and translation keys. A rock's composition is a four-slot
 * breakdown. GetSubComponentsByRockResource gives the resource for each slot, with the rock's own
 * resource first, and GetProcentageSubcomponentByIndex gives each slot's share.
 * AddSubComponentsByMass adds the rounded shares of a scaled mass into a counter array.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    public static class RockExtensions
    {
        public static float MultiplyRockMassByConditions(this float mass)
        {
            // The factor is (3 - WEALTH_RESOURCES) * 0.006; with WEALTH_RESOURCES 1, a mass of 100
            // becomes 100 * 2 * 0.006 = 1.2.
            mass =
                mass *
                (3 - Freeplay.Data.FreeplayStartConditions.WEALTH_RESOURCES) *
                0.03f *
                0.2f;
            return mass;
        }

        public static int MultiplyBucketCapacityByConditions(this int mass)
        {
            // Same wealth factor without the 0.2: a capacity of 100 with WEALTH_RESOURCES 1 gives
            // round(100 * 2 * 0.03) = 6.
            mass =
                Mathf.RoundToInt(
                    mass *
                    (float)(3 - Freeplay.Data.FreeplayStartConditions.WEALTH_RESOURCES) *
                    0.03f);
            return mass;
        }        

        public static ItemData GetItemDataByRockResource(this RockResources rockResources)
        {
            // Returns the item written to the out parameter by the database lookup on the name
            // from GetItemNameByRockResource.
            InventoryController.Instance.Database.FindItemByName(GetItemNameByRockResource(rockResources), out ItemData item);
            return item;
        }

        public static string GetItemNameByRockResource(this RockResources rockResources)
        {
            switch (rockResources)
            {
                // None is the silicon rock; any value not listed returns null.
                case RockResources.None:
                    return "Silicon";
                case RockResources.Iron:
                    return "Iron";
                case RockResources.Calcium:
                    return "Calcium";
                case RockResources.Aluminium:
                    return "Aluminium";
                case RockResources.Uranium:
                    return "Uranium";
            }

            return null;
        }

        public static RockResources GetRockResourceByItemName(this string rockResources)
        {
            switch (rockResources)
            {
                case "Silicon":
                    return RockResources.None;
                case "Iron":
                    return RockResources.Iron;
                case "Calcium":
                    return RockResources.Calcium;
                case "Aluminium":
                    return RockResources.Aluminium;
                case "Uranium":
                    return RockResources.Uranium;
            }

            // Unknown names fall back to None, the same result as Silicon.
            return RockResources.None;
        }

        public static KeyTranslation GetKeyTranslationByRockResource(this RockResources rockResources)
        {
            switch (rockResources)
            {
                case RockResources.None:
                    return KeyTranslation.Silicon;
                case RockResources.Iron:
                    return KeyTranslation.Iron;
                case RockResources.Calcium:
                    return KeyTranslation.Calcium;
                case RockResources.Aluminium:
                    return KeyTranslation.Aluminium;
                case RockResources.Uranium:
                    return KeyTranslation.Uranium;
            }

            return KeyTranslation.Silicon;
        }

        public static RockResources[] GetSubComponentsByRockResource(this RockResources rockResources)
        {
            // Index 0 is always the rock's own resource, which pairs it with the largest share;
            // the Uranium list has no Calcium slot.
            switch (rockResources)
            {
                case RockResources.None:
                    return new [] { RockResources.None, RockResources.Iron, RockResources.Calcium, RockResources.Aluminium };
                case RockResources.Iron:
                    return new [] { RockResources.Iron, RockResources.None, RockResources.Calcium, RockResources.Aluminium };
                case RockResources.Calcium:
                    return new [] { RockResources.Calcium, RockResources.None, RockResources.Iron, RockResources.Aluminium };
                case RockResources.Aluminium:
                    return new [] { RockResources.Aluminium, RockResources.None, RockResources.Iron, RockResources.Calcium };
                case RockResources.Uranium:
                    return new [] { RockResources.Uranium, RockResources.None, RockResources.Iron, RockResources.Aluminium };
            }

            return null;
        }

        public static float GetProcentageSubcomponentByIndex(this int index)
        {
            // The four shares add up to about 1, so the whole scaled mass is split across the
            // slots; any other index gets 0.
            switch (index)
            {
                case 0:
                    return 0.5882353f;
                case 1:
                    return 0.14705883f;
                case 2:
                    return 0.029411765f;
                case 3:
                    return 0.23529412f;
            }

            return 0;
        }

        public static void AddSubComponentsByMass(ref int[] subComponents, float mass)
        {
            // Example: a mass of 1000 with WEALTH_RESOURCES 1 scales to 12, adding 7, 2, 0 and 3
            // to slots 0 to 3; slots past index 3 receive nothing.
            mass = MultiplyRockMassByConditions(mass);
            for (int i = 0; i < subComponents.Length;i++)
            {
                subComponents[i] += Mathf.RoundToInt(mass * GetProcentageSubcomponentByIndex(i));
            }
        }


    }
}
