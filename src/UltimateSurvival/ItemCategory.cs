/*
 * A serializable category: a name and its list of items, which the database scans for lookups and
 * the crafting list turns into one slot group each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>A named group of items in the database ("Tool", "Resource"...).</summary>
    [Serializable]
    public class ItemCategory
    {
        [SerializeField] private string m_Name;
        [SerializeField] private List<ItemData> m_Items = new List<ItemData>();

        public string Name { get => m_Name; set => m_Name = value; }
        public List<ItemData> Items => m_Items;

        public ItemCategory() { }
        public ItemCategory(string name) { m_Name = name; }
    }
}
