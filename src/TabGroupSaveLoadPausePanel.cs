/*
 * Tab group for the pause menu's save or load panel. OnEnable picks the initially selected tab
 * from the game mode, treating AfterIntro as campaign: tab 0 for campaign, tab 1 otherwise.
 * Selecting a tab updates its underline and text color, passes the category to the load or save
 * panel, and selects that panel's first active entry. In save mode, OnTabChange also runs
 * ManageSaveButton, so saving is enabled only on the tab that matches the current mode.
 */
using System;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

public class TabGroupSaveLoadPausePanel : TabGroupLoadPanelMainMenu
{
    [SerializeField] protected SaveLoadMode saveLoadMode;

    [SerializeField] private LoadGamePausePanel LoadGamePausePanel;
    [SerializeField] private SaveGamePausePanel SaveGamePausePanel;

    [SerializeField] private Button saveButton;
    [SerializeField] private TMPro.TMP_InputField saveButtonInputField;

    public event Action OnTabChange;

    private void OnEnable()
    {
        // The handler is subscribed only in save mode. OnDisable and OnDestroy remove it, which
        // does nothing when it was never added.
        if (saveLoadMode == SaveLoadMode.Save)
            OnTabChange += ManageSaveButton;

        GameMode mode;

        // AfterIntro overrides the stored mode.
        if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.AfterIntro))
            mode = GameMode.Campaign;
        else
            mode = DataManager.Instance.GetMode();

        if (mode == GameMode.Campaign)
            changePanel.firstSelected = tabButtons[0].gameObject;
        else
            changePanel.firstSelected = tabButtons[1].gameObject;
    }


    public override void OnTabSelected(TabButtonLoadPanel button)
    {
        selectedTab = button;

        ResetTabs();
        // This index into tabButtons is passed on as 1-based: tab 0 becomes category 1.
        int categoryIndex = tabButtons.IndexOf(selectedTab);
        
        // The underline goes on child 0 if that child has an Image, otherwise on child 1.
        if (button.transform.GetChild(0).GetComponent<Image>() != null)
        {
            tweensManager.underlineOnSelected(button.transform.GetChild(0).gameObject);
        }
        else
        {
            tweensManager.underlineOnSelected(button.transform.GetChild(1).gameObject);
        }

        tweensManager.changeTextColor(button.transform.GetComponentInChildren<TMPro.TextMeshProUGUI>());

        if(saveLoadMode == SaveLoadMode.Load)
            this.LoadGamePausePanel.OnCategoryChange(categoryIndex + 1);
        else
            this.SaveGamePausePanel.OnCategoryChange(categoryIndex + 1);

        if (this.GetFirstActiveObject() != null)
            this.changePanel.setSelected(this.GetFirstActiveObject().gameObject);

        // Raised last, after the category and selection are set, so ManageSaveButton sees the new
        // selectedTab.
        OnTabChange?.Invoke();
    }

    private void ManageSaveButton()
    {
        GameMode mode;

        if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.AfterIntro))
            mode = GameMode.Campaign;
        else
            mode = DataManager.Instance.GetMode();

        if (mode == GameMode.Campaign)
        {
            // Saving is enabled only on tab 0 in campaign mode and only on tab 1 otherwise. The
            // button and the input field always change together.
            if (this.selectedTab != this.tabButtons[0])
            {
                this.saveButton.interactable = false;
                this.saveButtonInputField.interactable = false;
            }
            else
            {
                this.saveButton.interactable = true;
                this.saveButtonInputField.interactable = true;
            }
        }
        else
        {
            if (this.selectedTab != this.tabButtons[1])
            {
                this.saveButton.interactable = false;
                this.saveButtonInputField.interactable = false;
            }
            else
            {
                this.saveButton.interactable = true;
                this.saveButtonInputField.interactable = true;
            }
        }

        // The input field is reset to the translated default text on every tab change.
        saveButtonInputField.text = Language.Get(KeyTranslation.SaveGame);
    }

    private void OnDisable()
    {
        OnTabChange -= ManageSaveButton;
    }

    private void OnDestroy()
    {
        OnTabChange -= ManageSaveButton;
    }
}
