/*
 * Sprite-based tab group for the profile editor. The chosen button gets its entry from
 * SelectedSprites and every other button gets its entry from DeselectedSprites, both looked up by
 * the button's position in tabButtons. That same position is passed to profileScript.OnSexChanged.
 * Subscribe appends buttons and creates the list if it is null, so both sprite lists must cover
 * every index that is added.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayerProfile;
using UnityEngine.UI;
using System;

public class TabGroupProfile : MonoBehaviour, ITabGroup
{
    [SerializeField] private TweensManager tweensManager;
    [SerializeField] private List<Button> tabButtons;
    [SerializeField] private Button selectedTab;
    public List<Sprite> SelectedSprites;
    public List<Sprite> DeselectedSprites;

    [SerializeField] private ProfileEditorUi profileScript;

    public void OnTabSelected(Button button)
    {
        // All sprites are reset first, then the chosen one is set, so the order matters.
        // selectedTab is updated here, before the reset.
        selectedTab = button;
        ResetTabs();
        // A button missing from tabButtons gives -1, and the sprite lookup with -1 throws
        // ArgumentOutOfRangeException.
        int parameter = tabButtons.IndexOf(button);
        button.GetComponent<Image>().sprite = SelectedSprites[parameter];
        profileScript.OnSexChanged(parameter);
    }

    public void ResetTabs()
    {
        foreach (var tabButton in tabButtons)
        {
            if (selectedTab != null && tabButton == selectedTab)
            {
                continue;
            }
            int parameter = tabButtons.IndexOf(tabButton);
            tabButton.GetComponent<Image>().sprite = DeselectedSprites[parameter];

        }
    }

    public void Subscribe(Button button)
    {
        // The list may be null when buttons subscribe before it has been assigned.
        if (tabButtons == null)
        {
            tabButtons = new List<Button>();
        }
        tabButtons.Add(button);
    }
}
