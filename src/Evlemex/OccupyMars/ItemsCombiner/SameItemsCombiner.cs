/*
 * Groups any two items with the same Id, treats them as mergeable only when all their property
 * values match, and merges them with DefaultCombine, keeping item1's properties.
 */
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;

namespace Evlemex.OccupyMars.ItemsCombiner
{
    internal class SameItemsCombiner : IItemsGroupCombiner
    {
        public bool AreInGroup(SavableItem item1, SavableItem item2)
        {
            return item1.Id == item2.Id;
        }

        public bool CanCombine(SavableItem item1, SavableItem item2)
        {
            // Compares item1's property values with item2's current values; none are ignored here.
            return item1.checkIfHaveSamePropertyValue(item2.CurrentPropertyValues);
        }

        public SavableItem Combine(SavableItem item1, SavableItem item2, out int item2leftovers)
        {
            return AutocombinerUtils.DefaultCombine(item1, item2, out item2leftovers);
        }
    }
}
