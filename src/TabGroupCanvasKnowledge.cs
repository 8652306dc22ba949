/*
 * Runs the knowledge-base category tabs. Tab button i is paired by index with panelsToSwap[i],
 * changePanelNames[i] and categoryTitlesTranslations[i], so these lists must stay aligned and be
 * at least as long as tabButtons. A click goes through OnTabSelected, which asks changePanelGroup
 * to enable the named panel. EnablePanel and DisablePanel then show content, set the selected
 * sprite and update the title. Left and right switching wrap around and invoke the target button's
 * onClick, so they follow the same path as a click.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Evlemex.OccupyMars.UI.ChangePanel;
using Sirenix.OdinInspector;
using UltimateSurvivalMod;
using TMPro;

public class TabGroupCanvasKnowledge : MonoBehaviour
{
    [Header("Dynamic values previews")]
    [SerializeField] private Button selectedTab;
    [SerializeField] private int actualTabIndex;
    [SerializeField] private ChangePanel actualChangePanel;
    [SerializeField] private List<GameObject> panelsToSwap;
    [SerializeField] private List<string> changePanelNames;


    [Header("Lists")]
    [SerializeField] private List<Button> tabButtons = new List<Button>();
    [SerializeField] private List<KeyTranslation> categoryTitlesTranslations = new List<KeyTranslation>();


    [Header("Other references")]
    [SerializeField] protected Sprite imageSelected;
    [SerializeField] protected Sprite imageDeselected;
    [SerializeField] private TextMeshProUGUI categoryTitle;
    [SerializeField] private Translate categoryTitleTranslation;
    [SerializeField] private ChangePanel changePanel;
    [SerializeField] private ChangePanelGroup changePanelGroup;
    [SerializeField] private GameObject categoriesButtonsParent;


    void Start()
    {
        DisableAllPanelsOnStart();
    }

    /// <summary>
    /// Hides every panel paired with a tab, clears every tab's highlight, and hides the category
    /// buttons container.
    /// </summary>
    public void DisableAllPanelsOnStart()
    {
        for (var a = 0; a < tabButtons.Count; a++)
        {
            panelsToSwap[a].SetActive(false);
            tabButtons[a].GetComponent<Image>().sprite = imageDeselected;
        }

        categoriesButtonsParent.SetActive(false);
    }

    /// <summary>
    /// A button that is not in tabButtons gives index -1, and the lookup in changePanelNames then
    /// fails.
    /// </summary>
    public void OnTabSelected(Button button)
    {
        actualChangePanel = GameControllerSecond.MasterChangePanel;
        selectedTab = button;
        ResetTabs();
        actualTabIndex = tabButtons.IndexOf(button);
        changePanelGroup.EnableGroup(changePanelNames[actualTabIndex]);
    }

    /// <summary>
    /// Gives every tab except selectedTab the deselected sprite; when selectedTab is null, all tabs
    /// get it.
    /// </summary>
    public void ResetTabs()
    {
        for (int i = 0; i < tabButtons.Count; i++)
        {
            if (selectedTab == null || tabButtons[i] != selectedTab)
                tabButtons[i].GetComponent<Image>().sprite = imageDeselected;
        }
    }

    /// <summary>
    /// Wraps around: from index 0 it goes to the last tab. If no listed tab is selected, IndexOf
    /// returns -1, which becomes -2 and also wraps to the last tab.
    /// </summary>
    public void SwitchCategoryLeft()
    {
        var index = tabButtons.IndexOf(selectedTab);
        index--;
        if (index < 0)
        {
            index = tabButtons.Count - 1;
        }

        SwitchCategoryChangePanel(index);
    }

    /// <summary>
    /// Wraps from the last tab to the first; with no listed tab selected, -1 + 1 selects the first
    /// tab.
    /// </summary>
    public void SwitchCategoryRight()
    {
        var index = tabButtons.IndexOf(selectedTab);
        index++;
        if (index > tabButtons.Count - 1)
        {
            index = 0;
        }

        SwitchCategoryChangePanel(index);
    }

    /// <summary>
    /// Selects by index directly, without invoking the button's onClick handlers.
    /// </summary>
    public void SwitchCategory(int index)
    {
        ResetTabs();
        OnTabSelected(tabButtons[index]);
    }

    public void SwitchCategoryChangePanel(int index)
    {
        ResetTabs();
        tabButtons[index].onClick.Invoke();
    }

    /// <summary>
    /// selectedTab is set before ResetTabs, so the tab just highlighted keeps its selected sprite.
    /// </summary>
    public void EnablePanel(int index)
    {
        actualTabIndex = index;
        tabButtons[index].GetComponent<Image>().sprite = imageSelected;
        panelsToSwap[index].SetActive(true);
        categoryTitleTranslation.translation = categoryTitlesTranslations[index];
        categoryTitleTranslation.Refresh();

        selectedTab = tabButtons[actualTabIndex];
        ResetTabs();

        actualChangePanel = GameControllerSecond.MasterChangePanel;
    }

    public void DisablePanel(int index)
    {
        panelsToSwap[index].SetActive(false);
    }

    /// <summary>
    /// Showing the container also resets the title to the knowledge-base heading.
    /// </summary>
    public void EnableCategoriesParent(bool isOn)
    {
        actualChangePanel = GameControllerSecond.MasterChangePanel;
        if (isOn)
        {
            categoryTitleTranslation.translation = KeyTranslation.KnowledgeBase;
            categoryTitleTranslation.Refresh();
        }
        categoriesButtonsParent.SetActive(isOn);
    }
}
