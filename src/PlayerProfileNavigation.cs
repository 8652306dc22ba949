/*
 * Keeps a list of profile panels and switches between them, with wraparound, from buttons or
 * left/right category input. Selecting a panel hides the other panels' backgrounds and flashes the
 * new one's background from full alpha to clear over one second. Start opens the first panel and
 * fits the panel anchors to the screen's aspect ratio.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerProfileNavigation : MonoBehaviour
{
    [SerializeField] private List<PlayerProfileCancelElement> panels = new List<PlayerProfileCancelElement>();
    [SerializeField] private PlayerProfileCancelElement selectedPanel;

    [Header("Panels references for aspect ratio update")]
    [SerializeField] public RectTransform charPanel;
    [SerializeField] public RectTransform facePanel;
    [SerializeField] public GameObject facialHair;
    [SerializeField] public VerticalLayoutGroup facePanelLayout;

    public PlayerProfileCancelElement SelectedPanel => selectedPanel;

    private void Start()
    {
        // Assumes the list has at least one panel.
        panels[0].MainButtonClick();
        ChangingPanelSizeAndPosForWideScreen();
    }

    public void OnSelectPanel(PlayerProfileCancelElement panel)
    {
        // Reset runs before selectedPanel is reassigned, so it skips the previously selected
        // panel, not the new one.
        Reset();
        selectedPanel = panel;
        FadingOut();
        selectedPanel.MainButtonClick();
    }

    public void Reset()
    {
        foreach (PlayerProfileCancelElement element in panels)
        {
            if (selectedPanel == null || element != selectedPanel)
            {
                // Ends any tweens on the element and forces its background hidden, so no fade
                // keeps running on a panel that is not selected.
                element.DOKill(true);
                DOTween.Kill(element, false);
                element.Background.alpha = 0;
            }
        }
    }

    [ContextMenu("Lewo")]
    public void SwitchCategoryLeft()
    {
        // IndexOf gives -1 when the selected panel is not in the list: here that becomes -2 and
        // wraps to the last panel, while the right-hand switch turns it into 0, the first panel.
        int index = panels.IndexOf(selectedPanel);
        index--;

        if (index < 0)
        {
            index = panels.Count - 1;
        }

        SwitchCategory(index);
        // Clears queue level 2 after the switch.
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);
    }

    [ContextMenu("Prawo")]
    public void SwitchCategoryRight()
    {
        int index = panels.IndexOf(selectedPanel);
        index++;

        if (index > panels.Count - 1)
        {
            index = 0;
        }

        SwitchCategory(index);
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);
    }

    public void SwitchCategory(int index)
    {
        OnSelectPanel(panels[index]);
    }

    public void FadingOut()
    {
        selectedPanel.Background.alpha = 1;
        selectedPanel.Background.DOFade(0, 1);
    }

    public void ChangingPanelSizeAndPosForWideScreen()
    {
        // For example, 3840x1080 gives 3.56 and takes the first branch, while 1920x1080 gives 1.78
        // and takes the second; a ratio of exactly 3 leaves the anchors as they were.
        float screenAspectRatio = (float)Screen.width / Screen.height;
        // The padding is reset to 44 first, so the 15 set for very wide screens does not persist
        // after the ratio or the facial hair state changes.
        facePanelLayout.padding.top = 44;
        facePanelLayout.padding.bottom = 44;
        if (screenAspectRatio > 3f)
        {
            charPanel.anchorMin = new Vector2(0f, 0f);
            facePanel.anchorMin = new Vector2(0f, 0f);

            if(facialHair.activeSelf)
            {
                facePanelLayout.padding.top = 15;
                facePanelLayout.padding.bottom = 15;
            }
        }
        else if (screenAspectRatio < 3f)
        {
            charPanel.anchorMin = new Vector2(0f, 0.3f);
            facePanel.anchorMin = new Vector2(0f, 0.3f);
        }
        // Zeroing offsetMin puts each panel's lower-left corner exactly on its anchor.
        charPanel.offsetMin = new Vector2(0f, 0f);
        facePanel.offsetMin = new Vector2(0f, 0f);
    }
}
