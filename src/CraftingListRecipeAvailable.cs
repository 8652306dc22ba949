/*
 * Builds the recipe slot list from the inventory database, greying out recipes the player does not
 * yet know. It shows only the slots that belong to the selected crafting category and sizes the
 * viewport to the number of slots. It also wires grid navigation between slots and the search
 * field. GenerateRecipes destroys the previous slots before rebuilding, and CreateNavigation uses
 * slot indexes. searchRecipes and CreateNavigationSearch then work on whichever slots are
 * currently active.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;

public class CraftingListRecipeAvailable : CraftingList
{
    /// <summary>
    /// Holders created by the last GenerateRecipes call. The next call removes them from the
    /// category map and destroys their slot objects.
    /// </summary>
    [HideInInspector] public List<ObjectHolder> oldRecipes = new List<ObjectHolder>();
    public int itemInRowToNavigation = 3;
    public int viewportMaxRow = 8;
    /// <summary>
    /// Column count, used both for viewport row counting and for navigation neighbours.
    /// </summary>
    public int viewportItemInRow = 3;
    private List<RecipeSlot> recipeSlots = new List<RecipeSlot>();
    private List<GameObject> objectList = new List<GameObject>();

    public CraftingQueueCustomDevice caftingQueue;
    public bool viewportChange;
    public RectTransform viewport;
    public float maxViewPortHeight;
    public float viewPortStartPosY;

    [SerializeField] Color inactiveColor;
    [SerializeField] Color normalColor;
    [SerializeField] ChangePanel changePanel;
    [SerializeField] TMP_InputField searchInput;
    private string lastSearchingString = "";

    protected override void Start()
    {
        // nastavi se pozice v pripade, ze je pouzit currency manager
        Vector2 td = m_ListTransform.anchoredPosition;
        td.y = 0.0f;
        m_ListTransform.anchoredPosition = td;
    }

    public override void GenerateRecipes()
    {
        // Clears the previous generation, so calling GenerateRecipes again does not stack
        // duplicate slots.
        foreach (ObjectHolder holder in oldRecipes)
        {
            m_RecipesByCategory.Remove(holder);
            foreach (GameObject v in holder.ObjectList)
            {
                Destroy(v);
            }
        }

        oldRecipes.Clear();

        recipeSlots.Clear();

        var database = InventoryController.Instance.Database;
        // The template is active while cloning so the clones start active, and it is hidden again
        // before RecipesGenerated is sent.
        m_RecipeTemplate.gameObject.SetActive(true);
        int counter = 0;

        objectList.Clear();
        // A single holder wraps the reused objectList, so every created slot ends up under this
        // one entry in m_RecipesByCategory.
        ObjectHolder recipeHolder = new ObjectHolder("Printer3D", objectList);
        m_RecipesByCategory.Add(recipeHolder);

        int numRecipes = 0;

        foreach (ItemCategory category in database.Categories)
        {
            bool createThisCategory = false;
            // A database category is built when any menu category lists its name, or when any of
            // its items is flagged ShowInBluePrintCategory. The item check sits inside the menu
            // loop, so it only runs if the menu has at least one category.
            foreach (CraftingCategory cat in m_CraftingMenu.m_Categories)
            {
                foreach (string carftCategory in cat.m_CorrespondingCategories)
                {
                    if (carftCategory == category.Name)
                    {
                        createThisCategory = true;
                        break;
                    }
                }

                if (createThisCategory) break;

                foreach (ItemData item in category.Items)
                {
                    if (item.ShowInBluePrintCategory)
                    {
                        createThisCategory = true;
                        break;
                    }
                }
            }


            if (createThisCategory)
            {
                foreach (ItemData item in category.Items)
                {
                    if (item.IsCraftable)
                    {
                        InventoryRecipe recipe = item.Recipe;
                        RecipeSlot slot = Instantiate(m_RecipeTemplate.gameObject, m_ListTransform.position, m_ListTransform.rotation, m_ListTransform).GetComponent<RecipeSlot>();
                        slot.name = string.Format("Recipe Slot ({0})", item.Name);
                        slot.ShowRecipeForItem(item);

                        // Unknown recipes are still created and counted; they only get the
                        // inactive colour.
                        if (InventoryController.Instance.recipeInventory.Contains(item.Name))
                        {
                            slot.SetActive(normalColor);
                        }
                        else
                        {
                            slot.SetInactive(inactiveColor);
                        }

                        objectList.Add(slot.gameObject);
                        numRecipes++;


                        counter++;

                        recipeSlots.Add(slot);
                    }
                }

                // recipeHolder is added once per built category, so oldRecipes can hold it more than
                // once.
                oldRecipes.Add(recipeHolder);
            }
        }

        if (viewportChange)
        {
            // Counts every craftable slot, hidden or not. Example: 10 slots with 3 per row gives
            // ceil(3.33) = 4 rows.
            int numOfRowCounts = Mathf.CeilToInt(counter / (float)viewportItemInRow);

            if (numOfRowCounts >= viewportMaxRow)
            {
                viewport.sizeDelta = new Vector3(viewport.rect.width, maxViewPortHeight);
                viewport.anchoredPosition = new Vector2(viewport.anchoredPosition.x, viewPortStartPosY);
            }
            else
            {
                // Height is one row height times the row count, and the viewport is shifted by
                // half the unused rows. Example: max height 800 over 8 rows gives 100 per row, so
                // 4 rows give height 400 and Y equal to the start plus 200.
                viewport.sizeDelta = new Vector3(viewport.rect.width, (maxViewPortHeight / viewportMaxRow) * numOfRowCounts);
                viewport.anchoredPosition = new Vector2(viewport.anchoredPosition.x, viewPortStartPosY + ((maxViewPortHeight / viewportMaxRow) * (viewportMaxRow - numOfRowCounts) / 2));
            }
        }

        CraftingCategory actualSelectedCat = m_CraftingMenu.SelectedCategory.Get();

        if (actualSelectedCat != null)
        {
            bool isBlueprintCategory = actualSelectedCat.IsBlueprintCategory();



            foreach (RecipeSlot slot in recipeSlots)
            {
                // A blueprint-flagged item is shown only in a blueprint category. Any other item
                // is shown only when its category matches the selected one.
                if ((actualSelectedCat.HasCategory(slot.Result.Category) && !slot.Result.ShowInBluePrintCategory)
                    || (slot.Result.ShowInBluePrintCategory && isBlueprintCategory))
                {
                    slot.gameObject.SetActive(true);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }
        }

        CreateNavigation();

        // Focus memory goes to the first slot by index, even if that slot is hidden.
        if (recipeSlots.Count > 0)
            changePanel.SetLastSelected(recipeSlots[0].gameObject);

        m_RecipeTemplate.gameObject.SetActive(false);
        RecipesGenerated.Send();
    }

    /// <summary>
    /// Set the left right up and down navigation for the recipes list
    /// </summary>
    private void CreateNavigation()
    {
        // Grid by list index, including hidden slots. With 3 per row, slot 4 gets up 1, down 7,
        // left 3 and right 5. Slot 3 has no left and slot 5 has no right, and first-row slots
        // point up to the search field.
        for (int i = 0; i < recipeSlots.Count; i++)
        {
            Selectable up = searchInput, right = null, down = null, left = null;

            if (i - viewportItemInRow >= 0)
            {
                up = recipeSlots[i - viewportItemInRow];
            }
            if (i + viewportItemInRow < recipeSlots.Count)
            {
                down = recipeSlots[i + viewportItemInRow];
            }
            if (i % viewportItemInRow != 0)
            {
                left = recipeSlots[i - 1];
            }
            if ((i % viewportItemInRow != (viewportItemInRow - 1)) && (i + 1 < recipeSlots.Count))
            {
                right = recipeSlots[i + 1];
            }

            recipeSlots[i].SetNavigationFull(up, right, down, left);
        }
    }



    /// <summary>
    /// Set the left right up and down navigation for the recipes list
    /// </summary>
    public void CreateNavigationSearch()
    {
        // searchedPos is a slot's position among the visible slots only. Columns and up or down
        // neighbours are counted over visible slots.
        int searchedPos = 0;
        Selectable first = null;

        for (int i = 0; i < recipeSlots.Count; i++)
        {
            if (recipeSlots[i].gameObject.activeSelf)
            {
                if (searchedPos==0)
                {
                    first = recipeSlots[i];
                }

                Selectable up = searchInput, right = null, down = null, left = null;
                int searchCounter = 0;
                // Up is the slot reached by counting viewportItemInRow visible slots backwards.
                // Example: with visible indexes 0, 2, 5 and 6 and 3 per row, slot 6 counts back
                // through 5, 2 and 0, so its up is 0.
                for (int j = i - 1; j >= 0; j--)
                {
                    if (recipeSlots[j].gameObject.activeSelf)
                    {
                        searchCounter++;

                        if (searchCounter == viewportItemInRow)
                        {
                            up = recipeSlots[j];
                            break;
                        }
                    }
                }

                searchCounter = 0;

                for (int j = i + 1; j < recipeSlots.Count; j++)
                {
                    if (recipeSlots[j].gameObject.activeSelf)
                    {
                        searchCounter++;

                        if (searchCounter == viewportItemInRow)
                        {
                            down = recipeSlots[j];
                            break;
                        }
                    }
                }
                
                // Column check uses the visible position. In the example above, slot 6 is at
                // visible position 3 (column 0), so it gets no left and its right is the next
                // visible slot.
                if (searchedPos % viewportItemInRow != 0)
                {
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (recipeSlots[j].gameObject.activeSelf)
                        {
                            left = recipeSlots[j];
                            break;
                        }
                    }
                }

                if ((searchedPos % viewportItemInRow != (viewportItemInRow - 1)))
                {
                    for (int j = i + 1; j < recipeSlots.Count; j++)
                    {
                        if (recipeSlots[j].gameObject.activeSelf)
                        {
                            right = recipeSlots[j];
                            break;
                        }
                    }
                }

                recipeSlots[i].SetNavigationFull(up, right, down, left);

                searchedPos++;
            }
        }

        // With no visible slot, focus falls back to the search field.
        if (first)
            changePanel.SetLastSelected(first.gameObject);
        else
            changePanel.SetLastSelected(searchInput.gameObject);
    }

    public void searchRecipes(string searchingString)
    {
        string charCatchScroll = "\n";

        CraftingCategory actualCat = m_CraftingMenu.SelectedCategory.Get();

        // Queries of two characters or fewer restore the category filter instead of searching.
        if (searchingString.Length > 2)
        {
            // A longer query can only narrow the list, so this pass only hides active slots whose
            // name does not contain it. Names are lower-cased and line breaks become spaces, so
            // wrapped names still match. Child 0 is skipped.
            if (searchingString.Length > lastSearchingString.Length)
            {
                for (int i = 1; i < m_ListTransform.childCount; i++)
                {
                    RecipeSlot recipeSlot = m_ListTransform.GetChild(i).GetComponent<RecipeSlot>();

                    if (recipeSlot.gameObject.activeSelf
                        && !recipeSlot.m_RecipeName.text.ToLower().Replace(charCatchScroll, " ").Contains(searchingString.ToLower()))
                    {
                        m_ListTransform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }

            for (int i = 1; i < m_ListTransform.childCount; i++)
            {
                if (i >= recipeSlots.Count)
                    break;

                // Shows hidden slots that match the query and belong to the selected category.
                // This applies only where child i is the same object as recipeSlots[i].
                if (m_ListTransform.GetChild(i).gameObject == recipeSlots[i].gameObject
                    && actualCat.HasCategory(recipeSlots[i].Result.Category))
                {
                    RecipeSlot actualSlot = m_ListTransform.GetChild(i).GetComponent<RecipeSlot>();

                    if (!actualSlot.gameObject.activeSelf
                        && actualSlot.m_RecipeName.text.ToLower().Replace(charCatchScroll, " ").Contains(searchingString.ToLower()))
                    {
                        m_ListTransform.GetChild(i).gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            //resetne se na aktualni kategorii
            for (int i = 1; i < m_ListTransform.childCount; i++)
            {
                if (i >= recipeSlots.Count)
                    break;

                // Same visibility rule as in GenerateRecipes.
                if ((actualCat.HasCategory(recipeSlots[i].Result.Category) && !recipeSlots[i].Result.ShowInBluePrintCategory)
                    || (recipeSlots[i].Result.ShowInBluePrintCategory && actualCat.IsBlueprintCategory()))
                {
                    recipeSlots[i].gameObject.gameObject.SetActive(true);
                }
                else
                {
                    recipeSlots[i].gameObject.gameObject.SetActive(false);
                }
            }
        }
    }

    public void resetSearch(TMP_InputField field)
    {
        field.text = "";
        // Both must be cleared together, because searchRecipes compares the new query's length
        // with lastSearchingString.
        lastSearchingString = "";
    }

    public void setCarret(TMP_InputField field)
    {
        var caret = field.GetComponentInChildren<TMP_SelectionCaret>().rectTransform;
        // Puts the caret at x = 12 now and again one frame later through carretEnumerator.
        caret.anchoredPosition3D = new Vector3(12, 0, 0);
        StartCoroutine(carretEnumerator(caret));
    }

    IEnumerator carretEnumerator(RectTransform rectTransf)
    {
        yield return null;
        rectTransf.anchoredPosition3D = new Vector3(12, 0, 0);
    }

}
