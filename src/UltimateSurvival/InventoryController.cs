using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.Utils.Keys;
using UltimateSurvival.GUISystem;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// The player's inventory: the item database, the main inventory and hotbar containers, the equipment
    /// containers (helmet, water, oxygen tank, battery), the known recipes and dropping items into the world.
    /// It gives an item's context menu (and double click) Consume and Open, which ContextMenuActionItem leaves to its Dependables.
    /// </summary>
    public class InventoryController : MonoSingleton<InventoryController>, IContextMenuDependable
    {
        /// <summary>The player's containers, to be combined as flags (ItemContainers, inventory copies).</summary>
        [Flags]
        public enum PlayerInventoryType
        {
            None = 0,
            Inventory = 1,
            Hotbar = 2,
            Helmet = 4,
            Water = 8,
            OxygenTank = 16,
            Battery = 32
        }

        [SerializeField] private ItemDatabase m_Database;
        [SerializeField] private int m_MainInventorySlots = 24;
        [SerializeField] private ItemDropHandler m_ItemDropHandler = new ItemDropHandler();

        public ItemContainer mainInventory;
        public Hotbar hotbar;
        [SerializeField] private ItemContainer m_HelmetItemContainer;
        [SerializeField] private ItemContainer m_WaterItemContainer;
        [SerializeField] private ItemContainer m_OxygenTankItemContainer;
        [SerializeField] private ItemContainer m_BatteryItemContainer;

        /// <summary>Names of the recipes (buildings, crafts) the player knows.</summary>
        public List<string> recipeInventory = new List<string>();

        /// <summary>Raised with the name of a recipe that was taken away.</summary>
        public event Action<string> OnRecipeRemoved;

        private List<ItemHolder> m_InventoryCollection;
        private List<GameObject> m_DroppedObjects = new List<GameObject>();

        /// <summary>The player's containers get their holders before any Start reads them (oxygen tank, battery slots).</summary>
        private void Awake()
        {
            if (mainInventory != null)
                mainInventory.Setup(GetInventoryCollection());
            foreach (var container in new[] { m_HelmetItemContainer, m_WaterItemContainer, m_OxygenTankItemContainer, m_BatteryItemContainer })
                if (container != null)
                    container.Setup();
            ContextMenuActionItem.Dependables.Add(this);
        }

        private void OnDestroy() => ContextMenuActionItem.Dependables.Remove(this);

        /// <summary>Consume for an item its slot can consume ("Can Consume"), Open for one it can open ("Can Open").</summary>
        public List<ContextMenuActionType> ModifyContextMenuActions(List<ContextMenuActionType> actions, SavableItem item)
        {
            if (item.HasProperty("Can Consume"))
                actions.Add(ContextMenuActionType.CONSUME);
            if (item.HasProperty("Can Open"))
                actions.Add(ContextMenuActionType.OPEN);
            return actions;
        }

        public ItemDatabase Database => m_Database != null ? m_Database : GameController.ItemDatabase;
        public ItemDropHandler ItemDropHandler => m_ItemDropHandler;
        public ItemContainer HelmetItemContainer => m_HelmetItemContainer;
        public ItemContainer WaterItemContainer => m_WaterItemContainer;
        public ItemContainer OxygenTankItemContainer => m_OxygenTankItemContainer;
        public ItemContainer BatteryItemContainer => m_BatteryItemContainer;
        public PlayerInventoryType InventoryHotbar => PlayerInventoryType.Inventory | PlayerInventoryType.Hotbar;
        public PlayerInventoryType AllInventories => PlayerInventoryType.Inventory | PlayerInventoryType.Hotbar | PlayerInventoryType.Helmet
            | PlayerInventoryType.Water | PlayerInventoryType.OxygenTank | PlayerInventoryType.Battery;

        /// <summary>New empty holders, e.g. for the slots of a container.</summary>
        public List<ItemHolder> GetListHolders(int count)
        {
            var holders = new List<ItemHolder>(count);
            for (int i = 0; i < count; i++)
                holders.Add(new ItemHolder());
            return holders;
        }

        /// <summary>
        /// The holders of the main inventory. They are made once and shared by every view of the player's inventory.
        /// </summary>
        public List<ItemHolder> GetInventoryCollection()
        {
            if (m_InventoryCollection == null)
                m_InventoryCollection = mainInventory != null && mainInventory.ItemHolders != null
                    ? mainInventory.ItemHolders
                    : GetListHolders(m_MainInventorySlots);
            return m_InventoryCollection;
        }

        public ItemContainer GetContainer(PlayerInventoryType type)
        {
            switch (type)
            {
                case PlayerInventoryType.Inventory: return mainInventory;
                case PlayerInventoryType.Hotbar: return hotbar != null ? hotbar.m_HotbarContainer : null;
                case PlayerInventoryType.Helmet: return m_HelmetItemContainer;
                case PlayerInventoryType.Water: return m_WaterItemContainer;
                case PlayerInventoryType.OxygenTank: return m_OxygenTankItemContainer;
                case PlayerInventoryType.Battery: return m_BatteryItemContainer;
                default: return null;
            }
        }

        /// <summary>The containers named by the flags that exist.</summary>
        public List<ItemContainer> ItemContainers(PlayerInventoryType types)
        {
            var containers = new List<ItemContainer>();
            foreach (PlayerInventoryType type in Enum.GetValues(typeof(PlayerInventoryType)))
            {
                if (type == PlayerInventoryType.None || (types & type) == 0)
                    continue;
                var container = GetContainer(type);
                if (container != null)
                    containers.Add(container);
            }
            return containers;
        }

        /// <summary>How many of the item the main inventory and hotbar hold together.</summary>
        public int GetItemCount(string itemName)
        {
            int count = 0;
            foreach (var container in ItemContainers(InventoryHotbar))
                count += container.GetItemCount(itemName);
            return count;
        }

        /// <summary>Takes up to <paramref name="amount"/> of the item, from the main inventory first, then the hotbar.</summary>
        public void RemoveItems(string itemName, int amount, out int removed)
        {
            removed = 0;
            foreach (var container in ItemContainers(InventoryHotbar))
            {
                if (removed >= amount)
                    break;
                container.RemoveItems(itemName, amount - removed, out int removedHere);
                removed += removedHere;
            }
        }

        public void RemoveItems(string itemName, int amount)
        {
            RemoveItems(itemName, amount, out int removed);
        }

        /// <summary>Empties every container of the player.</summary>
        public void RemoveItemsFromAllInvnetories()
        {
            foreach (var container in ItemContainers(AllInventories))
                if (container.ItemHolders != null)
                    foreach (var holder in container.ItemHolders)
                        if (holder.HasItem)
                            holder.SetItem(null);
        }

        /// <summary>Copies of what every container of the player holds, slot by slot (null for an empty slot).</summary>
        public void CopyPlayerInventoryies(Dictionary<PlayerInventoryType, List<SavableItem>> copy)
        {
            copy.Clear();
            foreach (PlayerInventoryType type in Enum.GetValues(typeof(PlayerInventoryType)))
            {
                var container = type == PlayerInventoryType.None ? null : GetContainer(type);
                if (container == null || container.ItemHolders == null)
                    continue;
                var items = new List<SavableItem>();
                foreach (var holder in container.ItemHolders)
                    items.Add(holder.HasItem ? new SavableItem(holder.CurrentItem.ItemData, holder.CurrentItem.QuestItem, holder.CurrentItem.CurrentInStack, holder.CurrentItem.CurrentPropertyValues) : null);
                copy[type] = items;
            }
        }

        /// <summary>Puts back what CopyPlayerInventoryies stored.</summary>
        public void RevertPlayerInventories(Dictionary<PlayerInventoryType, List<SavableItem>> copy)
        {
            foreach (var entry in copy)
            {
                var container = GetContainer(entry.Key);
                if (container == null || container.ItemHolders == null)
                    continue;
                for (int i = 0; i < container.ItemHolders.Count; i++)
                {
                    SavableItem item = i < entry.Value.Count ? entry.Value[i] : null;
                    container.ItemHolders[i].SetItem(item == null ? null : new SavableItem(item.ItemData, item.QuestItem, item.CurrentInStack, item.CurrentPropertyValues));
                }
            }
        }

        public void AddRecipe(string recipeName)
        {
            if (!string.IsNullOrEmpty(recipeName) && !recipeInventory.Contains(recipeName))
                recipeInventory.Add(recipeName);
        }

        public void RemoveRecipe(string recipeName)
        {
            if (recipeInventory.Remove(recipeName))
                OnRecipeRemoved?.Invoke(recipeName);
        }

        public void RemoveAllRecipes()
        {
            foreach (var recipeName in recipeInventory.ToArray())
                RemoveRecipe(recipeName);
        }

        public void CopyRecipeInventory(List<string> copy)
        {
            copy.Clear();
            copy.AddRange(recipeInventory);
        }

        /// <summary>Brings the known recipes back to the copy; recipes learnt since are removed (and announced).</summary>
        public void RevertRecipeInventory(List<string> copy)
        {
            foreach (var recipeName in recipeInventory.ToArray())
                if (!copy.Contains(recipeName))
                    RemoveRecipe(recipeName);
            foreach (var recipeName in copy)
                AddRecipe(recipeName);
        }

        // Dropping. The objects made by a drop are recorded in m_DroppedObjects by the drop handler.

        /// <summary>
        /// Throws the whole stack in front of the player; the slot is emptied. <paramref name="byPlayer"/> tells a drop the
        /// player chose from one that happened to them (both drop the same way).
        /// </summary>
        public GameObject Try_DropItemGameObj(SavableItem item, Slot parentSlot = null, float velocityMod = 1f, bool byPlayer = false)
        {
            return m_ItemDropHandler.Try_DropItemGameObj(item, parentSlot, velocityMod, ref m_DroppedObjects);
        }

        public GameObject Try_DropItemGameObj(SavableItem item, Vector3 targetPosition, Slot parentSlot = null, float velocityMod = 1f)
        {
            return m_ItemDropHandler.Try_DropItemGameObj(item, targetPosition, parentSlot, velocityMod, ref m_DroppedObjects);
        }

        public bool Try_DropItem(SavableItem item, Slot parentSlot = null, float velocityMod = 1f, bool byPlayer = false)
        {
            return m_ItemDropHandler.Try_DropItem(item, parentSlot, velocityMod, ref m_DroppedObjects);
        }

        /// <summary>Throws <paramref name="numberOfItems"/> of the stack; the rest stays in the slot.</summary>
        public bool Try_DropItemNumberOfItems(SavableItem item, int numberOfItems, Slot parentSlot = null, bool byPlayer = false)
        {
            return m_ItemDropHandler.Try_DropItemNumberOfItems(item, numberOfItems, parentSlot, ref m_DroppedObjects);
        }

        /// <summary>Puts this very item (not a copy) into the world as a pickup.</summary>
        public void DropItemInWorldOriginalSavable(Vector3 where, ref SavableItem item)
        {
            m_ItemDropHandler.DropOriginalSavableItemInWorld(where, item, ref m_DroppedObjects);
        }

        /// <summary>
        /// Makes a pickup of <paramref name="amount"/> of the item just above <paramref name="where"/>; with a quest flag or
        /// properties the pickup carries an item made with them.
        /// </summary>
        public GameObject dropItemInWorld(Vector3 where, ItemData item, int amount, bool questItem = false, List<ItemProperty.Value> customPropertyValues = null)
        {
            if (item == null || amount <= 0)
                return null;
            if (!questItem && customPropertyValues == null)
                return m_ItemDropHandler.dropItemInWorld(where, item, amount, ref m_DroppedObjects);
            var savable = new SavableItem(item, questItem, amount, customPropertyValues);
            DropItemInWorldOriginalSavable(where, ref savable);
            return m_DroppedObjects.Count > 0 ? m_DroppedObjects[m_DroppedObjects.Count - 1] : null;
        }

        public GameObject dropItemInWorld(Vector3 where, string itemName, int amount)
        {
            return Database.FindItemByName(itemName, out ItemData item) ? dropItemInWorld(where, item, amount) : null;
        }

        public GameObject dropItemInWorld(Vector3 where, int itemId, int amount)
        {
            return Database.FindItemById(itemId, out ItemData item) ? dropItemInWorld(where, item, amount) : null;
        }
    }
}
