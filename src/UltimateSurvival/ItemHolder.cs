using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// One place that holds at most one stack (the model behind an inventory slot). Updated is sent whenever the
    /// held item is set, or its stack or properties change.
    /// </summary>
    public class ItemHolder
    {
        private SavableItem m_CurrentItem;

        /// <summary>Sent with this holder whenever what it holds changes.</summary>
        public Message<ItemHolder> Updated = new Message<ItemHolder>();

        public SavableItem CurrentItem { get => m_CurrentItem; set => SetItem(value); }
        public bool HasItem => m_CurrentItem != null;

        /// <summary>Puts an item in (null empties the holder).</summary>
        public void SetItem(SavableItem item)
        {
            if (m_CurrentItem != null)
                m_CurrentItem.Changed.RemoveListener(On_ItemChanged);
            m_CurrentItem = item;
            if (m_CurrentItem != null)
                m_CurrentItem.Changed.AddListener(On_ItemChanged);
            Updated.Send(this);
        }

        private void On_ItemChanged(SavableItem item)
        {
            // An emptied stack leaves the holder.
            if (item.CurrentInStack <= 0)
                SetItem(null);
            else
                Updated.Send(this);
        }

        /// <summary>
        /// How many of that item this holder can take: a full stack when empty, the room left when it holds the same
        /// item (same quest flag and properties), none otherwise.
        /// </summary>
        public bool CheckCanBeAdded(ItemData itemData, int amount, out int added, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            added = 0;
            if (itemData == null || amount <= 0)
                return false;
            if (!HasItem)
                added = Mathf.Min(amount, itemData.StackSize);
            else if (Stacks(itemData, questItem, customPropertyValues))
                added = Mathf.Min(amount, itemData.StackSize - m_CurrentItem.CurrentInStack);
            return added > 0;
        }

        /// <summary>
        /// Puts up to <paramref name="amount"/> of the item in: a new stack when empty, else onto the same item's stack
        /// up to the stack size. What does not fit stays out (added tells how many went in).
        /// </summary>
        public bool TryAddItem(ItemData itemData, int amount, out int added, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            if (!CheckCanBeAdded(itemData, amount, out added, questItem, customPropertyValues))
                return false;
            if (!HasItem)
                SetItem(new SavableItem(itemData, questItem, added, customPropertyValues));
            else
                m_CurrentItem.CurrentInStack += added;
            return true;
        }

        public bool TryAddItem(ItemData itemData, int amount)
        {
            return TryAddItem(itemData, amount, out int added);
        }

        /// <summary>
        /// Puts one new item of the kind into an empty holder and gives it back; null when the holder is taken.
        /// </summary>
        public SavableItem TryAddNonStackableItemAdnGetRefToHim(ItemData itemData, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            if (HasItem || itemData == null)
                return null;
            var item = new SavableItem(itemData, questItem, 1, customPropertyValues);
            SetItem(item);
            return item;
        }

        /// <summary>Takes up to <paramref name="amount"/> off the stack; an emptied stack leaves the holder.</summary>
        public void RemoveFromStack(int amount, out int removed)
        {
            removed = 0;
            if (!HasItem || amount <= 0)
                return;
            removed = Mathf.Min(amount, m_CurrentItem.CurrentInStack);
            if (removed >= m_CurrentItem.CurrentInStack)
                SetItem(null);
            else
                m_CurrentItem.CurrentInStack -= removed;
        }

        public void RemoveFromStack(int amount)
        {
            RemoveFromStack(amount, out int removed);
        }

        private bool Stacks(ItemData itemData, bool questItem, List<ItemProperty.Value> customPropertyValues)
        {
            return m_CurrentItem.Id == itemData.Id
                && m_CurrentItem.QuestItem == questItem
                && m_CurrentItem.checkIfHaveSamePropertyValue(customPropertyValues);
        }

        public static implicit operator bool(ItemHolder holder)
        {
            return holder != null;
        }
    }
}
