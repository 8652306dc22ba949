using System;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>A tab of the crafting menu: the item categories it lists; the blueprint tab lists blueprint items instead.</summary>
    [Serializable]
    public class CraftingCategory
    {
        public string m_Name;
        public string[] m_CorrespondingCategories = new string[0];
        [SerializeField] private bool m_IsBlueprintCategory;

        public bool IsBlueprintCategory()
        {
            return m_IsBlueprintCategory;
        }

        public bool HasCategory(string itemCategory)
        {
            return Array.IndexOf(m_CorrespondingCategories, itemCategory) >= 0;
        }
    }
}
