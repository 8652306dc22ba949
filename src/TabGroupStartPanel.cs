/*
 * Start panel tabs. Each tab shows the panel at the same index in panelsToSwap, animates its
 * underline and text, and moves focus to the first active, interactable button in that panel; if
 * there is none, the tab button takes focus. Start opens the first tab. Left and right switching
 * wraps around the list and does nothing while changePanel is disabled. ResetTabs clears every tab
 * except selectedTab, which is why OnTabSelected assigns selectedTab before calling it.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TabGroupStartPanel : MonoBehaviour
{
    [SerializeField] private TweensManager tweensManager;
    [SerializeField] private List<TabButtonStartPanel> tabButtons;
    private TabButtonStartPanel selectedTab;

    [SerializeField] private List<GameObject> panelsToSwap;
    [SerializeField] ChangePanel changePanel;

    private void Start()
    {
        OnTabSelected(tabButtons[0]);
    }
    public void OnTabSelected(TabButtonStartPanel button)
    {
        selectedTab = button;
        ResetTabs();
        // A button not in the list gives -1, so every panel is hidden, and the index lookups
        // further down throw.
        var index = tabButtons.IndexOf(button);

        for (int i = 0; i < panelsToSwap.Count; i++)
        {
            if(i == index)
            {
                panelsToSwap[i].SetActive(true);
            }
            else
            {
                panelsToSwap[i].SetActive(false);
            }
        }

        // On selection, the underline is child 0 when that child has an Image; otherwise it is
        // child 1.
        if (button.transform.GetChild(0).GetComponent<Image>() != null)
        {
            tweensManager.underlineOnSelected(button.transform.GetChild(0).gameObject);
        }
        else
        {
            tweensManager.underlineOnSelected(button.transform.GetChild(1).gameObject);
        }
        tweensManager.changeTextColor(button.transform.GetComponentInChildren<TMPro.TextMeshProUGUI>());

        if (GetFirstActiveObject(index) == null)
        {
            changePanel.setSelected(tabButtons[index].gameObject);
        }
        else
        {
            changePanel.setSelected(GetFirstActiveObject(index));
        }
    }

    public void ResetTabs()
    {
        foreach (var tabButton in tabButtons)
        {
            if (selectedTab != null && tabButton == selectedTab)
            {
                continue;
            }

            // On deselection, the Underline reference is used when it is assigned; otherwise child
            // 0 is used, whatever components it has.
            if (tabButton.Underline != null)
            {
                tweensManager.underlineOnDeseleted(tabButton.Underline.gameObject);
            }
            else
            {
                tweensManager.underlineOnDeseleted(tabButton.transform.GetChild(0).gameObject);
            }
            tweensManager.changeDefaultColor(tabButton.transform.GetComponentInChildren<TMPro.TextMeshProUGUI>());
        }
    }

    public void SwitchCategoryLeft()
    {
        // While changePanel is disabled, switching by category is ignored.
        if(!changePanel.enabled)
        {
            return;
        }

        // With 3 tabs, index 0 wraps to 2. A null selectedTab gives -1, which also wraps to the
        // last tab.
        int index = tabButtons.IndexOf(selectedTab);

        index--;
        if (index < 0)
        {
            index = tabButtons.Count - 1;
        }

        SwitchCategory(index);
    }
    public void SwitchCategoryRight()
    {
        if (!changePanel.enabled)
        {
            return;
        }

        int index = tabButtons.IndexOf(selectedTab);

        // With 3 tabs, index 2 becomes 3 and wraps to 0.
        index++;

        if (index > tabButtons.Count - 1)
        {
            index = 0;
        }

        SwitchCategory(index);
    }

    public void SwitchCategory(int index)
    {
        // This reset skips the old selectedTab; the reset inside OnTabSelected then clears it once
        // the new tab is assigned.
        ResetTabs();
        OnTabSelected(tabButtons[index]);
    }

    /// <summary>
    /// Returns the first direct child that is active and has an interactable Button. Children
    /// without a Button are skipped.
    /// </summary>
    public GameObject GetFirstActiveObject(int index)
    {
        GameObject panel = panelsToSwap[index];

        GameObject resultObject = null;

        for (int i = 0, length = panel.transform.childCount; i < length; i++)
        {
            if (panel.transform.GetChild(i).gameObject.activeSelf && panel.transform.GetChild(i).GetComponent<Button>() != null && panel.transform.GetChild(i).GetComponent<Button>().interactable)
            {
                resultObject = panel.transform.GetChild(i).gameObject;
                return resultObject;
            }
        }
        return resultObject;
    }


}
