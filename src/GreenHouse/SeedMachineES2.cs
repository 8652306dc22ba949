/*
 * Serializable save snapshot of a SeedMachine's three output magazines, stored as parallel arrays
 * indexed 0 left, 1 center and 2 right. For each magazine whose item object is active, it copies
 * the item name, the current GHSpeedBonus, GHSeedsBonus and Durability property values, and the
 * stack count. Inactive slots keep false and an empty name.
 */
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.Greenhouses
{
    [System.Serializable]
    public class SeedMachineES2
    {
        /// <summary>
        /// Parallel arrays: the same index means the same magazine in every array, so all six must
        /// stay the same length.
        /// </summary>
        public bool[] activedMagazines;
        public string[] itemNames;
        public float[] speedBonus;
        public float[] seedsBonus;
        public float[] volume;
        public int[] stack;
        /// <summary>
        /// The empty constructor leaves every array null.
        /// </summary>
        public SeedMachineES2()
        {
               
        }

        public SeedMachineES2(SeedMachine seedMachine)
        {
            activedMagazines = new bool[3];
            itemNames = new string[3];
            speedBonus = new float[3];
            seedsBonus = new float[3];
            volume = new float[3];
            stack = new int[3];
            // An inactive slot gets false and an empty name, while its speedBonus, seedsBonus,
            // volume and stack entries stay 0 from array creation. For example, if only the center
            // is active, activedMagazines is {false, true, false} and itemNames is {"", name, ""}.
            if(seedMachine.leftCreatedItem.gameObject.activeSelf)
            {
                activedMagazines[0] = true;
                itemNames[0] = seedMachine.leftCreatedItem.ItemToAdd.Name;
                speedBonus[0] = seedMachine.leftCreatedItem.ItemToAdd.GetPropertyValue("GHSpeedBonus").Float.Current;
                seedsBonus[0] = seedMachine.leftCreatedItem.ItemToAdd.GetPropertyValue("GHSeedsBonus").Float.Current;
                // volume stores the item's Durability property.
                volume[0] = seedMachine.leftCreatedItem.ItemToAdd.GetPropertyValue("Durability").Float.Current;
                stack[0] = seedMachine.leftCreatedItem.ItemToAdd.CurrentInStack;
            }
            else
            {
                itemNames[0] = "";
                activedMagazines[0] = false;
            }

            if(seedMachine.centerCreatedItem.gameObject.activeSelf)
            {
                activedMagazines[1] = true;
                itemNames[1] = seedMachine.centerCreatedItem.ItemToAdd.Name;
                speedBonus[1] = seedMachine.centerCreatedItem.ItemToAdd.GetPropertyValue("GHSpeedBonus").Float.Current;
                seedsBonus[1] = seedMachine.centerCreatedItem.ItemToAdd.GetPropertyValue("GHSeedsBonus").Float.Current;
                volume[1] = seedMachine.centerCreatedItem.ItemToAdd.GetPropertyValue("Durability").Float.Current;
                stack[1] = seedMachine.centerCreatedItem.ItemToAdd.CurrentInStack;
            }
            else
            {
                itemNames[1] = "";
                activedMagazines[1] = false;
            }

            if(seedMachine.rightCreatedItem.gameObject.activeSelf)
            {
                activedMagazines[2] = true;
                itemNames[2] = seedMachine.rightCreatedItem.ItemToAdd.Name;
                speedBonus[2] = seedMachine.rightCreatedItem.ItemToAdd.GetPropertyValue("GHSpeedBonus").Float.Current;
                seedsBonus[2] = seedMachine.rightCreatedItem.ItemToAdd.GetPropertyValue("GHSeedsBonus").Float.Current;
                volume[2] = seedMachine.rightCreatedItem.ItemToAdd.GetPropertyValue("Durability").Float.Current;
                stack[2] = seedMachine.rightCreatedItem.ItemToAdd.CurrentInStack;
            }
            else
            {
                itemNames[2] = "";
                activedMagazines[2] = false;
            }
        }
    }
}
