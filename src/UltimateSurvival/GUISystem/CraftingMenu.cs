/*
 * Holds the crafting tabs and the selected one in a Value that the lists observe; Awake selects
 * the first tab if none is set, and SelectCategory ignores indexes outside the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>The crafting menu's tabs; SelectedCategory tells the lists which tab is shown.</summary>
    public class CraftingMenu : MonoBehaviour
    {
        public List<CraftingCategory> m_Categories = new List<CraftingCategory>();

        public Value<CraftingCategory> SelectedCategory = new Value<CraftingCategory>(null);

        private void Awake()
        {
            if (SelectedCategory.Get() == null && m_Categories.Count > 0)
                SelectedCategory.Set(m_Categories[0]);
        }

        public void SelectCategory(int index)
        {
            if (index >= 0 && index < m_Categories.Count)
                SelectedCategory.Set(m_Categories[index]);
        }
    }
}
