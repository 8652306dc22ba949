using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Evlemex.OccupyMars.SaveSystem;

/// <summary>
/// Panel listing saved games for loading and deleting.
/// </summary>
public class LoadGamePausePanel : MonoBehaviour
{
    /// <summary>
    /// Container for button category configuration
    /// </summary>
    [Serializable]
    public struct SaveCategory
    {
        public Button button;
        public GameMode gameMode;
    }

    /// <summary>
    /// Container for button category runtime configuration. Distiguished from SaveCategory class by "Buttons" suffix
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

    [SerializeField] Evlemex.OccupyMars.MainMenu.PopUpInfoScriptable saveGameVersionPopUp;
    /// <summary>
    /// Manager for handling load game button navigation on its base - GamePausePanel Manager
    /// </summary>
    [SerializeField] protected UIMenuManager pauseMenuManager;
    /// <summary>
    /// Script used to draw selected using fade
    /// </summary>
    [SerializeField] protected ButtonKeepSelectedStatus buttonKeepSelectedStatusCategorySave;
    /// <summary>
    /// Prefab for instanetiate when item button used
    /// </summary>
    [SerializeField] protected ButtonSave saveListElementPrefab;
    [SerializeField] protected List<SaveCategory> saveCategories = new List<SaveCategory>();
    [SerializeField] protected UnityEngine.UI.Button deleteButton;
    [SerializeField] private UnityEngine.UI.Button loadButton;
    [SerializeField] protected CanvasGroup deletePopUp;
    /// <summary>
    /// CanvasGroup of pop up window which is shown where load try
    /// </summary>
    [SerializeField] private CanvasGroup loadPopUp;
    /// <summary>
    /// CanvasGroup of pop up window which is shown where save game version is wrong
    /// </summary>
    [SerializeField] private CanvasGroup versionCheckPopUp;
    /// <summary>
    /// Actual variable representing vales of current loaded save version.
    /// </summary>
    [SerializeField] private string actualSaveGameVersion;
    /// <summary>
    /// Property getter and setter for actual loaded save version
    /// </summary>
    public string ActualSaveGameVersion { get => actualSaveGameVersion; set => actualSaveGameVersion = value; }
    /// <summary>
    /// Pop up controller of pop up which is shown where load try
    /// </summary>
    [SerializeField] private PopUpController loadPopUpController;
    /// <summary>
    /// Pop up controller of popu up which is shown where save game version is wrong
    /// </summary>
    [SerializeField] private Evlemex.OccupyMars.MainMenu.PopUpScriptableController gameVersionPopUpController;
    /// <summary>
    /// Used to show save as selected
    /// </summary>
    protected ButtonSave lastSelected;
    protected bool createSaveButtons;
    private Evlemex.OccupyMars.SaveSystem.GameSaveFoldersHelper gameSaveFoldersHelper;
    private GameSaveFoldersHelper.GameData[] games = new GameSaveFoldersHelper.GameData[0];
    /// <summary>
    /// Category plus buttonsCreated flag
    /// </summary>
    protected List<SaveCategoryButtons> saveCategoryButtons = new List<SaveCategoryButtons>();
    /// <summary>
    /// Used to have chosen mode at category button
    /// </summary>
    protected GameMode currentSaveCategory = GameMode.Campaign;
    /// <summary>
    /// List of save button class instatiated at the start
    /// </summary>
    [SerializeField] protected List<ButtonSave> freeSaveCategoryButtons = new List<ButtonSave>();
    /// <summary>
    /// List of save button class when chosen category
    /// </summary>
    [SerializeField] protected List<ButtonSave> actualSaveButtons = new List<ButtonSave>();

    /// <summary>
    /// Initializing components
    /// </summary>
    public void Init()
    {
        // Every GameMode used in saveCategories needs an entry here. Otherwise OnCategoryChange
        // finds no list and keeps the previous one.
        saveCategoryButtons.Add(new SaveCategoryButtons(GameMode.Campaign));
        saveCategoryButtons.Add(new SaveCategoryButtons(GameMode.FreePlay));
        saveCategoryButtons.Add(new SaveCategoryButtons(GameMode.Tutorial));

        gameSaveFoldersHelper = new GameSaveFoldersHelper("SaveData");

        // Visits each category once, which runs CreateContent for each. It then ends on Campaign
        // so that Campaign is the one selected.
        foreach (var category in saveCategories)
        {
            OnCategoryChange((int)category.gameMode);
        }
        currentSaveCategory = GameMode.Campaign;
        OnCategoryChange((int)currentSaveCategory);
    }

    /// <summary>
    /// Method executed when entered load/save menu to clear last chosen elements and refresh saved game data
    /// </summary>
    public void CreateContent()
    {
        for (int i = actualSaveButtons.Count - 1; i >= 0; i--)
        {
            actualSaveButtons[i].gameObject.SetActive(false);
        }

        foreach (var saveCategory in saveCategoryButtons)
        {
            if (saveCategory.gameMode != currentSaveCategory)
            {
                saveCategory.buttonsCreated = false;
            }
            else
            {
                saveCategory.buttonsCreated = true;
            }
            // All category buttons return to the free pool. actualSaveButtons is the current
            // category's list, so clearing it empties the visible list before CreateButtons
            // refills it.
            freeSaveCategoryButtons.AddRange(saveCategory.buttons);
            saveCategory.buttons.Clear();
        }

        CreateButtons();
    }

    /// <summary>
    /// Creates save buttons when found any save
    /// </summary>
    [ContextMenu("CreateButtons")]
    protected void CreateButtons()
    {
        // Rereads every save on each call. Only saves matching currentSaveCategory get a button.
        games = gameSaveFoldersHelper.CollectGamesData();
        int notCreatedCounter = 0;

        for (int i = 0; i < games.Length; i++)
        {
            if (!CreateSaveButton(games[i]))
            {
                notCreatedCounter++;
            }
        }

        if (actualSaveButtons.Count > 0)
        {
            // Newest first. Reordering the siblings in sorted order makes the on-screen layout
            // follow the list.
            actualSaveButtons.Sort(delegate (ButtonSave x, ButtonSave y) {
                return y.DateTime.CompareTo(x.DateTime);
            });

            for (int i = 0; i < actualSaveButtons.Count; ++i)
            {
                actualSaveButtons[i].transform.SetAsLastSibling();
            }

            SetSaveButtonNav();
        }
    }

    /// <summary>
    /// Create save button and set all variables
    /// </summary>
    protected virtual bool CreateSaveButton(GameSaveFoldersHelper.GameData gameData, int loadImageDelay = 0)
    {
        // Saves from other game modes are skipped and reported as not created.
        if (gameData.gameMode != currentSaveCategory)
        {
            return false;
        }
        ButtonSave saveButton;

        // Pooled buttons are reused before a new one is instantiated.
        if (freeSaveCategoryButtons.Count == 0)
        {
            saveButton = Instantiate(saveListElementPrefab, transform.position, Quaternion.identity);
        }
        else
        {
            saveButton = freeSaveCategoryButtons[0];
            freeSaveCategoryButtons.RemoveAt(0);
        }

        // For culture names containing "ar-", the date is rebuilt from saveDateTime as
        // month-day-year numbers, without zero padding.
        var isArabic = CultureInfo.CurrentCulture.Name.Contains("ar-");
        var fixedDate = gameData.saveDate;
        if (isArabic)
        {
            fixedDate = gameData.saveDateTime.Month.ToString() + "-" + gameData.saveDateTime.Day.ToString() + "-" + gameData.saveDateTime.Year.ToString();
        }

        SaveButtonSetter(saveButton, gameData.saveName, gameData.saveFolderName, gameData.saveScreen, fixedDate, gameData.saveTime, loadImageDelay, gameData.saveDateTime, gameData.achievementAvailable, gameData.difficultyLevel, gameData.isSaveMadeManually, gameData.saveGameVersion);

        // The screenshot arrives later through a coroutine on DataManager, and ApplyTexture fills
        // it in.
        if (!gameData.HasScreen)
        {
            gameSaveFoldersHelper.TryStartScreenshotsLoadingCoroutineOn(DataManager.Instance, gameData.saveFolderName, saveButton.ApplyTexture);
        }

        return true;
    }

    /// <summary>
    /// Set save button values
    /// </summary>
    public virtual void SaveButtonSetter(ButtonSave newButton, string realSaveName, string saveNameInFolder, Texture2D saveScreen, string saveDate, string saveTime, int loadImageDelay, DateTime dateTime, bool achievementAvailable, int difficultyLevel, bool isSaveMadeManually, string gameVersion)
    {
        newButton.gameObject.SetActive(true);
        // The prefab's parent is the list container. The local transform is reset because
        // Instantiate placed the button at this panel's world position.
        newButton.transform.SetParent(saveListElementPrefab.transform.parent);
        newButton.transform.localPosition = Vector2.zero;
        newButton.transform.localRotation = Quaternion.Euler(Vector3.zero);
        newButton.transform.localScale = Vector3.one;

        newButton.SetButton(realSaveName, saveNameInFolder, saveScreen, saveDate, saveTime, loadImageDelay, dateTime, achievementAvailable, difficultyLevel, gameVersion);
        actualSaveButtons.Add(newButton);
    }

    /// <summary>
    /// Whena  save category button is clicked
    /// </summary>
    public void OnCategoryChange(int gameMode)
    {
        // The mode arrives as an int so UI events can call this, and it must be a valid GameMode
        // value.
        currentSaveCategory = (GameMode)gameMode;

        //Shows to user which category is clicked
        for (int i = 0; i < saveCategories.Count; i++)
        {
            if (saveCategories[i].gameMode == currentSaveCategory)
            {
                buttonKeepSelectedStatusCategorySave.ChangeToSelected(saveCategories[i].button);
                break;
            }
        }

        foreach (var save in actualSaveButtons)
        {
            save.gameObject.SetActive(false);
        }

        // If no entry matches the mode, actualSaveButtons stays as it was.
        for (int i = 0; i < saveCategoryButtons.Count; i++)
        {
            if (saveCategoryButtons[i].gameMode == currentSaveCategory)
            {
                actualSaveButtons = saveCategoryButtons[i].buttons;
                break;
            }
        }

        foreach (var save in actualSaveButtons)
        {
            save.gameObject.SetActive(true);
        }        

        CreateContent();
    }

    /// <summary>
    /// Sets after selecting save button
    /// </summary>
    public void SetLastSelected(ButtonSave buttonSave)
    {
        lastSelected = buttonSave;
    }

    /// <summary>
    /// Deletes choosen save
    /// </summary>
    public void DeleteSave()
    {
        if (!pauseMenuManager.IsTransitionCorutineRunning)
        {
            if (!DataManager.Instance.SaveFileManager.DeleteSave())
            {
                // If deleting the file fails, the button list is left untouched.
                return;
            }

            var buttonSaveIndex = actualSaveButtons.IndexOf(lastSelected);

            lastSelected.gameObject.SetActive(false);
            Destroy(lastSelected.gameObject);

            // Net effect: the destroyed button leaves actualSaveButtons and does not stay in the
            // free pool, because the last pool entry removed is the one just added.
            freeSaveCategoryButtons.Add(actualSaveButtons[buttonSaveIndex]);
            actualSaveButtons.RemoveAt(buttonSaveIndex);
            freeSaveCategoryButtons.RemoveAt(freeSaveCategoryButtons.Count - 1);
            SetSaveButtonNav();
        }
    }

    /// <summary>
    /// Delete save after checking it
    /// </summary>
    public void DeleteSaveAfterCheck()
    {
        // Goes through the delete button's onClick so the same handlers run as for a real click.
        if (actualSaveButtons.Count > 0 && !pauseMenuManager.IsTransitionCorutineRunning)
        {
            deleteButton.onClick.Invoke();
        }
    }

    /// <summary>
    /// Sets up/down navigation at buttons - there can be 0, 1 or more than one
    /// </summary>
    public void SetSaveButtonNav()
    {
        // Navigation wraps around: with 3 buttons, button 0 goes up to 2 and button 2 goes down to
        // 0. A single button gets no up or down target.
        if (actualSaveButtons.Count > 0)
        {
            for (int i = 0; i < actualSaveButtons.Count; i++)
            {
                if (i == actualSaveButtons.Count - 1) //last
                {
                    if (i == 0) //at the same time first
                    {
                        actualSaveButtons[i].Button.SetNavigationUp(null);
                        actualSaveButtons[i].Button.SetNavigationDown(null);

                    }
                    else
                    {
                        actualSaveButtons[i].Button.SetNavigationUp(actualSaveButtons[i - 1].Button);
                        actualSaveButtons[i].Button.SetNavigationDown(actualSaveButtons[0].Button);
                    }
                }
                else if (i == 0)
                {
                    actualSaveButtons[i].Button.SetNavigationUp(actualSaveButtons[actualSaveButtons.Count - 1].Button);
                    actualSaveButtons[i].Button.SetNavigationDown(actualSaveButtons[i + 1].Button);
                }
                else
                {
                    actualSaveButtons[i].Button.SetNavigationUp(actualSaveButtons[i - 1].Button);
                    actualSaveButtons[i].Button.SetNavigationDown(actualSaveButtons[i + 1].Button);
                }
            }
        }
    }

    /// <summary>
    /// Check unviersalized load button input
    /// </summary>
    void Update()
    {
        // Submit loads only when every pop-up is hidden (alpha 0), a save exists, and no menu
        // transition is running.
        if (enabled && deletePopUp.alpha == 0 && loadPopUp.alpha == 0 && versionCheckPopUp.alpha == 0 && actualSaveButtons.Count > 0 && !pauseMenuManager.IsTransitionCorutineRunning && UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.submit)
        {
            loadButton.onClick.Invoke();
        }
    }

    /// <summary>
    /// Loads game after click
    /// </summary>
    public void Load()
    {
        if (!pauseMenuManager.IsTransitionCorutineRunning)
        {
            MainMenuManager.IsFirstMainMenuEntry = false;
            DataManager.Instance.SaveFileManager.LoadGame();
        }
    }

    /// <summary>
    /// Last check of validity of loaded save and current game version. Version of save and game are in format of 3 numbers one after another, divided by '.', for example: 0.2.15. 
    /// If save version is lower than game version, then game will show pop up window, warning user about possible negative results.
    /// </summary>
    public void CheckSaveVersionOnLoadTry()
    {
        try
        {
            // Letters and spaces are stripped before parsing, so "v0.2.15 beta" becomes "0.2.15".
            // Version throws on other characters or on a single number, and the catch then loads
            // without a warning.
            Version saveVersion = new Version(Regex.Replace(actualSaveGameVersion, "[A-Za-z ]", ""));
            Version menuVersion = new Version(Regex.Replace(saveGameVersionPopUp.GameVersion, "[A-Za-z ]", ""));
            Version gameVersion = new Version(Regex.Replace(Application.version, "[A-Za-z ]", ""));
            // Loads without a warning when the save is no newer than the running game and newer
            // than the pop-up's GameVersion. For example, game 0.3.0, save 0.2.15 and pop-up
            // 0.2.10 loads directly. A save of 0.2.5 shows the version warning instead.
            if (gameVersion >= saveVersion && saveVersion > menuVersion)
            {
                loadPopUpController.MainButtonClick();
            }
            else if (gameVersion == saveVersion && saveVersion == menuVersion) //final option, every version number is equal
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
            Debug.LogError("Bad version name");
            loadPopUpController.MainButtonClick();
        }
    }
}
