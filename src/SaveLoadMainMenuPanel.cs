/*
 * Builds the main-menu load screen. Save folders under SaveData are read through
 * GameSaveFoldersHelper, and for the chosen game mode a list of ButtonSave entries is built,
 * sorted newest first, with vertical navigation linked between them. Buttons are pooled: each
 * rebuild returns every category's buttons to freeSaveCategoryButtons, and those are reused before
 * the prefab is instantiated. Delete and load act only while the shared UIMenuManager transition
 * flag is clear. Before loading, the save's version is compared with the build version and a
 * configured version to choose between the load pop-up and a version warning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Evlemex;
using Evlemex.OccupyMars.SaveSystem;
using UltimateSurvival;
using UltimateSurvivalMod;
using System;
using System.Text.RegularExpressions;
using Evlemex.OccupyMars.MainMenu;
using System.Globalization;

public class SaveLoadMainMenuPanel : MonoBehaviour
{
    [SerializeField] PopUpInfoScriptable saveGameVersionPopUp;

    [SerializeField] UIMenuManager mainMenuManager;
    [SerializeField] ButtonKeepSelectedStatus buttonKeepSelectedStatusCategorySave;
    [SerializeField] ButtonSave saveListElementPrefab;

    [SerializeField] List<SaveLoadMainMenuPanel.SaveCategory> saveCategories = new List<SaveLoadMainMenuPanel.SaveCategory>();

    List<SaveLoadMainMenuPanel.SaveCategoryButtons> saveCategoryButtons = new List<SaveLoadMainMenuPanel.SaveCategoryButtons>();
    /// <summary>
    /// Starts as an empty array so that Init's Length check works even before any save data is
    /// read.
    /// </summary>
    GameSaveFoldersHelper.GameData[] games = new GameSaveFoldersHelper.GameData[0];
    [SerializeField] List<ButtonSave> freeSaveCategoryButtons = new List<ButtonSave>();

    [SerializeField] List<ButtonSave> actualSaveButtons = new List<ButtonSave>();

    GameMode currentSaveCategory = GameMode.Campaign;
    [SerializeField] Evlemex.MainMenu mainMenu;
    ButtonSave lastSelected;

    [SerializeField] Button deleteButton;
    [SerializeField] Button loadButton;
    [SerializeField] CanvasGroup deletePopUp;
    [SerializeField] CanvasGroup loadPopUp;
    [SerializeField] CanvasGroup versionCheckPopUp;
    /// <summary>
    /// Version string of the selected save, set from outside through ActualSaveGameVersion and
    /// checked in CheckSaveVersionOnLoadTry.
    /// </summary>
    [SerializeField] string actualSaveGameVersion;
    public string ActualSaveGameVersion { get => actualSaveGameVersion; set => actualSaveGameVersion = value; }
    [SerializeField] PopUpController loadPopUpController;
    [SerializeField] PopUpScriptableController gameVersionPopUpController;

    GameSaveFoldersHelper gameSaveFoldersHelper;
    public void Init()
    {

        // One button list per mode. OnCategoryChange later points actualSaveButtons at the
        // matching list.
        saveCategoryButtons.Add(new SaveLoadMainMenuPanel.SaveCategoryButtons(GameMode.Campaign));
        saveCategoryButtons.Add(new SaveLoadMainMenuPanel.SaveCategoryButtons(GameMode.FreePlay));
        saveCategoryButtons.Add(new SaveLoadMainMenuPanel.SaveCategoryButtons(GameMode.Tutorial));

        gameSaveFoldersHelper = new GameSaveFoldersHelper("SaveData");

        foreach (var saveCategory in saveCategories)
        {
            OnCategoryChange((int)saveCategory.gameMode);
            CreateButtons();
        }
        currentSaveCategory = GameMode.Campaign;
        OnCategoryChange((int)currentSaveCategory);

        // After the Campaign rebuild, games holds every save read from disk, so the main menu
        // buttons are disabled only when there are no saves at all.
        if (this.mainMenu != null)
        {
            if (games.Length == 0)
            {
                mainMenu.DisableButtons();
            }
            else
            {
                mainMenu.EnableButtons();
            }
        }
    }

    public void CreateContent()
    {
        // Hides the current buttons before every category's lists are emptied into the pool.
        // Pooled buttons stay inactive until CreateSaveButton reuses them.
        for (int i = actualSaveButtons.Count - 1; i >= 0; i--)
        {
            actualSaveButtons[i].gameObject.SetActive(false);

        }

        foreach (var saveCategoryButton in saveCategoryButtons)
        {

            if (saveCategoryButton.gameMode != currentSaveCategory)
            {
                // buttonsCreated ends up true only for the current category.
                saveCategoryButton.buttonsCreated = false;
            }
            else { saveCategoryButton.buttonsCreated = true; }
            freeSaveCategoryButtons.AddRange(saveCategoryButton.buttons);
            // For the current category, this clears the same list that actualSaveButtons refers
            // to, so CreateButtons refills it from empty.
            saveCategoryButton.buttons.Clear();

        }

        CreateButtons();


    }


    [ContextMenu("CreateButtons")]
    protected void CreateButtons()
    {

        // Reads the save data from disk again on every call.
        games = gameSaveFoldersHelper.CollectGamesData();

        int removedButtons = 0;

        for (int i = 0; i < games.Length; i++)
        {
            
            // removedButtons counts saves from other modes, so the delay index counts only this
            // mode's buttons. For modes FreePlay, Campaign, Campaign with Campaign current, the
            // two Campaign saves get delays 0 and 1.
            if (!CreateSaveButton(games[i], i - removedButtons)) removedButtons++;
        }



        

        if(actualSaveButtons.Count > 0)
        {
            
            
            // Comparing y to x sorts by DateTime in descending order, so the newest save is first.
            actualSaveButtons.Sort(delegate (ButtonSave x, ButtonSave y)
            {
                
                return y.DateTime.CompareTo(x.DateTime);
            });


            for (int i = 0; i < actualSaveButtons.Count; i++)
            {
                // Moving each button to the end in sorted order makes the hierarchy order match
                // the list order.
                actualSaveButtons[i].transform.SetAsLastSibling();
            }

            // The first button's vertical navigation is reset with null targets before
            // SetSaveButtonNav links the neighbours.
            actualSaveButtons[0].Button.SetNavigationVertical(null, null);
            SetSaveButtonNav();
        }
    }

    
    private bool CreateSaveButton(GameSaveFoldersHelper.GameData gameData, int loadImageDelay)
    {
        // A save from another mode returns false without taking a button from the pool.
        if (gameData.gameMode != currentSaveCategory) return false;

        ButtonSave buttonSave;

        if (freeSaveCategoryButtons.Count == 0)
        {
            buttonSave = Instantiate(saveListElementPrefab, this.transform.position, Quaternion.identity);

        }
        else
        {
            buttonSave = freeSaveCategoryButtons[0];
            freeSaveCategoryButtons.RemoveAt(0);
        }

        // Cultures whose name contains "ar-" get a date built from saveDateTime instead of the
        // stored saveDate string.
        bool isArabic = CultureInfo.CurrentCulture.Name.Contains("ar-");

        var dateString = gameData.saveDate;

        if (isArabic)
        {            
            // Month, day and year are joined with hyphens without zero padding, so month 3 and day
            // 5 begin "3-5-".
            dateString = gameData.saveDateTime.Month.ToString() + "-" + gameData.saveDateTime.Day.ToString() + "-" + gameData.saveDateTime.Year.ToString();

        }


        buttonSave.gameObject.SetActive(true);
        // Instantiate placed the button at this object's world position. Parenting it under the
        // prefab's parent and resetting its local transform puts it in the list container.
        buttonSave.transform.SetParent(saveListElementPrefab.transform.parent);
        buttonSave.transform.localPosition = Vector2.zero;
        buttonSave.transform.localRotation = Quaternion.Euler(Vector3.zero);
        buttonSave.transform.localScale = Vector3.one;
        buttonSave.SetButton(gameData.saveName, gameData.saveFolderName, gameData.saveScreen, dateString, gameData.saveTime, loadImageDelay, gameData.saveDateTime, gameData.achievementAvailable, gameData.difficultyLevel, gameData.saveGameVersion);

        actualSaveButtons.Add(buttonSave);

        // Screenshots not already loaded with the data are loaded by a coroutine on DataManager,
        // which passes the texture to the button.
        if (!gameData.HasScreen)
            gameSaveFoldersHelper.TryStartScreenshotsLoadingCoroutineOn(DataManager.Instance, gameData.saveFolderName, buttonSave.ApplyTexture);
        return true;
    }

    public void OnCategoryChange(int gameMode)
    {

        // The int comes from UI events and is cast straight to GameMode. The first matching
        // category's tab button is marked as selected.
        this.currentSaveCategory = (GameMode)gameMode;

        for (int i = 0; i < saveCategories.Count; i++)
        {
            if (saveCategories[i].gameMode == this.currentSaveCategory)
            {
                buttonKeepSelectedStatusCategorySave.ChangeToSelected(saveCategories[i].button);
                break;
            }
        }

        foreach (var actualSaveButton in actualSaveButtons)
        {
            actualSaveButton.gameObject.SetActive(false);
        }

        for (int i = 0; i < saveCategoryButtons.Count; i++)
        {
            if (saveCategoryButtons[i].gameMode == this.currentSaveCategory)
            {
                // After this line, actualSaveButtons is the same List object as the category's
                // buttons, so later changes through either name affect both.
                this.actualSaveButtons = saveCategoryButtons[i].buttons;
                break;
            }
        }

        foreach (var actualSaveButton in actualSaveButtons)
        {
            actualSaveButton.gameObject.SetActive(true);
        }

        // CreateContent pools every button and rebuilds the list for the new category.
        CreateContent();




    }

    public void SetLastSelected(ButtonSave buttonSave)
    {

        lastSelected = buttonSave;
    }

    public void DeleteSave()
    {
        if (!mainMenuManager.IsTransitionCorutineRunning)
        {
            // If the data manager reports the delete failed, the list is left unchanged.
            bool response = DataManager.Instance.SaveFileManager.DeleteSave();

            if (!response)
            {
                return;
            }
            // The deleted entry is found by lastSelected, which SetLastSelected records. It is
            // destroyed and removed, and navigation is then relinked over the remaining buttons.
            int memberOfList = actualSaveButtons.IndexOf(lastSelected);
            Destroy(lastSelected.gameObject);
            
            
            actualSaveButtons.RemoveAt(memberOfList);
            SetSaveButtonNav();


            
            // The folder count is read from disk again, so the main menu buttons are disabled once
            // the last save of any mode is gone.
            if (ES2.GetFolders("SaveData/").Length == 0)
            {
                mainMenu.DisableButtons();
            }
            
        }
    }
    public void DeleteSaveAfterCheck()
    {
        if (actualSaveButtons.Count > 0 && !mainMenuManager.IsTransitionCorutineRunning)
        {
            // Deletion goes through the delete button's onClick listeners and runs only when the
            // list has an entry.
            deleteButton.onClick.Invoke();
        }
    }

    public void SetSaveButtonNav()
    {
        if (actualSaveButtons.Count > 0)
        {
            for (int i = 1; i < actualSaveButtons.Count; i++)
            {
                actualSaveButtons[i].Button.SetNavigationUp(actualSaveButtons[i - 1].Button);
                actualSaveButtons[i - 1].Button.SetNavigationDown(actualSaveButtons[i].Button);
            }
        }

    }

    void Update()
    {
        // Submit loads only when the delete, load and version pop-ups all have alpha exactly 0, so
        // presses during their fades are ignored.
        if (this.enabled && deletePopUp.alpha == 0f && loadPopUp.alpha == 0f
            && versionCheckPopUp.alpha == 0f && actualSaveButtons.Count > 0)
        {
            if (!mainMenuManager.IsTransitionCorutineRunning)
            {
                if (GameControllerSecond.RewiredInput.inputVarUI.submit)
                {
                    loadButton.onClick.Invoke();
                }
            }
        }
    }
    public void Load()
    {
        if (!mainMenuManager.IsTransitionCorutineRunning)
        {
            // Marks that the menu is no longer on its first entry before the game loads.
            MainMenuManager.IsFirstMainMenuEntry = false;
            DataManager.Instance.SaveFileManager.LoadGame();
        }

    }

    public void CheckSaveVersionOnLoadTry()
    {

        try
        {
            
            // Letters and spaces are removed before parsing, so "v1.2 beta" becomes "1.2". A
            // result with only one component, such as "1", or with an empty component, makes the
            // Version constructor throw, which is handled by the catch below.
            Version selectedSaveVersion = new Version(Regex.Replace(actualSaveGameVersion, "[A-Za-z ]", ""));
            Version buildCurrentInfoVersion = new Version(Regex.Replace(saveGameVersionPopUp.GameVersion, "[A-Za-z ]", ""));
            Version currentBuildVersion = new Version(Regex.Replace(Application.version, "[A-Za-z ]", ""));
            //Load anyway

            if ((currentBuildVersion >= selectedSaveVersion && selectedSaveVersion > buildCurrentInfoVersion) || (currentBuildVersion == selectedSaveVersion && selectedSaveVersion == buildCurrentInfoVersion))
            {                
                loadPopUpController.MainButtonClick();
            }
            else
            {
                gameVersionPopUpController.MainButtonClick(actualSaveGameVersion);
            }
        }
        catch
        {
            
            // A version that cannot be parsed is logged and still opens the load pop-up.
            Debug.LogError("Bad version name");
            loadPopUpController.MainButtonClick();
        }

    }

    /// <summary>
    /// Links a category tab button to its game mode so OnCategoryChange can highlight the right
    /// tab.
    /// </summary>
    [Serializable]
    public struct SaveCategory
    {
        public Button button;
        public GameMode gameMode;
    }
    /// <summary>
    /// Holds the pooled list of buttons for one mode. The buttons list is shared by reference with
    /// actualSaveButtons while that mode is current.
    /// </summary>
    [Serializable]
    public class SaveCategoryButtons
    {
        public GameMode gameMode;
        public bool buttonsCreated;
        public List<ButtonSave> buttons = new List<ButtonSave>();
        public SaveCategoryButtons(GameMode gameMode)
        {
            this.gameMode = gameMode;
        }
    }
}
