/*
 * Builds the ordered list of context menu actions for an item in a container. GetItemActions
 * starts from the container's defaults and strips the item-dependent actions. It adds one action
 * per recognised item property, then adds or removes split, transfer, transfer-all and repair
 * according to checks on the item and containers. Each registered dependable may then rewrite the
 * list. Finally, NONE entries are dropped and the rest are sorted by a fixed priority table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvival.GUISystem;

namespace Evlemex.OccupyMars.Utils.Keys
{
    public static class ContextMenuActionItem
    {
        /// <summary>
        /// A HashSet has no fixed iteration order, so the order in which dependables rewrite the
        /// list is not fixed either.
        /// </summary>
        public static HashSet<IContextMenuDependable> Dependables { get; private set; }

        static ContextMenuActionItem()
        {
            Dependables = new HashSet<IContextMenuDependable>();
        }

        /// <summary>
        /// Lower numbers sort first. Every action type that can reach the final sort needs an entry
        /// here, because the sort indexes this dictionary directly.
        /// </summary>
        private static readonly Dictionary<ContextMenuActionType, int> contextTypePriority = 
            new Dictionary<ContextMenuActionType, int>()
            {
                {ContextMenuActionType.REPAIR, 1},
                {ContextMenuActionType.DROP, 2},
                {ContextMenuActionType.SPLIT, 3},
                {ContextMenuActionType.USE, 4},
                {ContextMenuActionType.TRANSFER, 5},
                {ContextMenuActionType.TRANSFER_ALL, 6},
                {ContextMenuActionType.OPEN, 7},
                {ContextMenuActionType.EAT, 8},
                {ContextMenuActionType.DRINK, 9},
                {ContextMenuActionType.CONSUME, 10},
                {ContextMenuActionType.READ, 11},
                {ContextMenuActionType.SURVEY, 12},
                {ContextMenuActionType.DRAG, 13},
                {ContextMenuActionType.EQUIP, 14},
                {ContextMenuActionType.UNEQUIP, 15},
                {ContextMenuActionType.NONE, default},
            };
        
        /// <summary>
        /// Property names that are not listed here map to NONE through GetAction. Several names
        /// share an action, for example Readable and BookReadable both give READ.
        /// </summary>
        private static readonly Dictionary<string, ContextMenuActionType> actions = 
            new Dictionary<string, ContextMenuActionType>()
            {
                {"Consumeable", ContextMenuActionType.USE},
                {"Eatable", ContextMenuActionType.EAT},
                {"Drinkable", ContextMenuActionType.DRINK},
                {"Readable", ContextMenuActionType.READ},
                {"BookReadable", ContextMenuActionType.READ},
                {"Surveyable", ContextMenuActionType.SURVEY},
                {"WeaponIdle", ContextMenuActionType.USE},
                {"Stackable", ContextMenuActionType.SPLIT},
            };

        
        public static List<ContextMenuActionType> GetItemActions(SavableItem item, ItemContainer itemContainer)
        {
            // With no item, the defaults are returned as they are, with no filtering, dependable
            // pass or priority sort.
            if (item is null)
                return itemContainer.DefaultContextMenuActionType.List;
            
            List<ItemProperty.Value> properties = item.CurrentPropertyValues;
            
            // The defaults are copied so that the removals below do not change the container's own
            // list.
            var result = new List<ContextMenuActionType>(itemContainer.DefaultContextMenuActionType.List);
            
            // These actions are added back only through an item property, a check below or a
            // dependable. No property maps to CONSUME or OPEN, so only a dependable can restore
            // them.
            result.Remove(ContextMenuActionType.CONSUME);
            result.Remove(ContextMenuActionType.REPAIR);
            result.Remove(ContextMenuActionType.OPEN);
            result.Remove(ContextMenuActionType.USE);
            result.Remove(ContextMenuActionType.SPLIT);
            result.Remove(ContextMenuActionType.TRANSFER);
            result.Remove(ContextMenuActionType.TRANSFER_ALL);

            foreach (var property in properties)
            {
                var action = GetAction(property.Name);
                // Duplicates can appear here, such as USE from both Consumeable and WeaponIdle.
                // NONE from unknown properties is removed before sorting.
                result.Add(action);
            }

            // The checks are closures and run in order inside the loop below.
            var addedActions = new List<Func<Tuple<ContextMenuActionType, bool>>>();
            addedActions.Add(IsSplittable(itemContainer, item));
            addedActions.Add(IsTransferable(itemContainer));
            addedActions.Add(IsTransferableAll(itemContainer));
            addedActions.Add(IsRepairable(itemContainer));

            foreach (var actionWithCheck in addedActions)
            {
                var action = actionWithCheck();
                // A passing check adds its action once. A failing check removes one occurrence.
                // For example, SPLIT added by a Stackable property is kept when IsSplittable
                // passes and removed when it fails.
                if (action.Item2)
                {
                    if (!result.Contains(action.Item1))
                        result.Add(action.Item1);
                }
                else
                {
                    result.Remove(action.Item1);
                }
            }
                
                

            foreach (var dependable in Dependables)
            {
                // Each dependable receives the previous dependable's list and may return a
                // different list object.
                result = dependable.ModifyContextMenuActions(result, item);
            }

            result.RemoveAll(type => type == ContextMenuActionType.NONE);
            
            // For example, [DROP, USE, SPLIT] becomes [DROP, SPLIT, USE] because their priorities
            // are 2, 4 and 3.
            result.Sort((x, y) => contextTypePriority[x].CompareTo(contextTypePriority[y]));
            
            return result;
        }


        private static ContextMenuActionType GetAction(string itemProperty)
        {
            if (!actions.ContainsKey(itemProperty))
                return ContextMenuActionType.NONE;
            
            return actions[itemProperty];
        }
        
        private static Func<Tuple<ContextMenuActionType,bool>> IsTransferable(ItemContainer itemContainer)
        {
            return () => new Tuple<ContextMenuActionType, bool>(ContextMenuActionType.TRANSFER,
                itemContainer.TransferContainer != null && itemContainer.TransferContainer.Interactable);
        }

        private static Func<Tuple<ContextMenuActionType, bool>> IsTransferableAll(ItemContainer itemContainer)
        {
            return () => new Tuple<ContextMenuActionType, bool>(ContextMenuActionType.TRANSFER_ALL,
                itemContainer.TransferContainer != null && itemContainer.TransferContainer.Interactable);
        }

        private static Func<Tuple<ContextMenuActionType, bool>> IsSplittable(ItemContainer itemContainer, SavableItem item)
        {
            // Splitting needs a stack size above 1, more than one item in the stack, and at least
            // two interactable slots. So 5 items in a container with a single interactable slot
            // give no SPLIT.
            return () => new Tuple<ContextMenuActionType, bool>(ContextMenuActionType.SPLIT,
                (item.ItemData.StackSize > 1 && item.CurrentInStack > 1 &&
                 itemContainer.DragElements.Count(x => x.interactable) > 1));
        }

        private static Func<Tuple<ContextMenuActionType, bool>> IsRepairable(ItemContainer itemContainer)
        {
            // Because && binds tighter than ||, the null check guards only the transfer-container
            // lookup. A kit in any of the four places enables REPAIR.
            return () => new Tuple<ContextMenuActionType, bool>(ContextMenuActionType.REPAIR,
                itemContainer.HasItem("HelmetRepairingKit") ||
                MonoSingleton<InventoryController>.Instance.mainInventory.HasItem("HelmetRepairingKit") ||
                MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.HasItem("HelmetRepairingKit") ||
                itemContainer.TransferContainer != null && itemContainer.TransferContainer.HasItem("HelmetRepairingKit")
            );
        }
    }
}
