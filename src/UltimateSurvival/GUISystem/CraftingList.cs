/*
 * Builds the crafting list from the item database and shows only the groups that fit the crafting
 * menu's selected tab. Start first generates the slots, then listens to the menu's
 * SelectedCategory and applies the current choice at once, so the list is filtered before any tab
 * change. GenerateRecipes destroys every slot of the previous run before making new ones from the
 * hidden template. It keeps one ObjectHolder per category that has craftable items and then sends
 * RecipesGenerated, so other components can hook the fresh slots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// The list of recipes: one slot per craftable item of the database, grouped by item category (one ObjectHolder each).
    /// Only the groups of the crafting menu's selected tab are shown. RecipesGenerated is sent after the slots are made.
    /// </summary>
    public class CraftingList : MonoBehaviour
    {
        public Message RecipesGenerated = new Message();

        [SerializeField] protected RectTransform m_ListTransform;
        [SerializeField] protected RecipeSlot m_RecipeTemplate;
        [SerializeField] protected CraftingMenu m_CraftingMenu;

        protected List<ObjectHolder> m_RecipesByCategory = new List<ObjectHolder>();

        protected virtual void Start()
        {
            GenerateRecipes();
            if (m_CraftingMenu != null)
                m_CraftingMenu.SelectedCategory.AddChangeListener(On_SelectedCategoryChanged);
            On_SelectedCategoryChanged();
        }

        public virtual void GenerateRecipes()
        {
            foreach (var holder in m_RecipesByCategory)
            {
                foreach (var obj in holder.ObjectList)
                    if (obj != null)
                        Destroy(obj);
                holder.Clear();
            }
            m_RecipesByCategory.Clear();

            var inventory = InventoryController.Instance;
            // The inventory's own database is used first; GameController.ItemDatabase is read only
            // when there is no InventoryController instance.
            var database = inventory != null ? inventory.Database : GameController.ItemDatabase;
            if (database == null || m_RecipeTemplate == null)
                return;

            // The template is hidden so it never shows as an entry of its own; each copy is
            // switched back on right after it is made.
            m_RecipeTemplate.gameObject.SetActive(false);
            foreach (var category in database.Categories)
            {
                var holder = new ObjectHolder(category.Name);
                foreach (var item in category.Items)
                {
                    if (!item.IsCraftable)
                        continue;
                    var slot = Instantiate(m_RecipeTemplate, m_ListTransform);
                    slot.gameObject.SetActive(true);
                    slot.name = string.Format("Recipe Slot ({0})", item.Name);
                    slot.ShowRecipeForItem(item);
                    holder.Add(slot.gameObject);
                }
                // Categories without a single craftable item get no holder, so the tab filter
                // never sees them.
                if (holder.ObjectList.Count > 0)
                    m_RecipesByCategory.Add(holder);
            }
            RecipesGenerated.Send();
        }

        protected virtual void On_SelectedCategoryChanged()
        {
            // With no menu or no selected tab every group is shown; otherwise a group is shown
            // only if the selected CraftingCategory has a category of the holder's name.
            var selected = m_CraftingMenu != null ? m_CraftingMenu.SelectedCategory.Get() : null;
            foreach (var holder in m_RecipesByCategory)
                holder.SetActive(selected == null || selected.HasCategory(holder.Name));
        }
    }
}
