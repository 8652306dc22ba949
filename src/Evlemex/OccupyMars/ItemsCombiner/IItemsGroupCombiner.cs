/*
 * Internal contract that tests whether two items share a group and can combine, then combines them
 * and returns the second item's leftovers through an out int.
 */
using UltimateSurvival;

namespace Evlemex.OccupyMars.ItemsCombiner
{
	internal interface IItemsGroupCombiner
	{
		bool AreInGroup(SavableItem item1, SavableItem item2);

		bool CanCombine(SavableItem item1, SavableItem item2);

		SavableItem Combine(SavableItem item1, SavableItem item2, out int item2leftovers);
    }
}
