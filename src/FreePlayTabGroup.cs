/*
 * Colors a set of tab buttons using two states: the selected button, set by a click, and the
 * present button, set by navigation focus. Each change recolors the whole group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreePlayTabGroup : MonoBehaviour
{
    [SerializeField] private TweensManager tweensManager;
    [SerializeField] private List<FreePlayTabButton> tabButtons;
    /// <summary>
    /// The focused button. ResetTabs skips it so that the color set by OnTabSelected is not
    /// replaced.
    /// </summary>
    private FreePlayTabButton presentButton = null;
    private FreePlayTabButton selectedButton = null;

    [SerializeField] private Color selectedColor;
    [SerializeField] private Color deselectedColor;
    [SerializeField] private Color presentButtonColor;

    public void Subscribe(FreePlayTabButton button)
    {
        // The list is created on demand, so Subscribe works even if none was serialized.
        if (tabButtons == null)
        {
            tabButtons = new List<FreePlayTabButton>();
        }
        
        tabButtons.Add(button);
    }

    public void OnTabSelected(FreePlayTabButton button)
    {
        presentButton = button;
        ResetTabs();
        button.GetComponent<Image>().color = presentButtonColor;
    }
    
    public void OnClicked(FreePlayTabButton button)
    {
        selectedButton = button;
        ResetTabs();
        button.GetComponent<Image>().color = selectedColor;
    }

    /// <summary>
    /// Skips the present button, gives the selected button selectedColor and every other button
    /// deselectedColor.
    /// </summary>
    public void ResetTabs()
    {
        foreach (var b in tabButtons)
        {
            if(presentButton != null && b == presentButton) {continue;}
            
            if (selectedButton != null && b == selectedButton)
            {
                 b.GetComponent<Image>().color = selectedColor;
                 continue;
            }
            
            b.GetComponent<Image>().color = deselectedColor;
        }
    }

    /// <summary>
    /// Ignores both tracked states and deselects everything except choosenButton, which clears a
    /// focus highlight left on another tab.
    /// </summary>
    public void ResetTabsAfterDifficultyChosen(FreePlayTabButton choosenButton)
    {
        foreach (var b in tabButtons)
        {
            if(choosenButton != null && b == choosenButton) {continue;}
            
            b.GetComponent<Image>().color = deselectedColor;
        }
    }
}
