/*
 * Group combiner for same-Id, non-tool items that carry species, durability and update-date
 * properties. Pairs can merge when their other properties match and their simulated durabilities
 * are within 15% of the maximum. A merge averages Durability by the units actually moved, takes
 * the lower DurabilityBeforeWither when item1 has that property, and uses item1's simulated date.
 */
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;
using System.Collections.Generic;

using Float = UltimateSurvival.ItemProperty.Float;

namespace Evlemex.OccupyMars.ItemsCombiner
{
    internal class PlantsAutocombiner : IItemsGroupCombiner
    {
        public bool AreInGroup(SavableItem item1, SavableItem item2)
        {
            // Every pair that FruitsAutocombiner accepts also passes this check, so the order in
            // ItemsCombiner decides which of the two handles such pairs.
            return item1.Id == item2.Id && 
                item1.ItemData.HasProperty("GHSpecies") &&
                item1.ItemData.HasProperty("Durability") &&
                item1.ItemData.HasProperty("UpdateDate") &&
                !item1.ItemData.Category.Equals("Tool");
        }

        public bool CanCombine(SavableItem item1, SavableItem item2)
        {
            var propertiesToIgnore = new HashSet<string> { "Durability", "UpdateDate", "DurabilityBeforeWither" };

            if (!item1.checkIfHaveSamePropertyValue(item2, propertiesToIgnore))
                return false;

            return IsDurabilitySimilar(item1, item2, 0.15f);
        }

        /// <summary>
        /// AreSimilarByPercentage also rejects a pair if either simulated durability is roughly
        /// zero.
        /// </summary>
        private bool IsDurabilitySimilar(SavableItem item1, SavableItem item2, float procentageDifference)
        {
            Float afterWitherDurability;
            Float beforeWitherDurability;

            string updateDate;
            float maxValue = item1.GetPropertyValue("Durability").Float.Default;

            float curValue1 = InventoryController.Instance.mainInventory.SimulateCurrentDurability(item1, out updateDate, out afterWitherDurability, 0).Current;
            float curValue2 = InventoryController.Instance.mainInventory.SimulateCurrentDurability(item2, out updateDate, out beforeWitherDurability, 0).Current;

            return AutocombinerUtils.AreSimilarByPercentage(curValue1, curValue2, maxValue, procentageDifference);
        }

        public SavableItem Combine(SavableItem item1, SavableItem item2, out int item2leftovers)
        {
            var resultItem = AutocombinerUtils.DefaultCombine(item1, item2, out item2leftovers);

            Float afterWitherDurability;
            Float beforeWitherDurability;
            string updateDate;

            afterWitherDurability = InventoryController.Instance.mainInventory.SimulateCurrentDurability(item1, out updateDate, out beforeWitherDurability, 0);

            Float beforeWitherDurability2;
            Float afterWitherDurability2;
            string updateDate2;

            afterWitherDurability2 = InventoryController.Instance.mainInventory.SimulateCurrentDurability(item2, out updateDate2, out beforeWitherDurability2, 0);

            // Item2 counts only the units that DefaultCombine moved into the result.
            var count1 = item1.CurrentInStack;
            var count2 = item2.CurrentInStack - item2leftovers;
            AutocombinerUtils.CombineByAverage(resultItem.GetPropertyValue("Durability"), afterWitherDurability, afterWitherDurability2, count1, count2);
            // Only item1 is checked for the property before both out values are used.
            if(item1.HasProperty("DurabilityBeforeWither"))
                AutocombinerUtils.CombineByLowerValue(resultItem.GetPropertyValue("DurabilityBeforeWither"), beforeWitherDurability, beforeWitherDurability2);

            // The date comes from item1's simulation call.
            resultItem.GetPropertyValue("UpdateDate").SetValue(UltimateSurvival.ItemProperty.Type.String, updateDate);

            return resultItem;
        }
    }
}
