/*
 * Static helpers that add items to, and remove them from, lists of inventory slots or item
 * holders, with the result reported through out parameters. AddItem fills stacks of the same item
 * id first and then empty slots, and the actual change to each slot is left to its ItemHolder's
 * TryAddItem. The check methods total up how much would fit, either from the slot fields or by
 * asking each holder's CheckCanBeAdded. The removal overloads match items by name and ask each
 * matching holder for whatever amount is still owed. No state is kept between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival.GUISystem;

namespace UltimateSurvival
{
    public static class CollectionUtils
    {
        /// <summary>
        /// This sums room over every slot. A matching stack gives its free space, and an empty
        /// slot gives a full stack capped by its custom limit (a slot holding another item gives none). With StackSize 20, one stack of 15
        /// and one slot limited to 10, the result is 5 + 10 = 15.
        /// </summary>
        public static int CheckHowManyCanBeAdded(ItemData itemData, int amount, List<Slot> slots, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            int total = 0;

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].HasItem && slots[i].CurrentItem.Id == itemData.Id)
                {
                    if (slots[i].UseCustomStackLimit)
                    {
                        // A stack already above the slot's custom limit makes this term negative,
                        // which lowers the total.
                        total += Mathf.Min(itemData.StackSize, slots[i].CustomStackLimit) - slots[i].CurrentItem.CurrentInStack;
                    }
                    else
                    {
                        total += itemData.StackSize - slots[i].CurrentItem.CurrentInStack;
                    }
                }
                else if (!slots[i].HasItem)
                {
                    if (slots[i].UseCustomStackLimit)
                    {
                        total += Mathf.Min(itemData.StackSize, slots[i].CustomStackLimit);
                    }
                    else
                    {
                        total += itemData.StackSize;
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// Each holder is asked about the full amount, not the amount still missing, and only
        /// holders that return true add to the sum. Once the sum reaches amount, it is clamped to
        /// amount and the method returns true. For amount 30 with two holders each reporting 20,
        /// the sum reaches 40 and is clamped to 30. If the loop ends first, the method returns
        /// false and the out value keeps the partial sum.
        /// </summary>
        public static bool CheckIfEnoughSpaceToAddItemsAmount(ItemData itemData, int amount, List<Slot> slots, out int howManyCanBeAdded, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            howManyCanBeAdded = 0;

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].ItemHolder.CheckCanBeAdded(itemData, amount, out int added, questItem, customPropertyValues))
                {
                    howManyCanBeAdded += added;

                    if (howManyCanBeAdded >= amount)
                    {
                        howManyCanBeAdded = amount;
                        return true;
                    }
                }
            }

            return false;
        }

        public static void AddItem(ItemData itemData, int amount, List<Slot> slots, out int added, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            added = 0;

            // Stacks of the same item are filled before any empty slot is used, so existing
            // partial stacks are topped up first.
            AddItemToSlotsWithSameItemId(itemData, amount, slots, out added, questItem, customPropertyValues);

            if (added < amount)
            {
                // For amount 25 with 10 merged into existing stacks, 15 is passed on to the empty
                // slots.
                int remainAmount = amount - added;
                AddItemToEmptySlots(itemData, remainAmount, slots, out int addedInEmptySlots, questItem, customPropertyValues);
                added += addedInEmptySlots;
            }
        }

        /// <summary>
        /// Only occupied slots with the same id and a count below their limit are used. That limit
        /// is the custom limit when one is set, otherwise the stack size from the held item's own
        /// ItemData.
        /// </summary>
        private static void AddItemToSlotsWithSameItemId(ItemData itemData, int amount, List<Slot> slots, out int added, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            added = 0;

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].HasItem)
                {
                    int stackLimit;

                    if (slots[i].UseCustomStackLimit) stackLimit = slots[i].CustomStackLimit;
                    else stackLimit = slots[i].CurrentItem.ItemData.StackSize;

                    if (slots[i].CurrentItem.Id == itemData.Id && slots[i].CurrentItem.CurrentInStack < stackLimit)
                    {
                        int leftInStack;

                        if (slots[i].UseCustomStackLimit)
                        {
                            // With a custom limit, the request is the smaller of the amount still
                            // to add and the room left under that limit. Without one, the whole
                            // remaining amount is requested and the StackSize check below trims
                            // it.
                            leftInStack = Mathf.Min(amount, slots[i].CustomStackLimit - slots[i].CurrentItem.CurrentInStack);
                        }
                        else
                        {
                            leftInStack = amount;
                        }

                        // When the request exceeds StackSize, it is cut to StackSize minus the
                        // current count. With StackSize 20, a stack of 15 and 30 requested, only 5
                        // is asked for. The holder reports what it actually took, and that is
                        // subtracted from amount.
                        if (leftInStack > itemData.StackSize)
                        {
                            leftInStack = itemData.StackSize - slots[i].CurrentItem.CurrentInStack;
                            slots[i].ItemHolder.TryAddItem(itemData, leftInStack, out int addedSmall, questItem, customPropertyValues);
                            added += addedSmall;
                            amount -= addedSmall;

                            // Stopping as soon as nothing remains leaves later matching stacks
                            // untouched.
                            if (amount == 0)
                                return;
                        }
                        else
                        {
                            slots[i].ItemHolder.TryAddItem(itemData, leftInStack, out int addedBig, questItem, customPropertyValues);
                            added += addedBig;
                            amount -= addedBig;

                            if (amount == 0)
                                return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only slots that are empty and not marked BlockSlot receive items, and they are visited
        /// in list order.
        /// </summary>
        private static void AddItemToEmptySlots(ItemData itemData, int amount, List<Slot> slots, out int added, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            added = 0;

            for (int i = 0; i < slots.Count; i++)
            {
                if (!slots[i].HasItem && !slots[i].BlockSlot)
                {
                    int leftAmount;

                    // Each slot's request is capped first by its custom limit and then by
                    // StackSize. With 50 to add, a limit of 30 and StackSize 20, the request goes
                    // 50 to 30 to 20.
                    if (slots[i].UseCustomStackLimit && amount > slots[i].CustomStackLimit)
                        leftAmount = slots[i].CustomStackLimit;
                    else
                        leftAmount = amount;

                    if (leftAmount > itemData.StackSize)
                    {
                        leftAmount = itemData.StackSize;
                        slots[i].ItemHolder.TryAddItem(itemData, leftAmount, out int addedSmall, questItem, customPropertyValues);
                        added += addedSmall;
                        amount -= addedSmall;

                        if (amount == 0)
                            return;
                    }
                    else
                    {
                        slots[i].ItemHolder.TryAddItem(itemData, leftAmount, out int addedBig, questItem, customPropertyValues);
                        added += addedBig;
                        amount -= addedBig;

                        if (amount == 0)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike CheckIfEnoughSpaceToAddItemsAmount, each holder is asked only about the remaining
        /// amount, and its report counts whatever it returns. The loop breaks once the remainder
        /// reaches zero, so added can end up below the requested amount.
        /// </summary>
        public static void CheckCanBeAdded(ItemData itemData, int amount, List<Slot> slots, out int added, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            added = 0;

            for (int i = 0; i < slots.Count; i++)
            {
                slots[i].ItemHolder.CheckCanBeAdded(itemData, amount, out int addedAmount, questItem, customPropertyValues);
                added += addedAmount;
                amount -= addedAmount;

                if (amount == 0)
                    break;
            }
        }

        /// <summary>
        /// Only the slot at targetSlot is tried, with no fallback to other slots. The index must be
        /// valid for the list.
        /// </summary>
        public static void AddItemTargetSlot(ItemData itemData, int amount, List<Slot> slots, out int added, int targetSlot, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            added = 0;

            slots[targetSlot].ItemHolder.TryAddItem(itemData, amount, out int addedAmount, questItem, customPropertyValues);
            added += addedAmount;
        }

        /// <summary>
        /// Holders are tried in list order, and the first result that tests true is returned. If no
        /// holder produces one, the last result from the loop is returned, or null for an empty
        /// list.
        /// </summary>
        public static SavableItem AddNonStackableItemAndGetRefToHim(ItemData itemData, List<Slot> slots, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            SavableItem refToSavableItem = null;

            for (int i = 0; i < slots.Count; i++)
            {
                refToSavableItem = slots[i].ItemHolder.TryAddNonStackableItemAdnGetRefToHim(itemData, questItem, customPropertyValues);

                if (refToSavableItem)
                    return refToSavableItem;
            }

            return refToSavableItem;
        }

        /// <summary>
        /// Items are matched by Name, not by id. Each matching holder is asked for the amount still
        /// owed, and the method returns as soon as the full amount is removed. Otherwise removed
        /// holds whatever total was found.
        /// </summary>
        public static void RemoveItems(string itemName, int amount, List<ItemHolder> holders, out int removed)
        {
            removed = 0;

            for (int i = 0; i < holders.Count; i++)
            {
                if (holders[i].HasItem && holders[i].CurrentItem.Name == itemName)
                {
                    holders[i].RemoveFromStack(amount - removed, out int removedTmp);
                    removed += removedTmp;

                    if (removed == amount)
                        return;
                }
            }
        }

        /// <summary>
        /// Works the same as the holder overload but reaches each holder through its slot.
        /// </summary>
        public static void RemoveItems(string itemName, int amount, List<Slot> slots, out int removed)
        {
            removed = 0;

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].HasItem && slots[i].CurrentItem.Name == itemName)
                {
                    slots[i].ItemHolder.RemoveFromStack(amount - removed, out int removedTmp);
                    removed += removedTmp;

                    if (removed == amount)
                        return;
                }
            }
        }
    }
}
