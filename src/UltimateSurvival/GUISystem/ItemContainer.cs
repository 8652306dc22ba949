/*
 * Manages a UI grid of inventory slots, each linked to an ItemHolder, and runs queries, additions,
 * removals, splits, drops, transfers, stacking and sorting over the items they hold, plus the
 * context actions (open, repair, consume, use, equip, unequip) picked for a slot. Setup creates
 * the slots through the base class, links slot i with holder i and stores the holder list that
 * most queries walk, so those queries need Setup to have run. CreateSlots copies the inspector
 * restrictions onto every slot, and OnSlotsCreated subscribes this container to their input
 * events. Stack arithmetic for adding, checking and removing is handed to CollectionUtils over the
 * slot list. While enabled, durability of items with an UpdateDate property is aged on each
 * MainTimeControler.after10MinuteUpdateEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UltimateSurvival.GUISystem {
    /// <summary>
    /// Slots are indexed in step with itemHolders, so an index from one list (such as
    /// GetFirstEmptySlot's out value) addresses the same place in the other.
    /// </summary>
    public class ItemContainer : UIDragContainer<ItemContainer, Slot> {
        /// <summary>
        /// These three lists are inspector settings that ApplyRequiredStuff hands to every slot
        /// after slot creation; changing them at runtime has no effect on slots that already exist.
        /// </summary>
        [Header("Required Stuff")] [SerializeField, Reorderable]
        protected ReorderableStringList requiredCategories;

        [SerializeField, Reorderable]
        protected ReorderableStringList requiredProperties;

        [SerializeField, Reorderable]
        protected ReorderableStringList requiredPropertiesOR;

        /// <summary>
        /// Copied to each slot's OnItemDragEffect in ApplyRequiredStuff.
        /// </summary>
        [SerializeField] protected bool onItemDragEffect;

        /// <summary>
        /// Both drag-move events are the same UnityEvent instances passed to every slot, so
        /// listeners added here are shared by all slots.
        /// </summary>
        [SerializeField] private UnityEngine.Events.UnityEvent onBeginDragMove;
        [SerializeField] private UnityEngine.Events.UnityEvent onEndDragMove;
        
        /// <summary>
        /// Set only by Setup; stays null until then, which IsEmpty and the slot-update methods
        /// check for but the other queries do not.
        /// </summary>
        protected List<ItemHolder> itemHolders;
        /// <summary>
        /// When true, updateAllSlots recomputes durability; when false it only advances the
        /// UpdateDate string.
        /// </summary>
        [SerializeField] protected bool updateItemDurability = true;
        public List<ItemHolder> ItemHolders => itemHolders;

        /// <summary>
        /// Raised by OnSlotDrop before the drop is carried out, so listeners still see the item in
        /// the slot.
        /// </summary>
        public event Action<Slot> actionDrop;

        /// <summary>
        /// Same as actionDrop, with the number of units about to be dropped.
        /// </summary>
        public event Action<Slot, int> actionDropValue;

        /// <summary>
        /// When set, CreateSlots adds select-to-scroll triggers and scroll input forwarding to
        /// every slot; scrollRectScroller must then be assigned.
        /// </summary>
        [Header("Scrolling")]
        [SerializeField] protected bool scrollingEnabled;

        [SerializeField] protected Scrollbar scrollVertical;

        /// <summary>
        /// Its ScrollRect is handed to each slot's UIScrollInputGiver, and it is asked to bring a
        /// selected slot on screen.
        /// </summary>
        [SerializeField] protected ScrollRectScroller scrollRectScroller;

        /// <summary>
        /// Ordered mapping from item property to target container;
        /// GetAdequateItemContainerForEquipAction takes the first entry whose property the item
        /// has.
        /// </summary>
        [SerializeField] protected ReorderableItemPropertyToContainerList itemPropertyToContainerOnEquipList;
        public ReorderableItemPropertyToContainerList ItemPropertyToContainerOnEquipList => itemPropertyToContainerOnEquipList;

        /// <summary>
        /// Lets ConsumeElement consume quest items, and then only for the three item names it
        /// checks.
        /// </summary>
        public bool enableConsumeOnQuestItems;

        public bool HelmetDuringRepair
        {
            get { return helmetDuringRepair; }
            set { helmetDuringRepair = value; }
        }

        /// <summary>
        /// Set true by a successful helmet repair; nothing in this class sets it back to false.
        /// </summary>
        private bool helmetDuringRepair;

        /// <summary>
        /// When false, CustomStackLimit is never assigned to the slots and UpdateCustomStackLimit
        /// does nothing.
        /// </summary>
        [SerializeField] protected bool useCustomStackLimit;

        [SerializeField] protected int customStackLimit;

        /// <summary>
        /// The null check keeps the drop path working when nobody has subscribed.
        /// </summary>
        protected void InvokeActionDrop(Slot dragElement) {
            if (actionDrop != null) {
                actionDrop(dragElement);
            }
        }

        protected void InvokeActionDrop(Slot dragElement, int value) {
            if (actionDropValue != null) {
                actionDropValue(dragElement, value);
            }
        }


        /// <summary>
        /// Called when the vertical scrollbar should be mnaged by our container.
        /// Since scrolling is container dependend this method shoudl be overriden to provide needed behaviour
        /// </summary>
        /// <param name="value">Scroll direction</param>
        /// <returns>If the event has been hadnled or not</returns>
        public virtual bool OnScrollVertical(float value) {
            // Without an assigned scrollbar the event is reported unhandled so the caller can deal
            // with it.
            if (!scrollVertical) {
                return false;
            }

            // Moves by half the visible page per unit of input; with a handle size of 0.4 and
            // value 1 the scrollbar moves by 0.2.
            scrollVertical.value += value * (scrollVertical.size / 2);
            return true;
        }

        /// <summary>
        /// Slot restrictions are applied after the base has created the slots, since
        /// ApplyRequiredStuff iterates the freshly filled dragElements.
        /// </summary>
        public override void CreateSlots(int createdCount) {
            base.CreateSlots(createdCount);
            ApplyRequiredStuff();

            if (scrollingEnabled) {
                CreateScrolling();
            }
        }

        /// <summary>
        /// Copies the container-wide inspector settings into each slot so the slots can apply them
        /// on their own.
        /// </summary>
        private void ApplyRequiredStuff() {
            foreach (Slot dragElement in dragElements) {
                dragElement.RequiredCategories = requiredCategories;
                dragElement.RequiredProperties = requiredProperties;
                dragElement.RequiredPropertiesOR = requiredPropertiesOR;
                dragElement.OnItemDragEffect = onItemDragEffect;
                dragElement.OnBeginDragMove = onBeginDragMove;
                dragElement.OnEndDragMove = onEndDragMove;
                dragElement.UseCustomStackLimit = useCustomStackLimit;
                // Leaves each slot's own CustomStackLimit untouched when the custom limit is off.
                if (useCustomStackLimit) {
                    dragElement.CustomStackLimit = customStackLimit;
                }
            }
        }

        /// <summary>
        /// Slots without an image are skipped rather than failing the loop.
        /// </summary>
        public void ChangeSlotsActiveSprite(Sprite spriteToChange) {
            foreach (Slot dragElement in dragElements) {
                if (dragElement != null && dragElement.SlotImage != null) {
                    dragElement.SlotImage.sprite = spriteToChange;
                }
            }
        }

        /// <summary>
        /// Gives each slot a Select trigger that scrolls it into view, so keyboard or gamepad
        /// navigation keeps the selected slot visible, and a UIScrollInputGiver so scroll input
        /// over a slot reaches the ScrollRect.
        /// </summary>
        private void CreateScrolling() {
            foreach (Slot slot in dragElements) {
                // Reuses an existing EventTrigger so triggers set up on the slot prefab are kept;
                // a new Select entry is appended to it.
                var eventTrigger = slot.GetComponent<EventTrigger>(); //Track selected
                if (!eventTrigger) {
                    eventTrigger = slot.gameObject.AddComponent<EventTrigger>();
                }

                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.Select;
                entry.callback.AddListener((data) => {
                    scrollRectScroller.ScrollToTargetIfIsNotOnScreen(slot.GetComponent<RectTransform>());
                });

                eventTrigger.triggers.Add(entry);

                // Added only if missing, then its ScrollRect is reassigned on every call.
                var inputGiver = slot.GetComponent<UIScrollInputGiver>();
                if (!inputGiver) {
                    inputGiver = slot.gameObject.AddComponent<UIScrollInputGiver>();
                }

                inputGiver.ScrollRect = scrollRectScroller.ScrollRect;
            }
        }

        /// <summary>
        /// Asks InventoryController for elementsCount holders and sets the container up with them.
        /// </summary>
        public void Setup() {
            Setup(InventoryController.Instance.GetListHolders(elementsCount));
        }

        /// <summary>
        /// Wraps a single holder in a one-element list, giving a one-slot container.
        /// </summary>
        public void Setup(ItemHolder itemholder) {
            Setup(new List<ItemHolder> {itemholder});
        }

        public void Setup(List<ItemHolder> itemHolders) {
            // The base creates the slots first, because the loop below indexes dragElements by the
            // holder index.
            base.Setup(itemHolders.Count);

            for (int i = 0; i < itemHolders.Count; i++) {
                dragElements[i].LinkWithHolder(itemHolders[i]);
            }

            // Stored after linking; the queries that walk itemHolders rely on the same order as
            // dragElements.
            this.itemHolders = itemHolders;

            // Registers this container with the shared drag handler; it runs on every Setup call.
            GameControllerSecond.Instance.ItemDragHandler.addDragMethods(this);
        }


        /// <summary>
        /// A container that was never set up counts as empty.
        /// </summary>
        public bool IsEmpty() {
            if (itemHolders == null) {
                return true;
            }

            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares by reference, so a different SavableItem with identical data is not found.
        /// </summary>
        public bool HasItem(SavableItem item) {
            for (int i = 0; i < itemHolders.Count; i++) {
                if (item == itemHolders[i].CurrentItem) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches on item id and on quest-item flag together, so a quest and a non-quest copy of
        /// the same item are told apart.
        /// </summary>
        public bool HasItem(int itemId, bool questItem, out int slotId) {
            // Stays 0 when nothing matches, which is also a valid slot index, so only the return
            // value tells whether an item was found.
            slotId = 0;
            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem && itemId == itemHolders[i].CurrentItem.Id && questItem == itemHolders[i].CurrentItem.QuestItem) {
                    slotId = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Name comparison is an exact, case-sensitive string match.
        /// </summary>
        public bool HasItem(string itemName) {
            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem && itemName == itemHolders[i].CurrentItem.Name) {
                    return true;
                }
            }

            return false;
        }

        public bool HasItem(int itemId) {
            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem && itemId == itemHolders[i].CurrentItem.Id) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first holder in index order whose item has that name, or null.
        /// </summary>
        public SavableItem GetItem(string itemName) {
            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem && itemName == itemHolders[i].CurrentItem.Name) {
                    return itemHolders[i].CurrentItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every matching item; the list is empty, never null, when none match.
        /// </summary>
        public List<SavableItem> GetItems(string itemName) {
            List<SavableItem> items = new List<SavableItem>();
            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem && itemName == itemHolders[i].CurrentItem.Name) {
                    items.Add(itemHolders[i].CurrentItem);
                }
            }

            return items;
        }

        /// <summary>
        /// Collects items from all holders that report HasProperty for the given property name.
        /// </summary>
        public List<SavableItem> GetItemsWithProperty(string property) {
            List<SavableItem> items = new List<SavableItem>();
            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem && (itemHolders[i].CurrentItem.HasProperty(property))) {
                    items.Add(itemHolders[i].CurrentItem);
                }
            }

            return items;
        }

        public List<SavableItem> GetAllItems(int itemId) {
            List<SavableItem> items = new List<SavableItem>();

            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem && itemId == itemHolders[i].CurrentItem.Id) {
                    items.Add(itemHolders[i].CurrentItem);
                }
            }

            return items;
        }

        public List<SavableItem> GetAllItems(string category) {
            List<SavableItem> items = new List<SavableItem>();

            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem && category == itemHolders[i].CurrentItem.ItemData.Category) {
                    items.Add(itemHolders[i].CurrentItem);
                }
            }

            return items;
        }

        /// <summary>
        /// Sums stack sizes rather than counting slots: two slots holding 5 and 3 of the item give
        /// 8.
        /// </summary>
        public int GetItemCount(int itemID) {
            int answer = 0;

            // Walks dragElements rather than itemHolders; the two have the same order after Setup.
            for (int i = 0; i < dragElements.Count; i++) {
                if (dragElements[i].HasItem && dragElements[i].CurrentItem.Id == itemID) {
                    answer += dragElements[i].CurrentItem.CurrentInStack;
                }
            }

            return answer;
        }

        /// <summary>
        /// Compares against ItemData.Name, while GetItem and HasItem compare CurrentItem.Name.
        /// </summary>
        public int GetItemCount(string itemName) {
            int answer = 0;

            for (int i = 0; i < dragElements.Count; i++) {
                if (dragElements[i].HasItem && dragElements[i].CurrentItem.ItemData.Name == itemName) {
                    answer += dragElements[i].CurrentItem.CurrentInStack;
                }
            }

            return answer;
        }

        /// <summary>
        /// Returns the lowest-index empty slot; index is -1 and the result null when every slot is
        /// full.
        /// </summary>
        public Slot GetFirstEmptySlot(out int index) {
            index = -1;

            for (int i = 0; i < dragElements.Count; i++) {
                if (!dragElements[i].HasItem) {
                    index = i;
                    return dragElements[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Reference match on the item; null when no slot holds that exact instance.
        /// </summary>
        public Slot GetSlotWithItem(SavableItem item) {
            for (int i = 0; i < dragElements.Count; i++) {
                if (dragElements[i].HasItem && dragElements[i].CurrentItem == item) {
                    return dragElements[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns all slots holding the id, in slot order; empty list when none do.
        /// </summary>
        public List<Slot> GetSlotsWithItem(int itemID) {
            List<Slot> list = new List<Slot>();
            for (int i = 0; i < dragElements.Count; i++) {
                if (dragElements[i].ItemHolder.HasItem && (itemID == dragElements[i].ItemHolder.CurrentItem.Id)) {
                    list.Add(dragElements[i]);
                }
            }

            return list;
        }
        
        public int FindEmptySlotsAmount() {
            return DragElements.Count(slot => !slot.HasItem);
        }
        
        /// <summary>
        /// The int in the tuple counts occupied slots, not units, so it always equals the list's
        /// Count.
        /// </summary>
        public Tuple<List<int>, int> FindUsedSlots() {
            List<int> usedSlotsIds = new List<int>();
            int itemsAmount = 0;
            for (var i = 0; i < DragElements.Count; i++) {
                if (DragElements[i].HasItem) {
                    usedSlotsIds.Add(i);
                    itemsAmount++;
                }
            }

            return new Tuple<List<int>, int>(usedSlotsIds, itemsAmount);
        }

        /// <summary>
        /// Delegates to CollectionUtils over this container's slots, which owns the stacking rules.
        /// </summary>
        public int CheckHowManyCanBeAdded(ItemData itemData, int amount) {
            return CollectionUtils.CheckHowManyCanBeAdded(itemData, amount, dragElements);
        }

        public bool CheckIfEnoughSpaceToAddItemsAmount(ItemData itemData, int amountToAdd, out int amountThatCanBeAdded) {
            return CollectionUtils.CheckIfEnoughSpaceToAddItemsAmount(itemData, amountToAdd, dragElements, out amountThatCanBeAdded);
        }

        /// <summary>
        /// Every TryAddItem overload reports true as soon as at least one unit was placed, so a
        /// partial add counts as success; callers that must place everything compare added with the
        /// requested amount.
        /// </summary>
        public bool TryAddItem(ItemData itemData, int amount, out int added) {
            added = 0;
            CollectionUtils.AddItem(itemData, amount, dragElements, out added);
            return added > 0;
        }

        public bool TryAddItem(ItemData itemData, int amount) {
            int added = 0;
            CollectionUtils.AddItem(itemData, amount, dragElements, out added);
            return added > 0;
        }

        public bool TryAddItem(ItemData itemData, int amount, bool questItem) {
            int added = 0;
            CollectionUtils.AddItem(itemData, amount, dragElements, out added, questItem);
            return added > 0;
        }

        /// <summary>
        /// An unknown name leaves added at 0 and returns false without touching the slots.
        /// </summary>
        public bool TryAddItem(string name, int amount, out int added) {
            added = 0;
            if (InventoryController.Instance.Database.FindItemByName(name, out var itemData)) {
                CollectionUtils.AddItem(itemData, amount, dragElements, out added);
            }

            return added > 0;
        }

        /// <summary>
        /// Like the name overload but looks the item up by id in the database.
        /// </summary>
        public bool TryAddItem(int id, int amount, out int added) {
            added = 0;
            if (InventoryController.Instance.Database.FindItemById(id, out var itemData)) {
                CollectionUtils.AddItem(itemData, amount, dragElements, out added);
            }

            return added > 0;
        }

        public bool TryAddItem(string name, int amount = 1) {
            int added = 0;

            if (InventoryController.Instance.Database.FindItemByName(name, out var itemData)) {
                CollectionUtils.AddItem(itemData, amount, dragElements, out added);
            }

            return added > 0;
        }

        /// <summary>
        /// Adds the whole stack of the item, carrying over its quest flag and current property
        /// values; the passed item itself is not changed here.
        /// </summary>
        public bool TryAddItem(SavableItem item) {
            if (item == null) { return false; }

            int added = 0;
            CollectionUtils.AddItem(item.ItemData, item.CurrentInStack, dragElements, out added, item.QuestItem, item.CurrentPropertyValues);
            return added > 0;
        }

        /// <summary>
        /// Same as the overload above but the caller chooses how many units to add.
        /// </summary>
        public bool TryAddItem(SavableItem item, int amount, out int added) {
            added = 0;
            if (item == null) { return false; }

            CollectionUtils.AddItem(item.ItemData, amount, dragElements, out added, item.QuestItem, item.CurrentPropertyValues);
            return added > 0;
        }

        /// <summary>
        /// Uses the item data's default PropertyValues, so it asks about a fresh item, not an
        /// existing one with changed properties.
        /// </summary>
        public bool CheckCanBeAdded(ItemData itemData, int amount, bool questItem = false) {
            CollectionUtils.CheckCanBeAdded(itemData, amount, dragElements, out var places, questItem, itemData.PropertyValues);
            return places > 0;
        }

        /// <summary>
        /// True when CollectionUtils reports at least one place for some of the stack, not
        /// necessarily all of it.
        /// </summary>
        public bool CheckCanBeAdded(SavableItem item) {
            if (item == null) { return false; }

            CollectionUtils.CheckCanBeAdded(item.ItemData, item.CurrentInStack, dragElements, out var places, item.QuestItem, item.CurrentPropertyValues);
            return places > 0;
        }

        /// <summary>
        /// Tries to place the whole stack into the slot at targetSlot; the outcome for an occupied
        /// or unsuitable target is decided by CollectionUtils.
        /// </summary>
        public bool TryAddItemTargetSlot(SavableItem item, int targetSlot) {
            if (item == null) { return false; }

            int added = 0;
            CollectionUtils.AddItemTargetSlot(item.ItemData, item.CurrentInStack, dragElements, out added, targetSlot, item.QuestItem,
                item.CurrentPropertyValues);
            return added > 0;
        }

        public bool TryAddItemTargetSlot(SavableItem item, int targetSlot, out int added) {
            added = 0;
            if (item == null) { return false; }

            CollectionUtils.AddItemTargetSlot(item.ItemData, item.CurrentInStack, dragElements, out added, targetSlot, item.QuestItem,
                item.CurrentPropertyValues);
            return added > 0;
        }

        /// <summary>
        /// Same as TryAddItem(SavableItem) but also reports how many units were placed.
        /// </summary>
        public bool TryAddItem(SavableItem item, out int added) {
            added = 0;
            if (item == null) { return false; }

            CollectionUtils.AddItem(item.ItemData, item.CurrentInStack, dragElements, out added, item.QuestItem, item.CurrentPropertyValues);
            return added > 0;
        }

        /// <summary>
        /// The quest flag given here overrides the item's own QuestItem value.
        /// </summary>
        public bool TryAddItem(SavableItem item, out int added, bool questItem) {
            added = 0;
            if (item == null) { return false; }

            CollectionUtils.AddItem(item.ItemData, item.CurrentInStack, dragElements, out added, questItem, item.CurrentPropertyValues);
            return added > 0;
        }

        /// <summary>
        /// Returns the SavableItem instance created inside this container, or null for a null
        /// input; the passed item is only used as a template.
        /// </summary>
        public SavableItem TryAddNonStackableItemItemAndGetRefToHim(SavableItem item) {
            if (item == null) { return null; }

            return CollectionUtils.AddNonStackableItemAndGetRefToHim(item.ItemData, dragElements, item.QuestItem, item.CurrentPropertyValues);
        }

        /// <summary>
        /// Finds the slot by reference to the item and empties it whole, regardless of stack size.
        /// </summary>
        public bool TryRemoveItem(SavableItem item) {
            var slotWithItem = dragElements.Find(slot => slot.CurrentItem == item);
            if (slotWithItem) {
                slotWithItem.ItemHolder.SetItem(null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An amount at or above the stack clears the slot; otherwise RemoveFromStack takes the
        /// amount, and either way the result is true.
        /// </summary>
        public bool TryRemoveItem(SavableItem item, int amount) {
            var dragElement = dragElements.Find((slot => slot.CurrentItem == item));
            if (dragElement) {
                if (item.CurrentInStack <= amount) {
                    dragElement.ItemHolder.SetItem(null);
                    return true;
                }

                dragElement.ItemHolder.RemoveFromStack(amount);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// The clear-or-decrement choice uses the stack count of the slot found, not that of the
        /// passed item.
        /// </summary>
        public bool TryRemoveItemWithSameProperties(SavableItem item, int amount) {
            // Matches on item data id plus equal property values, so any stack with the same
            // properties qualifies, not just the passed instance; the first such slot in order is
            // used.
            var dragElement = dragElements.Find((slot => 
                slot.HasItem &&
                slot.CurrentItem.ItemData.Id == item.ItemData.Id && 
                slot.CurrentItem.checkIfHaveSamePropertyValue(item, null)));
            if (dragElement) {
                if (dragElement.CurrentItem.CurrentInStack <= amount) {
                    dragElement.ItemHolder.SetItem(null);
                    return true;
                }

                dragElement.ItemHolder.RemoveFromStack(amount);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removal by name may span several slots; how many units came out is reported through
        /// removed.
        /// </summary>
        public void RemoveItems(string itemName, int amount, out int removed) {
            CollectionUtils.RemoveItems(itemName, amount, dragElements, out removed);
        }

        /// <summary>
        /// Same as above, discarding the removed count.
        /// </summary>
        public void RemoveItems(string itemName, int amount) {
            CollectionUtils.RemoveItems(itemName, amount, dragElements, out var removed);
        }

        /// <summary>
        /// Removes each occupied holder's stack by name and size; because removal is by name, an
        /// earlier call can already empty later slots with the same name, which the HasItem check
        /// then skips.
        /// </summary>
        public void RemoveAllItems() {
            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem) {
                    RemoveItems(itemHolders[i].CurrentItem.Name, itemHolders[i].CurrentItem.CurrentInStack);
                }
            }
        }

        /// <summary>
        /// A source slot is cleared when its whole stack is added; otherwise the added units are
        /// subtracted from it.
        /// </summary>
        public void AddAllFrom(ItemContainer container) {
            // The source container is walked in slot order, so its earlier slots fill this
            // container first.
            for (int i = 0; i < container.dragElements.Count; i++) {
                if (container.dragElements[i].HasItem) {
                    if (TryAddItem(container.dragElements[i].CurrentItem, out var added)) {
                        // Example: a source stack of 10 with 6 placed here leaves 4 in the source;
                        // with 10 placed the source slot is cleared.
                        if (added == container.dragElements[i].CurrentItem.CurrentInStack) {
                            container.dragElements[i].ItemHolder.SetItem(null);
                        } else {
                            container.dragElements[i].CurrentItem.CurrentInStack -= added;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unequips the item first if it is the one the local player holds, so it is not dropped
        /// while still equipped.
        /// </summary>
        public override void DropElement(Slot element, int count) {
            base.DropElement(element, count);

            var equippedItem = GameController.LocalPlayer.EquippedItem.Get();
            var slotItem = element.CurrentItem;
            if (equippedItem == slotItem) {
                GameController.LocalPlayer.ChangeEquippedItem.Try(null, true);
            }

            // Drops count units of the slot's item through the inventory controller, passing the
            // slot it comes from.
            InventoryController.Instance.Try_DropItemNumberOfItems(element.CurrentItem, count, element, true);
            // Keeps UI selection on the slot after dropping, so controller navigation does not
            // lose focus.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(element.gameObject);
        }

        public List<ItemHolder> GetItemHolderList() {
            return itemHolders;
        }

        /// <summary>
        /// Consumes one unit of the slot's item on the local player, unless the item has run out of
        /// durability or is a quest item that may not be consumed.
        /// </summary>
        public void ConsumeElement(Slot inspectedDragElement) {
            var enabledConsumeQuestItem = enableConsumeOnQuestItems;
            // Quest-item consumption is allowed only for these three names, and only when
            // enableConsumeOnQuestItems is set.
            if (inspectedDragElement.CurrentItem.Name != "Tomato" && inspectedDragElement.CurrentItem.Name != "Corn" && inspectedDragElement.CurrentItem.Name != "ProcessedFood") {
                enabledConsumeQuestItem = false;
            }

            // Blocked when Durability is present and at or below 0, or when it is a quest item and
            // quest consumption is not allowed.
            if (!(inspectedDragElement.CurrentItem.HasProperty("Durability") && inspectedDragElement.CurrentItem.GetPropertyValue("Durability").Float.Current <= 0 || (inspectedDragElement.CurrentItem.QuestItem && !enabledConsumeQuestItem))) {
                inspectedDragElement.CurrentItem.consumeItem(GameController.LocalPlayer);
                // The last unit empties the holder; larger stacks lose one unit.
                if (inspectedDragElement.CurrentItem.CurrentInStack == 1) {
                    inspectedDragElement.ItemHolder.SetItem(null);
                } else {
                    inspectedDragElement.CurrentItem.CurrentInStack--;
                }
            }

            // Selection is restored whether or not the item was consumed.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inspectedDragElement.gameObject);
        }

        /// <summary>
        /// The broken space helmet goes through RepairSpaceHelmet; any other item has its
        /// Durability reset toward its default value.
        /// </summary>
        public void RepairElement(Slot inspectedDragElement) {
            if (inspectedDragElement.CurrentItem.Name.Equals("Broken Space Helmet")) {
                RepairSpaceHelmet(inspectedDragElement);
            } else {
                if (!inspectedDragElement.CurrentItem.HasProperty("Durability")) {
                    return;
                }

                // Both reads come from the same Durability property; the first has Current set to
                // Default and is written back below.
                ItemProperty.Float floatPropertyDefault = inspectedDragElement.CurrentItem.GetPropertyValue("Durability").Float;
                ItemProperty.Float floatPropertyCurrent = inspectedDragElement.CurrentItem.GetPropertyValue("Durability").Float;
                floatPropertyDefault.Current = floatPropertyCurrent.Default;
                floatPropertyCurrent = inspectedDragElement.CurrentItem.GetPropertyValue("Durability").Float;
                // Returning here also skips using up a repair kit.
                if (Mathf.Approximately(floatPropertyCurrent.Current, floatPropertyDefault.Current)) {
                    return;
                }

                inspectedDragElement.CurrentItem.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, floatPropertyDefault);
            }

            // Reached after the helmet branch and after a durability write; one HelmetRepairingKit
            // is taken from the main inventory if present, otherwise from the hotbar.
            Slot slotWithItem;
            if (InventoryController.Instance.mainInventory.GetItem("HelmetRepairingKit") != null) {
                slotWithItem = InventoryController.Instance.mainInventory.GetSlotWithItem(InventoryController.Instance.mainInventory.GetItem("HelmetRepairingKit"));
                if (slotWithItem.CurrentItem.CurrentInStack == 1) {
                    slotWithItem.ItemHolder.SetItem(null);
                } else {
                    slotWithItem.CurrentItem.CurrentInStack--;
                }
            } else {
                slotWithItem = InventoryController.Instance.hotbar.m_HotbarContainer.GetSlotWithItem(InventoryController.Instance.hotbar.m_HotbarContainer.GetItem("HelmetRepairingKit"));
                if (slotWithItem.CurrentItem.CurrentInStack == 1) {
                    slotWithItem.ItemHolder.SetItem(null);
                } else {
                    slotWithItem.CurrentItem.CurrentInStack--;
                }
            }
        }

        /// <summary>
        /// Only a Blueprint used while the player touchscreen is open has an effect; other items
        /// just get reselected.
        /// </summary>
        public void UseElement(Slot inspectedDragElement) {
            if (inspectedDragElement.CurrentItem.Name.Equals("Blueprint") && PlayerTouchscreen.Instance.opened) {
                GameControllerSecond.Achievements.AddProgress(Achievement.ACHIEVEMENT_THE_COLLECTOR);
                // A result of -1 is treated as nothing left to unlock: the blueprint is kept, the
                // touchscreen closes and a message is shown.
                if (BlueprintHolder.Instance.GetRandomBlueprint() != -1) {
                    if (inspectedDragElement.CurrentItem.CurrentInStack == 1) {
                        inspectedDragElement.ItemHolder.SetItem(null);
                    } else {
                        inspectedDragElement.CurrentItem.CurrentInStack--;
                    }
                } else {
                    PlayerTouchscreen.Instance.Hide();
                    NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.Techtree_all_unlocked), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
                }
            }

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inspectedDragElement.gameObject);
        }

        /// <summary>
        /// Tries the equipped-helmet container, then the main inventory, then the hotbar, stopping
        /// at the first that holds a broken helmet and accepts the replacement.
        /// </summary>
        public void RepairSpaceHelmet(Slot inspectedDragElement) {
            if (TryRepairEquippedSpaceHelmet(InventoryController.Instance.HelmetItemContainer, inspectedDragElement)) {
                return;
            }
            if (TryRepairSpaceHelmet(InventoryController.Instance.mainInventory, inspectedDragElement)) {
                return;
            }
            TryRepairSpaceHelmet(GameControllerSecond.hotbar.m_HotbarContainer, inspectedDragElement);
        }
        
        /// <summary>
        /// Replaces a broken helmet in itemContainer with one new basic helmet; the repair-kit slot
        /// argument is not read here.
        /// </summary>
        private bool TryRepairSpaceHelmet(ItemContainer itemContainer, Slot repairKitItemSlot) {
            if (!CheckRepairSpaceHelmet(itemContainer, out var itemData)) {
                return false;
            }

            // The result of the add is not checked; reaching this line marks the repair as in
            // progress.
            itemContainer.TryAddItem(new SavableItem(itemData, 1, null).ItemData, 1, out var added);
            helmetDuringRepair = true;
            return true;
        }

        /// <summary>
        /// Same replacement for the equipped helmet slot, with the player's helmet checker told to
        /// ignore helmet updates while the swap happens.
        /// </summary>
        private bool TryRepairEquippedSpaceHelmet(ItemContainer itemContainer, Slot repairKitItemSlot) {
            // Set before the broken helmet is removed, so the checker does not react to the slot
            // briefly emptying.
            GameControllerSecond.helmetGUI.PlayerHelmetChacker.SetHelmetUpdateIgnoreFlag(true);

            if (!CheckRepairSpaceHelmet(itemContainer, out var itemData)) {
                GameControllerSecond.helmetGUI.PlayerHelmetChacker.SetHelmetUpdateIgnoreFlag(false);
                return false;
            }

            // On failure the ignore flag is cleared again; on success it stays set and damageGUI
            // is told the helmet was repaired.
            GameControllerSecond.helmetGUI.PlayerHelmetChacker.SetHelmetUpdateIgnoreFlag(true);
            if (!itemContainer.TryAddItem(new SavableItem(itemData, 1, null).ItemData, 1, out var added)) {
                GameControllerSecond.helmetGUI.PlayerHelmetChacker.SetHelmetUpdateIgnoreFlag(false);
                return false;
            }

            helmetDuringRepair = true;
            GameControllerSecond.damageGUI.repairHelmet();
            return true;
        }

        /// <summary>
        /// Removes the broken helmet, then looks up the basic helmet item data that replaces it.
        /// </summary>
        private bool CheckRepairSpaceHelmet(ItemContainer itemContainer, out ItemData itemData) {
            itemData = null;
            
            if (!itemContainer.HasItem("Broken Space Helmet")) {
                return false;
            }

            var item = itemContainer.GetItem("Broken Space Helmet");
            // The broken helmet is removed before the database lookup, so a false return after
            // this point leaves it removed.
            if (!itemContainer.TryRemoveItem(item)) {
                return false;
            }

            var database = InventoryController.Instance.Database;
            // Fails when the database is missing or has no item with that name.
            return database && database.FindItemByName("Basic Space Helmet", out itemData);
        }

        /// <summary>
        /// Takes one unit from the slot, emptying the holder when the last unit goes.
        /// </summary>
        private void RemoveItemFromSlot(Slot inspectedDragElement) {
            if (inspectedDragElement.CurrentItem.CurrentInStack == 1) {
                inspectedDragElement.ItemHolder.SetItem(null);
            } else {
                inspectedDragElement.CurrentItem.CurrentInStack--;
            }
        }
        
        /// <summary>
        /// Equips into the container picked by the item's properties, defaulting to the hotbar when
        /// the slot has no item.
        /// </summary>
        public void EquipElement(Slot inspectedDragElement) {
            ItemContainer targetContainer = InventoryController.Instance.hotbar.m_HotbarContainer;

            var item = inspectedDragElement?.CurrentItem ?? null;
            if (item != null) {
                targetContainer = GetAdequateItemContainerForEquipAction(item);
            }

            EquipElementBase(inspectedDragElement, targetContainer);
        }

        /// <summary>
        /// List order decides ties: the first mapping whose property the item has wins.
        /// </summary>
        private ItemContainer GetAdequateItemContainerForEquipAction(SavableItem item) {
            foreach (var itemPropertyToContainer in itemPropertyToContainerOnEquipList) {
                if (item.HasProperty(itemPropertyToContainer.ItemProperty)) {
                    return itemPropertyToContainer.ItemContainer;
                }
            }

            return InventoryController.Instance.hotbar.m_HotbarContainer;
        }

        /// <summary>
        /// Moving to the main inventory is how an item is unequipped.
        /// </summary>
        public void UnEquipElement(Slot inspectedDragElement) {
            EquipElementBase(inspectedDragElement, InventoryController.Instance.mainInventory);
        }
        
        /// <summary>
        /// Closes an already open circuit-board panel first, then opens it anchored to this slot.
        /// </summary>
        public void OpenElement(Slot inspectedDragElement) {
            if (GUIController.Instance.CircuitBoardsContainerPanel.BoardBoxSlot != null) {
                GUIController.Instance.CircuitBoardsContainerPanel.Close();
            }
            
            GUIController.Instance.CircuitBoardsContainerPanel.Open(inspectedDragElement.GetComponent<RectTransform>(), inspectedDragElement);
        }

        /// <summary>
        /// Moves as much of the slot's stack as the target accepts; the rest stays in the slot.
        /// </summary>
        protected void EquipElementBase(Slot inspectedDragElement, ItemContainer targetContainer) {
            if (inspectedDragElement.CurrentItem != null) {
                targetContainer.TryAddItem(inspectedDragElement.CurrentItem, out var added);
                // Both first branches clear the slot once nothing is left; if nothing was added
                // the stack is left as it was.
                if (added == inspectedDragElement.CurrentItem.CurrentInStack) {
                    inspectedDragElement.ItemHolder.SetItem(null);
                } else if ((inspectedDragElement.CurrentItem.CurrentInStack - added) == 0) {
                    inspectedDragElement.ItemHolder.SetItem(null);
                } else {
                    inspectedDragElement.CurrentItem.CurrentInStack -= added;
                }
            }
        
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inspectedDragElement.gameObject);
        }
        
        /// <summary>
        /// The priority is Open, Repair, Consume, Use, Equip, Unequip. Equip and Unequip do not ask
        /// the slot whether they apply.
        /// </summary>
        protected override void ConsumeUseOrEquip(Slot slot) {
            bool changeableConsume = false;
            bool changeableUse = false;
            bool changeableEquip = false;
            bool changeableUnEqip = false;
            bool changeableOpen = false;
            bool changeableRepair = false;

            // contextMenuActionType is filled by CreateContextMenu before the base pointer or
            // submit handlers run.
            foreach (var action in contextMenuActionType) {
                if (action == global::ContextMenuActionType.OPEN) {
                    changeableOpen = true;
                } else if (action == global::ContextMenuActionType.CONSUME) {
                    changeableConsume = true;
                } else if (action == global::ContextMenuActionType.USE) {
                    changeableUse = true;
                } else if (action == global::ContextMenuActionType.EQUIP) {
                    changeableEquip = true;
                } else if (action == global::ContextMenuActionType.UNEQUIP) {
                    changeableUnEqip = true;
                } else if (action == global::ContextMenuActionType.REPAIR) {
                    changeableRepair = true;
                }
            }

            if (changeableOpen && slot.CanOpen()) {
                OpenElement(slot);
                return;
            }
            
            if (changeableRepair && slot.CanRepair()) {
                ClickRepairElement();
                return;
            }

            if (changeableConsume && slot.CanConsume()) {
                ConsumeElement(slot);
                return;
            }

            if (changeableUse && slot.CanUse()) {
                UseElement(slot);
                return;
            }

            // Equip and unequip run whenever listed, without a slot check, so they only happen if
            // none of the checked actions applied.
            if (changeableEquip) {
                EquipElement(slot);
                return;
            }

            if (changeableUnEqip) {
                UnEquipElement(slot);
                return;
            }
        }

        /// <summary>
        /// Turns on the repair cursor unless it is already queued in the master change panel, so
        /// repeated clicks do not enable it twice.
        /// </summary>
        private void ClickRepairElement() {
            if (!GameControllerSecond.MasterChangePanel.IsSelectableQueueElementExist(GameControllerSecond.controllerGUI.RepairCursor)) {
                GameControllerSecond.controllerGUI.RepairCursor.EnableRepairCursor();
            }
        }

        /// <summary>
        /// Selection is set before the base check, so it changes even when the transfer is refused.
        /// </summary>
        public override bool TransferToAnotherContainer(Slot dragElement) {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(dragElement.gameObject);
            if (!base.TransferToAnotherContainer(dragElement)) {
                return false;
            }

            if (dragElement.HasItem) {
                // The first slot of the target container stands in for all of its slots when
                // checking whether the item is allowed.
                if (transferContainer.dragElements.Count > 0) {
                    var container = transferContainer.dragElements[0];
                    // A refused item leaves the source untouched but the method still returns
                    // true.
                    if (container.AllowsItem(dragElement.CurrentItem)) {
                        transferContainer.TryAddItem(dragElement.CurrentItem, out var testCount);
                        if (testCount == dragElement.CurrentItem.CurrentInStack) {
                            dragElement.ItemHolder.SetItem(null);
                        } else {
                            dragElement.CurrentItem.CurrentInStack -= testCount;
                            // Example: a stack of 5 with 0 accepted returns false; with 3
                            // accepted, 2 stay and true is returned.
                            if (testCount == 0) {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Moves every occupied slot of this container into the transfer container, keeping
        /// whatever does not fit.
        /// </summary>
        public override bool TransferAllToAnotherContainer(Slot dragElement) {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(dragElement.gameObject);
            if (!base.TransferAllToAnotherContainer(dragElement)) {
                return false;
            }

            // Total units placed across all slots; zero means nothing moved and the method returns
            // false.
            int placed = 0;
            for (int i = 0; i < this.DragElements.Count; i++) {
                if (this.DragElements[i].HasItem) {
                    if (transferContainer.dragElements.Count != 0) {
                        var container = transferContainer.dragElements[0];
                        if (container.AllowsItem(this.DragElements[i].CurrentItem)) {
                            transferContainer.TryAddItem(this.DragElements[i].CurrentItem, out var testCount);
                            if (testCount == this.DragElements[i].CurrentItem.CurrentInStack) {
                                this.DragElements[i].ItemHolder.SetItem(null);
                            } else {
                                this.DragElements[i].CurrentItem.CurrentInStack -= testCount;
                            }

                            placed += testCount;
                        }
                    }
                }
            }

            if (placed == 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reference search over slots; -1 when no slot holds that instance.
        /// </summary>
        public int getIndexOfItem(SavableItem item) {
            for (int i = 0; i < dragElements.Count; i++) {
                if (dragElements[i].CurrentItem == item) {
                    return i;
                }
            }

            return - 1;
        }

        /// <summary>
        /// Moves splitValue units into slot targetIndex as a new item with the same data, quest
        /// flag and property values, then shrinks or clears the source; a value of 0 or below does
        /// nothing.
        /// </summary>
        protected void InstantSplit(Slot slot, int targetIndex, int splitValue) {
            if (splitValue > 0) {
                var newItem = new SavableItem(slot.CurrentItem.ItemData, slot.CurrentItem.QuestItem, splitValue,
                                              slot.CurrentItem.CurrentPropertyValues);
                TryAddItemTargetSlot(newItem, targetIndex);
                if(splitValue == slot.CurrentItem.CurrentInStack){
                    slot.ItemHolder.SetItem(null);
                }else{
                    slot.CurrentItem.CurrentInStack -= splitValue;
                }
            }
        }


        /// <summary>
        /// Splits a stack in half into the first empty slot, rounding the moved half up: a stack of
        /// 7 moves 4 and keeps 3.
        /// </summary>
        protected void OnSlotSplit(Slot slot) {
            int emptySlotIndex;
            if (GetFirstEmptySlot(out emptySlotIndex) != null) {
                if (slot.CurrentItem != null) {
                    int half = slot.CurrentItem.CurrentInStack / 2;
                    if ((slot.CurrentItem.CurrentInStack % 2) != 0) {
                        half++;
                    }

                    InstantSplit(slot, emptySlotIndex, half);
                }
            } else {
                // With no empty slot the split is passed on through the base split action instead.
                InvokeActionSplit(slot);
            }
        }

        /// <summary>
        /// Splits a chosen number of units into the first empty slot, or hands the request on when
        /// no slot is empty.
        /// </summary>
        protected void OnSlotSplit(Slot slot, int value) {
            int emptySlotIndex;
            if (GetFirstEmptySlot(out emptySlotIndex) != null) {
                InstantSplit(slot, emptySlotIndex, value);
            } else {
                InvokeActionSplit(slot, value);
            }
        }

        /// <summary>
        /// Drops the whole stack; listeners are notified even when the slot is empty, but the drop
        /// itself is skipped then.
        /// </summary>
        protected void OnSlotDrop(Slot slot) {
            InvokeActionDrop(slot);
            if (slot.CurrentItem != null) {
                DropElement(slot, slot.CurrentItem.CurrentInStack);
            }
        }

        /// <summary>
        /// Drops the given number of units, notifying listeners first.
        /// </summary>
        protected void OnSlotDrop(Slot slot, int value) {
            InvokeActionDrop(slot, value);
            DropElement(slot, value);
        }

        /// <summary>
        /// Unsubscribes exactly the handlers OnSlotsCreated adds; the two lists must be kept in
        /// step or slots keep calling a discarded container.
        /// </summary>
        protected void OnSlotsDiscarded() {
            foreach (Slot dragElement in DragElements) {
                dragElement.actionPointerDown -= On_Slot_PointerDown;
                dragElement.actionPointerUp -= On_Slot_PointerUp;
                dragElement.actionPointerEnter -= On_Slot_PointerEnter;
                dragElement.actionPointerExit -= On_Slot_PointerExit;
                dragElement.actionSelect -= On_Slot_Select;
                dragElement.actionDeselect -= On_Slot_Deselect;
                dragElement.actionBeginDrag -= On_Slot_BeginDrag;
                dragElement.actionDrag -= On_Slot_Drag;
                dragElement.actionEndDrag -= On_Slot_EndDrag;
                dragElement.actionSubmit -= On_Slot_Sumbit;
                dragElement.actionCancel -= On_Slot_Cancel;
                dragElement.actionSubmitHold -= OnSlotSubmitHold;
                dragElement.actionSplit -= OnSlotSplit;
                dragElement.actionSplitValue -= OnSlotSplit;
                dragElement.actionDrop -= OnSlotDrop;
                dragElement.actionDropValue -= OnSlotDrop;
                dragElement.actionSubmitDouble -= OnSubmitDouble;
                dragElement.messageRefreshed.RemoveListener(On_Slot_Refreshed);
            }
        }

        /// <summary>
        /// The two OnSlotSplit and OnSlotDrop overloads are picked by each event's delegate type,
        /// one for the whole stack and one for a value.
        /// </summary>
        protected override void OnSlotsCreated() {
            foreach (Slot dragElement in DragElements) {
                dragElement.actionPointerDown += On_Slot_PointerDown;
                dragElement.actionPointerUp += On_Slot_PointerUp;
                dragElement.actionPointerEnter += On_Slot_PointerEnter;
                dragElement.actionPointerExit += On_Slot_PointerExit;
                dragElement.actionSelect += On_Slot_Select;
                dragElement.actionDeselect += On_Slot_Deselect;
                dragElement.actionBeginDrag += On_Slot_BeginDrag;
                dragElement.actionDrag += On_Slot_Drag;
                dragElement.actionEndDrag += On_Slot_EndDrag;
                dragElement.actionSubmit += On_Slot_Sumbit;
                dragElement.actionCancel += On_Slot_Cancel;
                dragElement.actionSubmitHold += OnSlotSubmitHold;
                dragElement.actionSplit += OnSlotSplit;
                dragElement.actionSplitValue += OnSlotSplit;
                dragElement.actionDrop += OnSlotDrop;
                dragElement.actionDropValue += OnSlotDrop;
                dragElement.actionSubmitDouble += OnSubmitDouble;
                dragElement.messageRefreshed.AddListener(On_Slot_Refreshed);
            }
        }

        /// <summary>
        /// Runs once on enable and then on every time event; slots without UpdateDate are left
        /// alone.
        /// </summary>
        private void updateAllSlots() {
            if (itemHolders != null) {
                for (int i = 0; i < itemHolders.Count; i++) {
                    // Each holder has its own try, so an exception on one item is logged and the
                    // rest are still updated.
                    try {
                        if (itemHolders[i].HasItem && itemHolders[i].CurrentItem.HasProperty("UpdateDate")) {
                            if (updateItemDurability) {
                                UpdateDurability(ItemHolders[i].CurrentItem, 0);
                            } else {
                                string str;
                                // Only the date is advanced here, so time passed while durability
                                // tracking is off is not applied later.
                                GHManager.howManyUpdates(itemHolders[i].CurrentItem.GetPropertyValue("UpdateDate").String, out str);
                                itemHolders[i].CurrentItem.GetPropertyValue("UpdateDate").SetValue(ItemProperty.Type.String, str);
                            }
                        }
                    } catch (Exception e) {
                        Debug.LogError($"Exception caught: {e.Message}");
                        Debug.LogError($"Stack Trace: {e.StackTrace}");
                    }
                }
            }
        }

        /// <summary>
        /// Passing 0 makes SimulateCurrentDurability derive the update count from the item's
        /// UpdateDate; a positive count is applied as given.
        /// </summary>
        public void UpdateDurability(SavableItem item, int howManyUpdates)
        {
            string simulationDate;
            var floatProperty = this.SimulateCurrentDurability(item, out simulationDate, out var property1, howManyUpdates);
            item.GetPropertyValue("UpdateDate").SetValue(ItemProperty.Type.String, simulationDate);
            item.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, floatProperty);
            if (item.HasProperty("DurabilityBeforeWither"))
                item.GetPropertyValue("DurabilityBeforeWither").SetValue(ItemProperty.Type.Float, property1);
        }

        /// <summary>
        /// Computes durability after howManyUpdates ticks of 10 points each without changing the
        /// item, and returns the new UpdateDate through simulationDate.
        /// </summary>
        public ItemProperty.Float SimulateCurrentDurability(SavableItem item, out string simulationDate, out ItemProperty.Float updatedDurabilityBeforeWither, int howManyUpdates)
        {
            var hasDurabilityBeforeWither = item.HasProperty("DurabilityBeforeWither");
            if (hasDurabilityBeforeWither)
                updatedDurabilityBeforeWither = item.GetPropertyValue("DurabilityBeforeWither").Float;
            else
                updatedDurabilityBeforeWither = default(ItemProperty.Float);
            var durability = item.GetPropertyValue("Durability").Float;
            // With 0 the count comes from GHManager for the item's date; otherwise only the new
            // date is taken from it.
            if (howManyUpdates == 0) {
                howManyUpdates = GHManager.howManyUpdates(item.GetPropertyValue("UpdateDate").String, out simulationDate);
            } else {
                GHManager.howManyUpdates(item.GetPropertyValue("UpdateDate").String, out simulationDate);
            }

            // Example: DurabilityBeforeWither at 35 with 5 updates gives 3 normal ticks, so it
            // drops to 0 and the remaining 2 updates take 20 from Durability.
            if (hasDurabilityBeforeWither && howManyUpdates > 0)
            {
                // Integer division by the 10-point step: 35 gives 3.
                var numberOfNormalDecreaseToWither = (int) (updatedDurabilityBeforeWither.Current / 10);
                updatedDurabilityBeforeWither.Current = Mathf.Clamp(updatedDurabilityBeforeWither.Current + (-10 * howManyUpdates),
                                                                    0.0f, updatedDurabilityBeforeWither.Default);
                howManyUpdates -= numberOfNormalDecreaseToWither;
            }

            // If the wither buffer absorbed every update the count is 0 or negative and Durability
            // is unchanged.
            if (howManyUpdates > 0)
                durability.Current = Mathf.Clamp(durability.Current + (-10 * howManyUpdates), 0.0f, durability.Default);
            
            return durability;
        }

        /// <summary>
        /// Applies a known number of updates to every tracked item; a non-positive count returns at
        /// once.
        /// </summary>
        public void UpdateAllSlotsNumberOfUpdates(int howManyUpdates) {
            if (howManyUpdates <= 0) return;
            
            // One try covers the whole loop, so an exception stops the remaining items, unlike
            // updateAllSlots.
            try {
                if (itemHolders != null) {
                    for (int i = 0; i < itemHolders.Count; i++) {
                        if (itemHolders[i].HasItem && itemHolders[i].CurrentItem.HasProperty("UpdateDate")) {
                            UpdateDurability(ItemHolders[i].CurrentItem, howManyUpdates);
                        }
                    }
                }
            } catch (Exception e) {
                Debug.LogError($"Exception caught: {e.Message}");
                Debug.LogError($"Stack Trace: {e.StackTrace}");
            }
        }

        /// <summary>
        /// Catches up on time passed while disabled before subscribing to the periodic event.
        /// </summary>
        protected override void OnEnable() {
            base.OnEnable();
            updateAllSlots();
            MainTimeControler.after10MinuteUpdateEvent += updateAllSlots;
        }

        /// <summary>
        /// Unsubscribing here stops a disabled container from being updated by the time event.
        /// </summary>
        private void OnDisable() {
            MainTimeControler.after10MinuteUpdateEvent -= updateAllSlots;
        }

        /// <summary>
        /// Shows the slot as highlighted while idle by copying the template's highlighted colour
        /// into the slot's normal colour.
        /// </summary>
        public override void SetElementHoverColorAsNormal(Slot dragElement) {
            base.SetElementHoverColorAsNormal(dragElement);
            var drawColors = dragElement.colors;
            drawColors.normalColor = dragElementTemplate.colors.highlightedColor;
            dragElement.colors = drawColors;
        }

        /// <summary>
        /// Raises the end-of-drag event before restoring the template's normal colour.
        /// </summary>
        public override void SetElementNormalColor(Slot dragElement) {
            GameEvents.Instance.CallOnEndDragOrMoveItem(dragElement);
            base.SetElementNormalColor(dragElement);
            var drawColors = dragElement.colors;
            drawColors.normalColor = dragElementTemplate.colors.normalColor;
            dragElement.colors = drawColors;
        }
        
        /// <summary>
        /// Merges the given item into other holders with the same id and properties, clearing its
        /// own holder once the whole stack has been absorbed.
        /// </summary>
        public void StackSameItems(SavableItem item) {
            int i = 0;
            // The search starts at index 1, so i stays 0 when the item sits in holder 0 or is
            // absent.
            for (int j = 1; j < itemHolders.Count; j++) {
                if(itemHolders[j].CurrentItem == item) i = j;
            }

            for (int j = 1; j < itemHolders.Count; j++) {
                if (itemHolders[j].HasItem) {
                    // Re-read from the item on each pass, so the source holder is cleared once
                    // the targets have absorbed the whole stack.
                    var availableItemStack = item.CurrentInStack;
                    if (itemHolders[j].CurrentItem == item) {
                        continue;
                    }

                    // A target qualifies only while the moving item's own stack is below the stack
                    // size and the property values match.
                    if (item.Id == itemHolders[j].CurrentItem.Id &&
                        item.CurrentInStack < itemHolders[j].CurrentItem.ItemData.StackSize &&
                        item.checkIfHaveSamePropertyValue(itemHolders[j].CurrentItem.CurrentPropertyValues)) {
                        if (TryAddItemTargetSlot(item, j, out var added)) {
                            availableItemStack -= added;
                            item.CurrentInStack -= added;
                            if (availableItemStack == 0) {
                                itemHolders[i].SetItem(null);
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Also available from the inspector context menu; merging runs before sorting so partial
        /// stacks are combined first.
        /// </summary>
        [ContextMenu("Sort")]
        public void Sort() {
            CombineSameItemsToStacks();
            SortItems();
        }

        /// <summary>
        /// The action list is rebuilt before the base handler runs, so it reflects the slot just
        /// pressed.
        /// </summary>
        protected override void On_Slot_PointerDown(PointerEventData data, Slot dragElement) {
            CreateContextMenu(dragElement);
            base.On_Slot_PointerDown(data, dragElement);
        }

        protected override void OnSlotSubmitHold(Slot dragElement) {
            CreateContextMenu(dragElement);
            base.OnSlotSubmitHold(dragElement);
        }

        protected override void OnSubmitDouble(Slot dragElement) {
            CreateContextMenu(dragElement);
            base.OnSubmitDouble(dragElement);
        }

        /// <summary>
        /// Replaces the list with the actions ContextMenuActionItem allows for this item in this
        /// container.
        /// </summary>
        private void CreateContextMenu(Slot dragElement) {
            this.ContextMenuActionType.List.Clear();

            List<ContextMenuActionType> actions = ContextMenuActionItem.GetItemActions(dragElement.CurrentItem, this);
            this.ContextMenuActionType.List.AddRange(actions);
        }

        /// <summary>
        /// Pushes each stack into earlier holders with the same id, room to spare and equal
        /// properties. Example with stack size 10: holder 0 holds 6 and holder 2 holds 7; if 4 are
        /// reported added, holder 2 keeps 3.
        /// </summary>
        private void CombineSameItemsToStacks() {
            for (int j = 1; j < itemHolders.Count; j++) {
                if (itemHolders[j].HasItem) {
                    var availableItemStack = itemHolders[j].CurrentItem.CurrentInStack;
                    for (int i = 0; i < j; i++) {
                        if (itemHolders[i].HasItem && itemHolders[j].CurrentItem.Id == itemHolders[i].CurrentItem.Id &&
                            itemHolders[i].CurrentItem.CurrentInStack < itemHolders[i].CurrentItem.ItemData.StackSize &&
                            itemHolders[j].CurrentItem.checkIfHaveSamePropertyValue(itemHolders[i].CurrentItem.CurrentPropertyValues)) {
                            // A stack moved completely is cleared and the search for that holder
                            // stops; otherwise later earlier-index holders are tried.
                            if (TryAddItemTargetSlot(itemHolders[j].CurrentItem, i, out var added)) {
                                availableItemStack -= added;
                                itemHolders[j].CurrentItem.CurrentInStack -= added;
                                if (availableItemStack == 0) {
                                    itemHolders[j].SetItem(null);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects occupied holders' items, orders them with ItemContainerComparer and places them
        /// back from index 0, leaving the empty holders at the end.
        /// </summary>
        private void SortItems() {
            List<SavableItem> notEmptySlots = new List<SavableItem>();
            for (int i = 0; i < itemHolders.Count; i++) {
                if (itemHolders[i].HasItem) {
                    notEmptySlots.Add(itemHolders[i].CurrentItem);
                }
            }

            var comparer = new ItemContainerComparer();
            notEmptySlots.Sort(comparer);

            // Holders beyond the sorted count are emptied, since their items have already been
            // placed earlier.
            for (int i = 0; i < itemHolders.Count; i++) {
                if (i<notEmptySlots.Count) {
                    itemHolders[i].SetItem(null);
                    itemHolders[i].SetItem(notEmptySlots[i]);
                } else {
                    itemHolders[i].SetItem(null);
                }
            }
        }

        /// <summary>
        /// Ignored unless the custom stack limit is enabled; otherwise it stores the limit and
        /// applies it to every slot.
        /// </summary>
        public void UpdateCustomStackLimit(int customStackLimit) {
            if (!useCustomStackLimit) {
                return;
            }
            
            this.customStackLimit = customStackLimit;
            foreach (var dragElement in DragElements) {
                dragElement.CustomStackLimit = customStackLimit;
            }
        }
    }
}
