/*
 * Stores every item in named categories and answers lookups by scanning them in order. Each Find
 * method walks all categories through AllItems and returns the first match. When two items share a
 * name, id or prefab, the one in the earlier category wins. With no match the out value is null
 * and the result is false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Every kind of item, grouped in categories, found by name, id, translation or prefab name.
    /// </summary>
    [CreateAssetMenu(menuName = "Ultimate Survival/Item Database")]
    public class ItemDatabase : ScriptableObject
    {
        [SerializeField] private ItemCategory[] m_Categories = new ItemCategory[0];

        /// <summary>
        /// Setting null stores an empty array, so the loops below never meet a null category array.
        /// </summary>
        public ItemCategory[] Categories { get => m_Categories; set => m_Categories = value ?? new ItemCategory[0]; }

        private IEnumerable<ItemData> AllItems()
        {
            foreach (var category in m_Categories)
                foreach (var item in category.Items)
                    yield return item;
        }

        public bool FindItemByName(string name, out ItemData itemData)
        {
            foreach (var item in AllItems())
                if (item.Name == name) { itemData = item; return true; }
            itemData = null;
            return false;
        }

        public bool FindItemById(int id, out ItemData itemData)
        {
            foreach (var item in AllItems())
                if (item.Id == id) { itemData = item; return true; }
            itemData = null;
            return false;
        }

        public bool FindItemByTranslationName(KeyTranslation translationName, out ItemData itemData)
        {
            foreach (var item in AllItems())
                if (item.TranslationName == translationName) { itemData = item; return true; }
            itemData = null;
            return false;
        }

        /// <summary>The item whose world object is the prefab of that name.</summary>
        public bool FindItemByPrefabName(string prefabName, out ItemData itemData)
        {
            foreach (var item in AllItems())
                if (item.WorldObject != null && item.WorldObject.name == prefabName) { itemData = item; return true; }
            itemData = null;
            return false;
        }

        /// <summary>Names of the items in the category of that name (empty if there is none).</summary>
        public List<string> GetItemFromCategory(string categoryName)
        {
            var names = new List<string>();
            // Every category with that name contributes, so duplicate category names give their
            // items together in one list.
            foreach (var category in m_Categories)
                if (category.Name == categoryName)
                    foreach (var item in category.Items)
                        names.Add(item.Name);
            return names;
        }
    }
}
