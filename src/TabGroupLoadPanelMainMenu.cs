/*
 * Runs a row of tab buttons on a load panel. Selecting a tab resets the look of the other tabs and
 * animates the chosen tab's underline and text colour through tweensManager. It then gives focus
 * to the first active child of savesPanel and tells saveLoadMainMenuPanel which category to show,
 * as a one-based number. Left and right switching wraps around the list, and onBackSelectButton
 * reselects a tab after a delay. selectedTab is the shared state: ResetTabs skips it, and the
 * switch methods find the neighbouring tab from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.UI.ChangePanel;

public class TabGroupLoadPanelMainMenu : MonoBehaviour
{
    [SerializeField] protected TweensManager tweensManager;
    [SerializeField] protected List<TabButtonLoadPanel> tabButtons;
    protected TabButtonLoadPanel selectedTab;

    [SerializeField] private SaveLoadMainMenuPanel saveLoadMainMenuPanel;
    [SerializeField] private float onReturnWaitDuration;

    [SerializeField] protected Transform savesPanel;

    [SerializeField] protected ChangePanel changePanel;

    public virtual void OnTabSelected(TabButtonLoadPanel button)
    {
        selectedTab = button;
        ResetTabs();
        // IndexOf returns -1 for a button that is not in tabButtons, so OnCategoryChange would
        // then receive 0.
        var tmpIndex = tabButtons.IndexOf(selectedTab);


        // The underline is child 0 when that child has an Image; otherwise it is child 1, so
        // buttons without an Image on child 0 need a second child.
        if (button.transform.GetChild(0).GetComponent<Image>() != null)
        {
            tweensManager.underlineOnSelected(button.transform.GetChild(0).gameObject);
        }
        else
        {
            tweensManager.underlineOnSelected(button.transform.GetChild(1).gameObject);
        }
        tweensManager.changeTextColor(button.transform.GetComponentInChildren<TMPro.TextMeshProUGUI>());

        // If no child of savesPanel is active, focus is left where it was.
        if (GetFirstActiveObject() != null)
        {
            changePanel.setSelected(GetFirstActiveObject().gameObject);
        }


        // Categories are one-based: the first tab (index 0) sends 1, and the third sends 3.
        saveLoadMainMenuPanel.OnCategoryChange(tmpIndex + 1);

    }


    public void ResetTabs()
    {
        foreach (var tabButton in tabButtons)
        {
            // OnTabSelected sets selectedTab before calling this, so the new tab keeps its
            // highlight and only the others are reset.
            if (selectedTab!= null&& tabButton == selectedTab)
            {
                continue;
            }
            if (tabButton.transform.GetChild(0).GetComponent<Image>() != null)
            {
                tweensManager.underlineOnDeseleted(tabButton.transform.GetChild(0).gameObject);
            }
            else
            {
                tweensManager.underlineOnDeseleted(tabButton.transform.GetChild(1).gameObject);
            }
            tweensManager.changeDefaultColor(tabButton.transform.GetComponentInChildren<TMPro.TextMeshProUGUI>());

        }
    }

    public void SwitchCategoryLeft()
    {
        // With 3 tabs, index 0 becomes -1 and wraps to 2. If selectedTab is null, IndexOf gives
        // -1, which becomes -2 and also wraps to the last tab.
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
        int index = tabButtons.IndexOf(selectedTab);

        // With 3 tabs, index 2 becomes 3 and wraps to 0. A null selectedTab gives -1, which
        // becomes 0, the first tab.
        index++;
        if (index > tabButtons.Count - 1)
        {
            index = 0;
        }

        SwitchCategory(index);
    }

    public void SwitchCategory(int index)
    {
        // This reset runs while selectedTab still points at the old tab, so the old tab is skipped
        // here and cleared by the reset inside OnTabSelected.
        ResetTabs();
        OnTabSelected(tabButtons[index]);
    }

    public void onBackSelectButton(TabButtonLoadPanel button)
    {
        StartCoroutine(onBacktoMenuCoroutine(button));
    }

    private IEnumerator onBacktoMenuCoroutine(TabButtonLoadPanel button)
    {

        // WaitForSeconds counts scaled time, so the reselect does not happen while Time.timeScale
        // is 0.
        yield return new WaitForSeconds(onReturnWaitDuration);
        OnTabSelected(button);

    }

    /// <summary>
    /// Scans the direct children of savesPanel in order and returns the first active one, or null.
    /// The loop bound is the number of direct children of savesPanel.
    /// </summary>
    public virtual GameObject GetFirstActiveObject()
    {
        GameObject resultObject = null;

        for (int i = 0, length = savesPanel.childCount; i < length; i++)
        {
            if (savesPanel.transform.GetChild(i).gameObject.activeSelf)
            {
                resultObject = savesPanel.transform.GetChild(i).gameObject;
                return resultObject;
            }
        }
        return resultObject;
    }
}
