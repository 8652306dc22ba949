/*
 * Sorts savable items by ascending Id. Within the same Id, larger stacks come first, so each item
 * type is grouped with its fullest stacks leading.
 */
using System.Collections.Generic;
using UltimateSurvival;

public class ItemContainerComparer : IComparer<SavableItem>
{
	public int Compare(SavableItem item1, SavableItem item2)
	{
        if (item1.Id == item2.Id)
        {
            if (item1.CurrentInStack == item2.CurrentInStack)
            {
                return 0;
            }
            // For example, with stacks of 3 and 7 and the same Id, 3 < 7 returns 1, so the 7-stack
            // sorts ahead.
            if (item1.CurrentInStack < item2.CurrentInStack)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        return item1.Id.CompareTo(item2.Id);

    }
}
