/*
 * Fills the recipe panel for whichever crafting slot the player clicks and sends crafting orders
 * to the queue. Each time the crafting list sends RecipesGenerated it re-subscribes to every
 * slot's PointerUp, so it has to register in Awake, before the list's Start generates the first
 * slots. A click stores the slot, its item and its matUse, resets the amount to 1, opens the
 * window and draws the recipe. The amount buttons and Try_StartCrafting redraw through
 * ShowRecipeInfo, so the numbers shown always match m_CurrentDesiredAmount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// Shows the recipe of the slot clicked in the crafting list (the item, its required items against what the inventory
    /// holds, the time for the desired amount) and queues the order when asked.
    /// </summary>
    public class RecipeInspector : MonoBehaviour
    {
        [SerializeField] protected Window m_Window;
        [SerializeField] protected CraftingList m_CraftingList;
        [SerializeField] protected CraftingQueue m_CraftingQueue;
        [SerializeField] protected ItemContainer m_Inventory;

        [Header("Item")]
        [SerializeField] protected Text m_ItemName;
        [SerializeField] protected Text m_Description;
        [SerializeField] protected Image m_Icon;

        [Header("Recipe")]
        [SerializeField] protected RequiredItemRow[] m_RequiredItemsTable = new RequiredItemRow[0];
        [SerializeField] protected Text m_DesiredAmount;
        [SerializeField] protected Text m_TotalTime;

        /// <summary>
        /// Crafts ordered per click; the amount buttons keep it between 1 and the item's StackSize.
        /// </summary>
        protected int m_CurrentDesiredAmount = 1;
        protected ItemData m_InspectedItem;
        protected BuldingStages m_InspectedMatUse;
        protected bool matUseFullItem;

        private readonly List<RecipeSlot> m_Slots = new List<RecipeSlot>();

        public RecipeSlot InspectedSlot { get; set; }

        protected virtual void Awake()
        {
            if (m_CraftingList != null)
                m_CraftingList.RecipesGenerated.AddListener(On_RecipesGenerated);
        }

        public bool CheckIfInspectedElementIsMatUse()
        {
            return m_InspectedMatUse != null;
        }

        private void On_RecipesGenerated()
        {
            // Old slots are unsubscribed first, so a slot that is still there after regenerating
            // is not hooked twice.
            foreach (var slot in m_Slots)
                if (slot != null)
                    slot.PointerUp -= On_Slot_PointerUp;
            m_Slots.Clear();
            // true includes inactive slots, such as those in category groups hidden by the tab
            // filter.
            m_Slots.AddRange(m_CraftingList.GetComponentsInChildren<RecipeSlot>(true));
            foreach (var slot in m_Slots)
                slot.PointerUp += On_Slot_PointerUp;
        }

        /// <summary>Inspects the clicked slot.</summary>
        protected virtual void On_Slot_PointerUp(BaseEventData data, RecipeSlot slot)
        {
            InspectedSlot = slot;
            m_InspectedItem = slot.Result;
            m_InspectedMatUse = slot.matUse;
            m_CurrentDesiredAmount = 1;
            if (m_Window != null)
                m_Window.Open();
            ShowRecipeInfo(m_InspectedItem);
        }

        protected void ShowItemInfo(ItemData itemData)
        {
            if (itemData == null)
                return;
            if (m_ItemName != null)
                m_ItemName.text = itemData.TranslationName == 0 ? itemData.Name : Language.Get(itemData.TranslationName);
            if (m_Description != null)
                m_Description.text = itemData.TranslationDescription == 0 ? "" : Language.Get(itemData.TranslationDescription);
            if (m_Icon != null)
                m_Icon.sprite = itemData.Icon;
        }

        /// <summary>Shows the item and one row per required item (the rest of the rows blank).</summary>
        protected virtual void ShowRecipeInfo(ItemData itemData)
        {
            if (itemData == null)
                return;
            ShowItemInfo(itemData);
            // An item without a Recipe has no required items, so every row is blanked below.
            var required = itemData.Recipe != null ? itemData.Recipe.RequiredItems : new RequiredItem[0];
            var database = InventoryController.Instance != null ? InventoryController.Instance.Database : GameController.ItemDatabase;
            for (int i = 0; i < m_RequiredItemsTable.Length; i++)
            {
                var row = m_RequiredItemsTable[i];
                // A row is filled only if the recipe has an entry at that index and the database
                // knows the item; rows past the recipe's count, or naming an unknown item, are
                // cleared.
                if (i < required.Length && database != null && database.FindItemByName(required[i].Name, out ItemData requiredData))
                {
                    int have = m_Inventory != null ? m_Inventory.GetItemCount(required[i].Name) : 0;
                    // Example: a recipe needing 3 wood at desired amount 4 gives the row 3 per
                    // craft, 12 in total and the count the inventory holds; Mathf.Max keeps the
                    // total at one craft's worth or more.
                    row.Set(required[i].Amount, requiredData, required[i].Amount * Mathf.Max(1, m_CurrentDesiredAmount), have);
                }
                else
                    row.Set(0, (string)null, 0, 0);
            }
            if (m_DesiredAmount != null)
                m_DesiredAmount.text = "x" + m_CurrentDesiredAmount;
            if (m_TotalTime != null && itemData.Recipe != null)
                m_TotalTime.text = string.Format("{0}s", itemData.Recipe.Duration * m_CurrentDesiredAmount);
        }

        /// <summary>Queues the inspected item in the desired amount; the amount goes back to 1 when it was taken.</summary>
        public virtual void Try_StartCrafting()
        {
            // Nothing is queued when no item is inspected, when there is no queue, or when the
            // inspected slot is Locked.
            if (m_InspectedItem == null || m_CraftingQueue == null || (InspectedSlot != null && InspectedSlot.Locked))
                return;
            var craftData = new CraftData { Result = m_InspectedItem, Amount = m_CurrentDesiredAmount };
            // The amount is reset only when the queue accepts the order; a refused order keeps the
            // chosen amount on screen.
            if (m_CraftingQueue.Try_CraftItem(craftData))
            {
                m_CurrentDesiredAmount = 1;
                ShowRecipeInfo(m_InspectedItem);
            }
        }

        public virtual void TryIncreaseAmount()
        {
            if (m_InspectedItem == null)
                return;
            // Capped at the item's StackSize: at 5 with a StackSize of 5 the amount stays 5.
            m_CurrentDesiredAmount = Mathf.Min(m_CurrentDesiredAmount + 1, m_InspectedItem.StackSize);
            ShowRecipeInfo(m_InspectedItem);
        }

        public virtual void TryDecreaseAmount()
        {
            if (m_InspectedItem == null)
                return;
            // Never goes below 1, so a single craft is always the smallest order.
            m_CurrentDesiredAmount = Mathf.Max(1, m_CurrentDesiredAmount - 1);
            ShowRecipeInfo(m_InspectedItem);
        }
    }
}
