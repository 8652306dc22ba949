/*
 * Extends CategoryItems with a per-item chance and amount range, keyed by item ID. Lookups scan
 * the list and take the first entry with a matching ID. An ID with no entry gives a chance of 0
 * and a range of (0, 0).
 */
using System.Collections.Generic;
using UnityEngine;


namespace TaskPanel
{
    [CreateAssetMenu(fileName = "CategoryItemsWithChance", menuName = "RobotTaskPanel/CategoryItemsWithChance", order = 10)]
    public class CategoryItemsWithChance : CategoryItems
    {
        [System.Serializable]
        public class ItemWithChance
        {
            public int itemID = 0;
            /// <summary>
            /// Range only limits the inspector slider; values assigned from code are not clamped.
            /// </summary>
            [Range(0f,1f)]
            public float chance = 0;
            public Vector2Int amountRange = new Vector2Int();
        }
        [SerializeField]
        private List<ItemWithChance> itemsWithChance = default;

        public List<ItemWithChance> ItemsWithChance 
        {
            get 
            {
                return itemsWithChance;
            }
        }

        /// <summary>
        /// Falls back to 0 when the ID has no entry, which makes it indistinguishable from an entry
        /// whose chance is 0.
        /// </summary>
        public float GetItemChance(int itemID)
        {
            float chance = 0f;
            ItemWithChance itemWithChance = GetItem(itemID);
            if (itemWithChance != null)
                chance = itemWithChance.chance;
            return chance;
        }
        public Vector2Int GetItemAmountRange(int itemID)
        {
            Vector2Int amountRange = new Vector2Int(0, 0);
            ItemWithChance itemWithChance = GetItem(itemID);
            if (itemWithChance != null)
                amountRange = itemWithChance.amountRange;
            return amountRange;
        }

        /// <summary>
        /// Linear scan where the first match wins, so for a duplicated ID the later entries are
        /// never returned.
        /// </summary>
        private ItemWithChance GetItem(int itemID)
        {
            foreach (var item in itemsWithChance)
            {
                if (item.itemID == itemID)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
