/*
 * Holds the ordered category list and routes each TechBoard to every category whose enum matches
 * its BoardCategory. Clicking a board fills the info panel with its title, description and the
 * watermark at the matching category's index, then decides after a short delay whether the
 * description scrolls. Explicit up/down navigation is rebuilt so focus runs through headers and,
 * for an open category, its board buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class TechBoardsController : MonoBehaviour
{
    [SerializeField]
    List<TechBoardCategory> techBoardCategories;

    /// <summary>
    /// Matched to techBoardCategories by index, so both lists need the same order.
    /// </summary>
    [SerializeField]
    List<Sprite> categoriesWatermarks;

    [Header("Tech Info Panel references")]
    [SerializeField]
    TextMeshProUGUI titleText;
    [SerializeField]
    TextMeshProUGUI descriptionText;
    [SerializeField]
    Image watermarkImage;

    [SerializeField]
    TechBoard publicTestingBoard;
    [SerializeField]
    ScrollRect descriptionInfoscrollRect;

    /// <summary>
    /// Same as CreateTechBoard for the serialized test board, without the navigation refresh.
    /// </summary>
    public void Test()
    {
        CloseAllCategories();
        foreach (var techBoardCategory in techBoardCategories)
        {
            if (techBoardCategory.category == publicTestingBoard.BoardCategory)
            {
                techBoardCategory.CreateTechBoard(publicTestingBoard);
            }
        }
    }

    /// <summary>
    /// Unlike CreateTechBoard, this leaves other categories' open state and navigation as they are.
    /// </summary>
    public void AddTechnology(TechBoard techBoard)
    {
        foreach (var techBoardCategory in techBoardCategories)
        {
            if (techBoardCategory.category == techBoard.BoardCategory)
            {
                techBoardCategory.CreateTechBoard(techBoard);
            }
        }
    }

    public void CreateTechBoard(TechBoard techBoard)
    {
        CloseAllCategories();
        foreach (var techBoardCategory in techBoardCategories)
        {
            if (techBoardCategory.category == techBoard.BoardCategory)
            {
                techBoardCategory.CreateTechBoard(techBoard);
                RefreshButtonsNavigation(techBoardCategory);
            }
        }
    }

    /// <summary>
    /// Navigation is rebuilt after each category closes, so the last pass sees every category
    /// closed.
    /// </summary>
    public void CloseAllCategories()
    {
        foreach (var techCategory in techBoardCategories)
        {
            techCategory.CloseCategories();
            RefreshCategoryButtonsNavigation();
        }
    }

    /// <summary>
    /// The watermark comes from the first category with a matching enum; with no match the previous
    /// sprite stays.
    /// </summary>
    public void OnClickSetTechBoardInfo(TechBoardButton techBoardButton)
    {
        titleText.text = Language.Get(techBoardButton.TechBoardRoot.BoardTitle);
        descriptionText.text = Language.Get(techBoardButton.TechBoardRoot.BoardDescription);
        foreach (var category in techBoardCategories)
        {
            if (category.category == techBoardButton.TechBoardRoot.BoardCategory)
            {
                int index = techBoardCategories.IndexOf(category);
                watermarkImage.sprite = categoriesWatermarks[index];
                break;
            }
        }
        CheckIfScrollIsNeeded();
    }

    Coroutine corScroll;
    /// <summary>
    /// Any pending check is stopped so only the latest one runs. No check starts while the scroll
    /// rect's own GameObject is inactive.
    /// </summary>
    public void CheckIfScrollIsNeeded()
    {
        if (corScroll != null)
        {
            DataManager.Instance.StopCoroutine(corScroll);
        }
        if (descriptionInfoscrollRect.gameObject.activeSelf)
        { 
            corScroll = DataManager.Instance.StartCoroutine(CheckIfScrollIsNeededCoroutine());
        }
    }

    /// <summary>
    /// After 0.05 s of real time, vertical scrolling is enabled only when the content is at least
    /// as tall as the viewport. For example, content 300 high in a 400 viewport disables it.
    /// </summary>
    IEnumerator CheckIfScrollIsNeededCoroutine()
    {
        yield return new WaitForSecondsRealtime(.05f);
        corScroll = null;
        if (descriptionInfoscrollRect.content.rect.height < descriptionInfoscrollRect.viewport.rect.height)
        {
            descriptionInfoscrollRect.vertical = false;
        }
        else
        {
            descriptionInfoscrollRect.vertical = true;
        }
    }

    #region NavigationSetup

    /// <summary>
    /// Categories are compared by enum value: every non-matching category is closed and the given
    /// one is opened.
    /// </summary>
    public void OpenOnlyThisCategory(TechBoardCategory onlyOpenCategory)
    {
        foreach (var techBoardCategory in techBoardCategories)
        {
            if (techBoardCategory.category != onlyOpenCategory.category)
            {
                techBoardCategory.CloseCategories();
            }
            else
            {
                onlyOpenCategory.OpenCategories();
            }
        }
    }

    /// <summary>
    /// An open header with buttons leads down to its first board button and up to the previous
    /// header, or null for the first. A closed or empty header leads down to the next header, or
    /// null for the last. Its up link goes to the previous category's last button when that
    /// category is open, otherwise to the previous header. For example, with three categories and
    /// the middle one open with two buttons, the third header goes up to that second button.
    /// </summary>
    public void RefreshCategoryButtonsNavigation()
    {
        for (int i = 0; i < techBoardCategories.Count; i++)
        {
            if (techBoardCategories[i].IsCategoryButtonOpen && techBoardCategories[i].TechBoardsButtons.Count != 0) //Categories and some Buttons are open
            {
                if (i == 0)
                {
                    UltimateSurvival.Extensions.SetNavigationUp(techBoardCategories[i].CategoryHeader, null);
                    UltimateSurvival.Extensions.SetNavigationDown(techBoardCategories[i].CategoryHeader, techBoardCategories[i].TechBoardsButtons[0]);
                }
                else if (i == techBoardCategories.Count - 1)
                {
                    UltimateSurvival.Extensions.SetNavigationDown(techBoardCategories[i].CategoryHeader, techBoardCategories[i].TechBoardsButtons[0]);
                    UltimateSurvival.Extensions.SetNavigationUp(techBoardCategories[i].CategoryHeader, techBoardCategories[i - 1].CategoryHeader);
                }
                else
                {
                    UltimateSurvival.Extensions.SetNavigationUp(techBoardCategories[i].CategoryHeader, techBoardCategories[i - 1].CategoryHeader);
                    UltimateSurvival.Extensions.SetNavigationDown(techBoardCategories[i].CategoryHeader, techBoardCategories[i].TechBoardsButtons[0]);
                }
            }
            else if (!techBoardCategories[i].IsCategoryButtonOpen || techBoardCategories[i].TechBoardsButtons.Count == 0) //Categories are closed
            {
                if (i == 0)
                {
                    UltimateSurvival.Extensions.SetNavigationDown(techBoardCategories[i].CategoryHeader, techBoardCategories[i + 1].CategoryHeader);
                    UltimateSurvival.Extensions.SetNavigationUp(techBoardCategories[i].CategoryHeader, null);
                }
                else if (techBoardCategories[i - 1].IsCategoryButtonOpen && techBoardCategories[i - 1].TechBoards.Count != 0) //Overbutton is open (TechboardButton)
                {
                    UltimateSurvival.Extensions.SetNavigationUp(techBoardCategories[i].CategoryHeader, techBoardCategories[i - 1].TechBoardsButtons[techBoardCategories[i - 1].TechBoardsButtons.Count - 1]);
                    if (i == techBoardCategories.Count - 1)
                    {
                        UltimateSurvival.Extensions.SetNavigationDown(techBoardCategories[i].CategoryHeader, null);
                    }
                    else
                    {
                        UltimateSurvival.Extensions.SetNavigationDown(techBoardCategories[i].CategoryHeader, techBoardCategories[i + 1].CategoryHeader);
                    }
                }
                else if (!techBoardCategories[i - 1].IsCategoryButtonOpen || techBoardCategories[i - 1].TechBoardsButtons.Count == 0) //OverButton is closed (categoryNavigation)
                {
                    if (i == techBoardCategories.Count - 1)
                    {
                        UltimateSurvival.Extensions.SetNavigationUp(techBoardCategories[i].CategoryHeader, techBoardCategories[i - 1].CategoryHeader);
                        UltimateSurvival.Extensions.SetNavigationDown(techBoardCategories[i].CategoryHeader, null);
                    }
                    else
                    {
                        UltimateSurvival.Extensions.SetNavigationUp(techBoardCategories[i].CategoryHeader, techBoardCategories[i - 1].CategoryHeader);
                        UltimateSurvival.Extensions.SetNavigationDown(techBoardCategories[i].CategoryHeader, techBoardCategories[i + 1].CategoryHeader);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chains one category's buttons. The first goes up to its header, and the last goes down to
    /// the next header, or to null for the last category. For example, three buttons in the final
    /// category link b0 up to the header, b1 between b0 and b2, and b2 down to null. A single
    /// button links up to its header and down to the next header.
    /// </summary>
    public void RefreshButtonsNavigation(TechBoardCategory currentlyOpenCategory)
    {
        int categoryIndex = techBoardCategories.IndexOf(currentlyOpenCategory);
        if (currentlyOpenCategory.TechBoardsButtons.Count != 0)
        {
            for (int i = 0; i < currentlyOpenCategory.TechBoardsButtons.Count; i++)
            {
                if (i == currentlyOpenCategory.TechBoardsButtons.Count - 1)
                {
                    if (categoryIndex == techBoardCategories.Count - 1)
                    {
                        UltimateSurvival.Extensions.SetNavigationDown(currentlyOpenCategory.TechBoardsButtons[i], null);
                    }
                    else
                    {
                        UltimateSurvival.Extensions.SetNavigationDown(currentlyOpenCategory.TechBoardsButtons[i], techBoardCategories[categoryIndex + 1].CategoryHeader);
                    }

                    if (currentlyOpenCategory.TechBoardsButtons.Count == 1)
                    {
                        UltimateSurvival.Extensions.SetNavigationUp(currentlyOpenCategory.TechBoardsButtons[i], currentlyOpenCategory.CategoryHeader);
                    }
                    else
                    {
                        UltimateSurvival.Extensions.SetNavigationUp(currentlyOpenCategory.TechBoardsButtons[i], currentlyOpenCategory.TechBoardsButtons[i - 1]);
                    }
                }
                else if (i == 0)
                {
                    UltimateSurvival.Extensions.SetNavigationUp(currentlyOpenCategory.TechBoardsButtons[i], currentlyOpenCategory.CategoryHeader);
                    UltimateSurvival.Extensions.SetNavigationDown(currentlyOpenCategory.TechBoardsButtons[i], currentlyOpenCategory.TechBoardsButtons[i + 1]);
                }
                else
                {
                    UltimateSurvival.Extensions.SetNavigationDown(currentlyOpenCategory.TechBoardsButtons[i], currentlyOpenCategory.TechBoardsButtons[i + 1]);
                    UltimateSurvival.Extensions.SetNavigationUp(currentlyOpenCategory.TechBoardsButtons[i], currentlyOpenCategory.TechBoardsButtons[i - 1]);
                }
            }
        }
    }
    #endregion
}
