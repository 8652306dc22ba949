/*
 * Switches between option pages. A tab's index selects the matching entry in objectsToSwap,
 * tabButtonTexts, tabsUnderlines and firstSelected, so these lists must line up with tabButtons.
 * Selecting a tab shows only its page and animates its underline and text. It then either turns
 * the input mapper on, when the index equals mapperIndex, or focuses the page's first selectable
 * and points the up navigation of the accept and default buttons at it. Start sets every tab text
 * to the default colour and opens the first tab. Left and right switching wraps around the list.
 */
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class TabGroupOptions : MonoBehaviour
{
    [SerializeField] private TweensManager tweensManager;
    [SerializeField] private List<TabButtonOptions> tabButtons;
    [SerializeField] private List<GameObject> objectsToSwap;
    [SerializeField] private List<TMPro.TextMeshProUGUI> tabButtonTexts;
    [SerializeField] private List<GameObject> tabsUnderlines;
    [SerializeField] private List<Selectable> firstSelected;
    [SerializeField] private float onReturnWaitDuration;
    [SerializeField] private MainMenuOptions options;
    [SerializeField] private bool isMapperOn;
    [SerializeField] private int mapperIndex;
    [SerializeField] private ChangePanel changePanel;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button defaultButton;
    private TabButtonOptions selectedTab;

    /// <summary>
    /// Index of the page currently shown; OnTabSelected sets it and SetFirstSelectedForActualTab
    /// may reset it to 0.
    /// </summary>
    [SerializeField] private int actualTabIndex;

   

    private void Start()
    {
        foreach (var btnText in tabButtonTexts)
        {
            tweensManager.changeDefaultColor(btnText);
        }

        OnTabSelected(tabButtons[0]);


    }
    public void OnTabSelected(TabButtonOptions button)
    {
        // The flag is cleared on every selection and set again only when the loop reaches the
        // mapper page, so it always describes the current tab.
        isMapperOn = false;
        selectedTab = button;
        ResetTabs();
        // ResetTabs above ran while actualTabIndex still held the previous tab's index; it is
        // updated only here.
        actualTabIndex = tabButtons.IndexOf(button);

        for (int i = 0; i < objectsToSwap.Count; i++)
        {
            if (i == actualTabIndex)
            {
                objectsToSwap[i].SetActive(true);

                // The mapper page gets no focus from firstSelected; the branch below calls
                // options.OnMapperTurnOn instead.
                if (i == mapperIndex)
                {
                    isMapperOn = true;
                }
                else
                {
                    changePanel.setSelected(firstSelected[i].gameObject);
                }
            }
            else
            {
                objectsToSwap[i].SetActive(false);
            }
        }

        // A null entry in tabsUnderlines means that tab has no underline to animate.
        if (tabsUnderlines[actualTabIndex] != null)
        {
            tweensManager.underlineOnSelected(tabsUnderlines[actualTabIndex]);
        }

        tweensManager.changeTextColor(tabButtonTexts[actualTabIndex]);

        // The accept and default buttons are rewired only for non-mapper pages.
        if (isMapperOn)
        {
            options.OnMapperTurnOn();
        }
        else
        {
            SetUpNavigationAcceptButton(actualTabIndex);
            options.OnMapperTurnOff();
        }
    }

    public void ResetTabs()
    {
        for (int i = 0; i < tabButtons.Count; i++)
        {
            // The tab just chosen is skipped so its new highlight is not undone.
            if ((selectedTab != null) && (tabButtons[i] == selectedTab)) continue;

            if (tabsUnderlines[i] != null)
            {
                tweensManager.underlineOnDeseleted(tabsUnderlines[i]);
            }

            tweensManager.changeDefaultColor(tabButtonTexts[actualTabIndex]);
        }
    }

    public void SetUpNavigationAcceptButton(int i)
    {
        // Both buttons navigate up to the current page's first selectable.
        acceptButton.SetNavigationUp(firstSelected[i]);
        defaultButton.SetNavigationUp(firstSelected[i]);
    }

    public void SetFirstSelectedForActualTab()
    {

        // An index past the end of firstSelected falls back to 0; with 3 entries, an index of 5
        // becomes 0.
        if (actualTabIndex > (firstSelected.Count - 1))
        {
            actualTabIndex = 0;
        }

        changePanel.setSelected(firstSelected[actualTabIndex].gameObject);
    }

    public void SwitchCategoryLeft()
    {
        // With 4 tabs, index 0 wraps to 3. A null selectedTab gives -1, which also wraps to the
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
        int index = tabButtons.IndexOf(selectedTab);

        // With 4 tabs, index 3 wraps to 0.
        index++;
        if (index > tabButtons.Count - 1)
        {
            index = 0;
        }

        SwitchCategory(index);
    }

    public void SwitchCategory(int index)
    {
        ResetTabs();
        OnTabSelected(tabButtons[index]);
    }
    public void onBackSelectButton(TabButtonOptions button)
    {
        StartCoroutine(onBacktoMenuCoroutine(button));
    }

    private IEnumerator onBacktoMenuCoroutine(TabButtonOptions button)
    {

        // Realtime waiting still finishes while Time.timeScale is 0, unlike the scaled-time
        // WaitForSeconds.
        yield return new WaitForSecondsRealtime(onReturnWaitDuration);
        OnTabSelected(button);

    }




}
