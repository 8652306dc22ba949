/*
 * Group combiner for same-Id, non-tool items that carry withering-related properties. Before
 * comparing or merging, it projects each item's durability with the main inventory's
 * SimulateCurrentDurability. An item counts as settled when that call's out Float is above zero or
 * its simulated durability equals the maximum. Settled stacks merge only with settled stacks, and
 * the merged item takes item1's simulated update date.
 */
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;
using System.Collections.Generic;

using Float = UltimateSurvival.ItemProperty.Float;

namespace Evlemex.OccupyMars.ItemsCombiner
{
    internal class FruitsAutocombiner : IItemsGroupCombiner
    {
        /// <summary>
        /// The property and category checks look at item1 only, alongside the Id equality.
        /// </summary>
        public bool AreInGroup(SavableItem item1, SavableItem item2)
        {
            return item1.Id == item2.Id &&
                item1.ItemData.HasProperty("DurabilityBeforeWither") &&
                item1.ItemData.HasProperty("GHSpecies") &&
                item1.ItemData.HasProperty("Durability") &&
                item1.ItemData.HasProperty("UpdateDate") &&
                !item1.ItemData.Category.Equals("Tool");
        }

        public bool CanCombine(SavableItem item1, SavableItem item2)
        {
            // These three properties are skipped here because IsDurabilitySimilar compares them
            // and Combine sets them.
            var propertiesToIgnore = new HashSet<string> { "DurabilityBeforeWither", "Durability", "UpdateDate", };

            if (!item1.checkIfHaveSamePropertyValue(item2, propertiesToIgnore))
                return false;

            return IsDurabilitySimilar(item1, item2, 0.15f);

            
        }

        /// <summary>
        /// If both items are settled the answer is true; if only one is, it is false; if neither
        /// is, the simulated durabilities must lie within the given fraction of the maximum. The
        /// full-durability test uses exact float equality.
        /// </summary>
        private bool IsDurabilitySimilar(SavableItem item1, SavableItem item2, float procentageDifference)
        {
            float maxValue = item1.GetPropertyValue("Durability").Float.Default;

            Float afterWitherDurability;
            Float afterWitherDurability2;
            string updateDate;

            float curValue1 = InventoryController.Instance.mainInventory.SimulateCurrentDurability(item1, out updateDate, out afterWitherDurability, 0).Current;
            float curValue2 = InventoryController.Instance.mainInventory.SimulateCurrentDurability(item2, out updateDate, out afterWitherDurability2, 0).Current;

            if ((afterWitherDurability.Current > 0 || curValue1 == maxValue) && (afterWitherDurability2.Current > 0 || curValue2 == maxValue))
                return true;
            else if (afterWitherDurability.Current > 0 || curValue1 == maxValue)
                return false;
            else if (afterWitherDurability2.Current > 0 || curValue2 == maxValue)
                return false;

            return AutocombinerUtils.AreSimilarByPercentage(curValue1, curValue2, maxValue, procentageDifference);
        }

        /// <summary>
        /// Merges the stack counts first. If both items are settled, DurabilityBeforeWither takes
        /// the larger of the two out values. Otherwise Durability becomes a count-weighted average
        /// that counts only the units moved from item2: item1 at 4 and item2 at 6 with 2 left over
        /// gives weights of 4 and 4.
        /// </summary>
        public SavableItem Combine(SavableItem item1, SavableItem item2, out int item2leftovers)
        {
            var resultItem = AutocombinerUtils.DefaultCombine(item1, item2, out item2leftovers);

            Float afterWitherDurability1;
            Float beforeWitherDurability1;
            string updateDate1;

            afterWitherDurability1 = InventoryController.Instance.mainInventory.SimulateCurrentDurability(item1, out updateDate1, out beforeWitherDurability1, 0);

            Float beforeWitherDurability2;
            Float afterWitherDurability2;
            string updateDate2;

            afterWitherDurability2 = InventoryController.Instance.mainInventory.SimulateCurrentDurability(item2, out updateDate2, out beforeWitherDurability2, 0);

            if ((beforeWitherDurability1.Current > 0 || afterWitherDurability1.Current == afterWitherDurability1.Default) && (beforeWitherDurability2.Current > 0 || afterWitherDurability2.Current == afterWitherDurability2.Default))
            {
                AutocombinerUtils.CombineByBiggerValue(resultItem.GetPropertyValue("DurabilityBeforeWither"), beforeWitherDurability1, beforeWitherDurability2);
            }
            else
            {                
                var count1 = item1.CurrentInStack;
                var count2 = item2.CurrentInStack - item2leftovers;
                AutocombinerUtils.CombineByAverage(resultItem.GetPropertyValue("Durability"), afterWitherDurability1, afterWitherDurability2, count1, count2);
            }

            // The result takes the update date returned by item1's simulation.
            resultItem.GetPropertyValue("UpdateDate").SetValue(UltimateSurvival.ItemProperty.Type.String, updateDate1);

            return resultItem;
        }
    }
}
