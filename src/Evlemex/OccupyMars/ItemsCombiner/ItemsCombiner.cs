/*
 * Picks the first group combiner in the collection whose AreInGroup accepts the pair and hands the
 * check or the merge to it, so the collection's order sets priority. A general combiner listed
 * before a specific one would take the specific one's pairs.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;

namespace Evlemex.OccupyMars.ItemsCombiner
{
    internal class ItemsCombiner
    {
        private ICollection<IItemsGroupCombiner> groupCombiners;

        public ItemsCombiner(ICollection<IItemsGroupCombiner> groupCombiners)
        {
            // A null collection is rejected at construction.
            this.groupCombiners = groupCombiners ?? throw new ArgumentNullException("groupCombiners");
        }

        /// <summary>
        /// Both items must test true. Only the first matching group decides, so a group that
        /// refuses does not pass the pair on to a later group.
        /// </summary>
        public bool CanCombine(SavableItem item1, SavableItem item2)
        {
            if(item1 && item2)
                foreach (var combiner in groupCombiners)
                    if (combiner.AreInGroup(item1, item2))
                        return combiner.CanCombine(item1, item2);

            return false;
        }

        /// <summary>
        /// With validation, it throws when the matching group refuses the pair or when no group
        /// matches. With skipValidating, CanCombine is skipped, and a pair that no group claims
        /// falls back to DefaultCombine.
        /// </summary>
        public SavableItem Combine(SavableItem item1, SavableItem item2, out int item2leftovers, bool skipValidating = false)
        {
            foreach (var combiner in groupCombiners)
                if (combiner.AreInGroup(item1, item2))
                {
                    if (!skipValidating && !combiner.CanCombine(item1, item2))
                        throw new Exception("Cannot autocombine " + item1.ItemData.Name + " with " + item2.ItemData.Name + "! Check if they can be combined first!");

                    return combiner.Combine(item1, item2, out item2leftovers);
                }
            
            if (!skipValidating)
                throw new Exception("There is no group combiner for " + item1.ItemData.Name + " and " + item2.ItemData.Name + "!");

            return AutocombinerUtils.DefaultCombine(item1, item2, out item2leftovers);
        }
    }
}
