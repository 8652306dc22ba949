/*
 * A tab group that registers buttons, handles a selected tab and resets the tabs.
 */
using UnityEngine;
using UnityEngine.UI;

public interface ITabGroup
{
    void Subscribe(Button button);
    void OnTabSelected(Button button);
    void ResetTabs();
}
