/*
 * Drives the save and load panel: it lists save folders from disk as buttons, filtered into a
 * FreePlay or a Campaign category, and lets the player load, overwrite, delete or create saves.
 * Enable with asMaster flags a rebuild and calls OnCategoryChange, which points actualSaveButtons
 * at the chosen category's list and ends in CreateContent. CreateContent runs InitializeLists,
 * which returns every button to the shared free pool, and then CreateButtons, which reads each
 * folder's GameData and reuses pooled buttons before instantiating new ones. Clicking a save opens
 * the nested SaveLoadDeleteWindow, whose actions are LoadOrSave and DeleteSave. PrepareButtons
 * separately sets the state and gamepad navigation of the load and save menu buttons from what
 * exists on disk.
 */
using LoRPG;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evlemex.OccupyMars.UI.ChangePanel;
using Rewired;
using Evlemex.OccupyMars.Utils.Keys;

public class SetSaveDataInPipboy : ChangePanel
{
    public Button LoadGameButton, optionsButton, SaveGameButton;
    public Button restarMisson;
    public Button DeleteButton, LoadAndSaveButton, NewSave;
    public Color ActiveColor, InActiveColor;

    private TextMeshProUGUI loadText, saveText;
    /// <summary>
    /// True when the panel is in save mode, as set by SetSave. It decides whether NewSave is shown,
    /// whether gamepad input creates a save, and where selection falls when no save buttons exist.
    /// </summary>
    private bool isSave;

    /// <summary>
    /// Folder names from the last read of SaveData/. If that folder is missing, the previous array
    /// (initially empty) is reused.
    /// </summary>
    private string[] saveFiles = new string[0];

    [SerializeField] private ButtonSave saveListElementPrefab;
    [SerializeField] private Transform content;
    [SerializeField] private ButtonKeepSelectedStatus buttonKeepSelectedStatus;
    private bool initialized = false;
    /// <summary>
    /// Pending-work flags consumed by CreateContent. initializeButtonList returns all buttons to
    /// the pool; createSaveButtons rebuilds the current category from disk.
    /// </summary>
    private bool createSaveButtons = false;
    private bool initializeButtonList = false;
    /// <summary>
    /// Per-category record. buttons holds that category's live save buttons, and buttonsCreated
    /// tells OnCategoryChange whether they still need building from disk.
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
    /// <summary>
    /// Inspector pairing of a category tab button with the game mode it selects.
    /// </summary>
    [Serializable]
    public struct SaveCategory
    {
        public Button button;
        public GameMode gameMode;
    }
    [SerializeField] private ButtonKeepSelectedStatus buttonKeepSelectedStatusCategorySave;
    private GameMode currentSaveCategory = GameMode.FreePlay;
    [SerializeField] private List<SaveCategory> saveCategories = new List<SaveCategory>();
    /// <summary>
    /// Holds one record for FreePlay and one for Campaign, both added on the first master Enable.
    /// </summary>
    private List<SetSaveDataInPipboy.SaveCategoryButtons> saveCategoryButtons = new List<SetSaveDataInPipboy.SaveCategoryButtons>();
    /// <summary>
    /// Hidden buttons kept for reuse. CreateSaveButton takes from the front of this list before
    /// instantiating the prefab.
    /// </summary>
    private List<ButtonSave> freeSaveCategoryButtons = new List<ButtonSave>();
    /// <summary>
    /// Refers to the same list object as the current category's buttons, so adding to it fills that
    /// category's record.
    /// </summary>
    private List<ButtonSave> actualSaveButtons = new List<ButtonSave>();

    [SerializeField]
    private SaveLoadDeleteWindow saveLoadDeleteWindow = new SaveLoadDeleteWindow();
    /// <summary>
    /// Overlay holding the save/load and delete buttons for the selected save. It is opened from
    /// OnSaveButtonClick and closed through OnCancel or OnCancelForce.
    /// </summary>
    [Serializable]
    public class SaveLoadDeleteWindow : IUICancelElement
    {
        [SerializeField] Button saveLoadButton;
        [SerializeField] Button deleteButton;
        /// <summary>
        /// Back-reference set in Start. Every method below reads the colors, isSave and NewSave
        /// through it.
        /// </summary>
        SetSaveDataInPipboy setSaveDataInPipboy;
        public SetSaveDataInPipboy SetSaveDataInPipboy { get => setSaveDataInPipboy; set => setSaveDataInPipboy = value; }
        bool isOpen;
        public bool IsOpen { get => isOpen; set => isOpen = value; }

        public void Open()
        {
            isOpen = true;
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 0);
            saveLoadButton.interactable = true;
            saveLoadButton.GetComponent<Image>().color = setSaveDataInPipboy.ActiveColor;
            saveLoadButton.GetComponentInChildren<TextMeshProUGUI>().color = setSaveDataInPipboy.ActiveColor;

            deleteButton.interactable = true;
            deleteButton.GetComponent<Image>().color = setSaveDataInPipboy.ActiveColor;
            deleteButton.GetComponentInChildren<TextMeshProUGUI>().color = setSaveDataInPipboy.ActiveColor;
            // In save mode, NewSave and the save/load button are linked horizontally so the
            // gamepad can move between them while the window is open. OnCancelForce removes the
            // link.
            if (setSaveDataInPipboy.isSave)
            {
                saveLoadButton.SetNavigationLeft(setSaveDataInPipboy.NewSave);
                setSaveDataInPipboy.NewSave.SetNavigationRight(saveLoadButton);
            }
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        public GameObject GetFirstSelected()
        {
            return saveLoadButton.gameObject;
        }

        public bool OnCancel(out bool removeElement)
        {
            // Asks the caller to drop this window from its queue, then restores the previous
            // selection before closing.
            removeElement = true;
            GameControllerSecond.MasterChangePanel.SelectLastSelected();
            OnCancelForce();
            return true;
        }

        public void OnCancelForce()
        {
            // The buttons stay interactable. Closing only switches them back to the inactive
            // colors, clears the links and removes the selected-save highlight.
            isOpen = false;
            saveLoadButton.interactable = true;
            saveLoadButton.GetComponent<Image>().color = setSaveDataInPipboy.InActiveColor;
            saveLoadButton.GetComponentInChildren<TextMeshProUGUI>().color = setSaveDataInPipboy.InActiveColor;

            deleteButton.interactable = true;
            deleteButton.GetComponent<Image>().color = setSaveDataInPipboy.InActiveColor;
            deleteButton.GetComponentInChildren<TextMeshProUGUI>().color = setSaveDataInPipboy.InActiveColor;
            if (setSaveDataInPipboy.isSave)
            {
                saveLoadButton.SetNavigationLeft(null);
                setSaveDataInPipboy.NewSave.SetNavigationRight(null);
            }
            setSaveDataInPipboy.buttonKeepSelectedStatus.DeselectAll();
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }

        public bool OnScrollVertical(float value)
        {
            return false;
        }
    }

    StringBuilder fileNameSB = new StringBuilder();
    List<GameModeAdditional> saveModeAdditionalFromES2Cache = new List<GameModeAdditional>();
    StringBuilder saveNameBuilder = new StringBuilder();
    private void Update()
    {
        if (enabled)
        {
            // When a gamepad is the last used device, the UI action-down input in save mode acts
            // as a click on NewSave.
            if (isSave && PadDetector.Instance.GetLastUsedDevice().type == ControllerType.Joystick && GameControllerSecond.RewiredInput.inputVarUI.actionDown)
            {
                NewSave.onClick.Invoke();
            }
        }
    }

    void Start()
    {
        // This must run before the window is opened, because the window's methods dereference the
        // reference.
        saveLoadDeleteWindow.SetSaveDataInPipboy = this;
    }

    public override void Disable(bool asMaster)
    {
        base.Disable(asMaster);
    }

    public override void Enable(bool asMaster)
    {
        disableNextSelection = true;
        base.Enable(asMaster);
        // Only a master enable rebuilds the list and refreshes the placeholder name.
        if (asMaster)
        {
            initializeButtonList = true;
            if (!initialized)
            {
                // Saves made after the intro count as Campaign whatever their stored mode, which
                // matches the rule in CreateSaveButton.
                if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.AfterIntro))
                    currentSaveCategory = GameMode.Campaign;
                else
                    currentSaveCategory = DataManager.Instance.GetMode();
                initialized = true;
                saveCategoryButtons.Add(new SaveCategoryButtons(GameMode.FreePlay));
                saveCategoryButtons.Add(new SaveCategoryButtons(GameMode.Campaign));
            }
            // This sets the category, which in turn runs CreateContent and the pending rebuild.
            OnCategoryChange((int)currentSaveCategory);
            var currentDate = DateTime.Now;
            CultureInfo currCult = CultureInfo.CurrentCulture;
            // The placeholder is the category name, then the date (month abbreviation in the
            // current culture, day and year), then the 24-hour time. string.Format with no
            // arguments returns the pattern unchanged.
            if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.AfterIntro))
                inputFieldPanel.PlaceholderSaveName = GameMode.Campaign.ToString() + " " + currentDate.ToString(string.Format("MMM-dd-yyyy"), CultureInfo.CreateSpecificCulture(currCult.Name)) + " " + currentDate.ToString(string.Format("HH:mm:ss"), CultureInfo.CreateSpecificCulture(currCult.Name));
            else
                inputFieldPanel.PlaceholderSaveName = DataManager.Instance.GetMode().ToString() + " " + currentDate.ToString(string.Format("MMM-dd-yyyy"), CultureInfo.CreateSpecificCulture(currCult.Name)) + " " + currentDate.ToString(string.Format("HH:mm:ss"), CultureInfo.CreateSpecificCulture(currCult.Name));
        }
    }//This is after enabling element on pipboy

    /// <summary>
    /// Runs pending work in order. InitializeLists must come before CreateButtons, because it
    /// empties the lists and sets createSaveButtons. Selection then goes to the newest save, else
    /// to NewSave in save mode, else to nothing.
    /// </summary>
    protected void CreateContent()
    {
        if (initializeButtonList)
        {
            InitializeLists();
            initializeButtonList = false;
        }
        if (createSaveButtons)
        {
            CreateButtons();
            createSaveButtons = false;
        }
        if (actualSaveButtons.Count > 0)
        {
            SetLastSelected(actualSaveButtons[0].gameObject);
        }
        else if (isSave)
        {
            SetLastSelected(NewSave.gameObject);
        }
        else
        {
            SetLastSelected(null);
        }
        SelectLastSelected();
    }

    /// <summary>
    /// Hides the visible buttons, moves every category's buttons into the free pool and empties
    /// their lists. Only the current category stays marked as created, so the other is rebuilt when
    /// next chosen.
    /// </summary>
    public void InitializeLists()
    {
        for (int i = actualSaveButtons.Count - 1; i >= 0; i--)
        {
            actualSaveButtons[i].gameObject.SetActive(false);
        }

        foreach (SaveCategoryButtons saveCategoryButton in saveCategoryButtons)
        {
            if (saveCategoryButton.gameMode != currentSaveCategory)
                saveCategoryButton.buttonsCreated = false;
            else
                saveCategoryButton.buttonsCreated = true;
            freeSaveCategoryButtons.AddRange(saveCategoryButton.buttons);
            saveCategoryButton.buttons.Clear();
        }

        for (int i = 0; i < freeSaveCategoryButtons.Count; i++)
        {
            // Pooled buttons are moved to the end of their parent's children, after the save
            // entries that CreateButtons orders.
            freeSaveCategoryButtons[i].transform.SetAsLastSibling();
        }
        createSaveButtons = true;
    }

    protected void CreateButtons()
    {
        if (ES2.Exists("SaveData/"))
            saveFiles = ES2.GetFolders("SaveData/");
        // reduceDelay counts skipped folders, so the second argument is the button's position
        // among the buttons actually created. With three folders where the second belongs to the
        // other category, the calls are (0,0), (1,1) and (2,1).
        int reduceDelay = 0;
        for (int i = 0; i < saveFiles.Length; i++)
        {
            if (!CreateSaveButton(i, i - reduceDelay))
                reduceDelay += 1;
        }

        //Set buttons in good order
        if (actualSaveButtons.Count > 0)
        {
            // The newest save comes first, and sibling order then follows the sorted list.
            actualSaveButtons.Sort((x, y) => y.DateTime.CompareTo(x.DateTime));
            for (int i = 0; i < actualSaveButtons.Count; i++)
            {
                actualSaveButtons[i].transform.SetAsLastSibling();
            }
            // The top entry gets no vertical neighbours. Each later entry links up to the previous
            // one, and the previous one links down to it.
            actualSaveButtons[0].Button.SetNavigationVertical(null, null);
            if (actualSaveButtons.Count > 0)
            {
                for (int i = 1; i < actualSaveButtons.Count; i++)
                {
                    actualSaveButtons[i].Button.SetNavigationUp(actualSaveButtons[i - 1].Button);
                    actualSaveButtons[i - 1].Button.SetNavigationDown(actualSaveButtons[i].Button);
                }
            }
        }
    }

    public bool CreateSaveButton(int i, int loadImageDelay)
    {
        fileNameSB.Clear();
        fileNameSB.Append("SaveData/");
        // Folders are read from the end of the array backwards.
        fileNameSB.Append(saveFiles[saveFiles.Length - 1 - i]);
        saveModeAdditionalFromES2Cache.Clear();

        var saveGameMode = ES2.Load<GameMode>(fileNameSB + "/GameData?tag=GameMode");
        if (ES2.Exists(fileNameSB + "/GameData?tag=GameModeAdditional"))
            saveModeAdditionalFromES2Cache.AddRange(ES2.LoadArray<GameModeAdditional>(fileNameSB + "/GameData?tag=GameModeAdditional"));
        GameMode saveGameModeAdditional;
        // The category follows the same rule as Enable: AfterIntro means Campaign, otherwise the
        // stored mode applies. A save of the other category returns false without taking a button.
        if (saveModeAdditionalFromES2Cache.Contains(GameModeAdditional.AfterIntro))
            saveGameModeAdditional = GameMode.Campaign;
        else
            saveGameModeAdditional = saveGameMode;
        if (saveGameModeAdditional != currentSaveCategory)
            return false;
        var fileName = Path.GetFileName(saveFiles[saveFiles.Length - 1 - i]);
        ButtonSave folder;
        // A pooled button is reused if one exists; otherwise the prefab is instantiated.
        if (freeSaveCategoryButtons.Count == 0)
            folder = Instantiate(saveListElementPrefab, transform.position, Quaternion.identity);
        else
        {
            folder = freeSaveCategoryButtons[0];
            freeSaveCategoryButtons.RemoveAt(0);
        }

        var id = ES2.Load<string>(fileNameSB + "/GameData?tag=RealSaveName");
        // SaveGame keeps the screenshot in the GameScreenshot file. Older saves hold it in GameData.
        Texture2D saveScreen = ES2.Exists(fileNameSB + "/GameData?tag=SaveScreen") ? ES2.Load<Texture2D>(fileNameSB + "/GameData?tag=SaveScreen") : ES2.Load<Texture2D>(fileNameSB + "/GameScreenshot?tag=SaveScreen");
        var saveDate = ES2.Load<RealDateES2>(fileNameSB + "/GameData?tag=RealSaveDate");
        var saveDateTime = saveDate.CreateDateTime();
        var availableAchievements = false;
        if (ES2.Exists(fileNameSB + "/GameData?tag=AvailableAchievements"))
        {
            // Stored as an int, where any nonzero value means true.
            availableAchievements = Convert.ToBoolean(ES2.Load<int>(fileNameSB + "/GameData?tag=AvailableAchievements"));
        }
        // Difficulty 0 and version "0.122.2" when the save lacks them, as the other save lists read them.
        var difficulty = ES2.Exists(fileNameSB + "/GameData?tag=DifficultyLevel") ? ES2.Load<int>(fileNameSB + "/GameData?tag=DifficultyLevel") : 0;
        var gameVersion = ES2.Exists(fileNameSB + "/GameData?tag=GameVersion") ? ES2.Load<string>(fileNameSB + "/GameData?tag=GameVersion") : "0.122.2";

        folder.gameObject.SetActive(true);
        // The button is placed under the prefab's parent with its local transform reset, because a
        // pooled or new instance may sit elsewhere.
        folder.transform.SetParent(saveListElementPrefab.transform.parent);
        folder.transform.localPosition = Vector2.zero;
        folder.transform.localRotation = Quaternion.Euler(Vector3.zero);
        folder.transform.localScale = Vector3.one;
        // Date and time are passed as separate formatted strings, along with the raw DateTime that
        // the sort in CreateButtons uses.
        folder.SetButton(id, fileName, saveScreen, saveDateTime.ToString("MMM-dd-yyyy"), saveDateTime.ToString("HH:mm:ss"), loadImageDelay, saveDateTime, availableAchievements, difficulty, gameVersion);
        actualSaveButtons.Add(folder);
        return true;
    }

    public void DeleteSave()
    {
        // If the save manager reports failure, nothing in the list changes.
        if (!DataManager.Instance.SaveFileManager.DeleteSave())
        {
            return;
        }
        // The deleted entry is the one last selected in the list.
        var id = actualSaveButtons.IndexOf(lastSelected.GetComponent<ButtonSave>());
        saveLoadDeleteWindow.OnCancelForce();
        lastSelected.gameObject.SetActive(false);
        freeSaveCategoryButtons.Add(actualSaveButtons[id]);
        actualSaveButtons.RemoveAt(id);
        // Selection moves to the entry that took the deleted slot, else to the entry above it. For
        // [A,B,C,D], deleting C (id 2) selects D and links D up to B and B down to D. Deleting D
        // (id 3) selects C.
        if (id < actualSaveButtons.Count)
        {
            SetLastSelected(actualSaveButtons[id].gameObject);
            if (id - 1 > 0)
            {
                ButtonSave nextButton = actualSaveButtons[id - 1];
                ButtonSave currentButton = actualSaveButtons[id];
                currentButton.Button.SetNavigationUp(nextButton.Button);
                nextButton.Button.SetNavigationDown(currentButton.Button);
            }
        }
        else if (id - 1 > 0)
        {
            SetLastSelected(actualSaveButtons[id - 1].gameObject);
            if (id - 2 > 0)
            {
                ButtonSave nextButton = actualSaveButtons[id - 2];
                ButtonSave currentButton = actualSaveButtons[id - 1];
                currentButton.Button.SetNavigationUp(nextButton.Button);
                nextButton.Button.SetNavigationDown(currentButton.Button);
            }
        }
        else if (isSave)
        {
            SetLastSelected(NewSave.gameObject);
        }
        else
        {
            SetLastSelected(null);
        }
        SelectLastSelected();
    }

    public void LoadOrSave()
    {
        if (isSave)
        {
            // Save mode writes only when DataManager allows it and otherwise shows a red notice.
            // Load mode loads directly.
            if (DataManager.Instance.CanSave)
            {
                DataManager.Instance.SaveFileManager.SaveGame();
            }
            else
            {
                InfoPanelManager.Instance.ShowMessage(Language.Get(KeyTranslation.CantSaveRightNow), Values.NotificationValue.MEDOUM_PRIORITY, true, Color.red, InfoPanelManager.MType.Info);
            }
        }
        else
        {
            DataManager.Instance.SaveFileManager.LoadGame();
        }
        // The touchscreen overlay is hidden in every branch.
        MonoSingleton<PlayerTouchscreen>.Instance.Hide();
    }

    public void PrepareButtons()
    {
        // The text components are looked up once and then cached.
        if (!loadText)
            loadText = LoadGameButton.GetComponentInChildren<TextMeshProUGUI>();
        if (!saveText)
            saveText = SaveGameButton.GetComponentInChildren<TextMeshProUGUI>();
        // The load button is enabled only when SaveData/ holds at least one folder.
        if (ES2.Exists("SaveData/") && ES2.GetFolders("SaveData/").Length > 0)
            EnableLoadButton();
        else
            DisableLoadButton();
    }

    private void EnableLoadButton()
    {
        LoadGameButton.interactable = true;
        LoadGameButton.targetGraphic.color = ActiveColor;
        loadText.color = Color.white;
        SetStandardEnabledLoadNavigation();
    }

    private void DisableLoadButton()
    {
        LoadGameButton.interactable = false;
        LoadGameButton.targetGraphic.color = InActiveColor;
        loadText.color = InActiveColor;
        // Reads the GameData at the root rather than in a save folder. A Campaign game whose base
        // is not destroyed also greys out the save button and routes navigation from restarMisson
        // to optionsButton. Every other case links SaveGameButton straight to optionsButton.
        if (ES2.Exists("GameData?tag=GameMode") && ES2.Load<GameMode>("GameData?tag=GameMode") == GameMode.Campaign)
        {
            if (ES2.Exists("GameData?tag=DestroyedBase") && ES2.Load<bool>("GameData?tag=DestroyedBase"))
            {
                SetStandardDisabledLoadNavigation();
            }
            else
                SetDisableSaveDisabledLoadNavigation();
        }
        else
            SetStandardDisabledLoadNavigation();
    }

    private void SetStandardDisabledLoadNavigation()
    {
        SaveGameButton.SetNavigationDown(optionsButton);
        optionsButton.SetNavigationUp(SaveGameButton);
    }

    private void SetDisableSaveDisabledLoadNavigation()
    {
        SaveGameButton.interactable = false;
        SaveGameButton.targetGraphic.color = InActiveColor;
        saveText.color = InActiveColor;
        restarMisson.SetNavigationDown(optionsButton);
        optionsButton.SetNavigationUp(restarMisson);
    }

    private void SetStandardEnabledLoadNavigation()
    {
        SaveGameButton.SetNavigationDown(LoadGameButton);
        optionsButton.SetNavigationUp(LoadGameButton);
    }

    /// <summary>
    /// Greys out the save button and places LoadGameButton between restarMisson and optionsButton
    /// in vertical navigation.
    /// </summary>
    private void SetDisableSaveEnabledLoadNavigation()
    {
        SaveGameButton.interactable = false;
        SaveGameButton.targetGraphic.color = InActiveColor;
        saveText.color = InActiveColor;
        restarMisson.SetNavigationDown(LoadGameButton);
        optionsButton.SetNavigationUp(LoadGameButton);
        LoadGameButton.SetNavigationUp(restarMisson);
    }

    public void OnSaveButtonClick(ButtonSave buttonSave)
    {
        // Highlights the chosen save before opening the window; OnCancelForce clears that
        // highlight.
        buttonKeepSelectedStatus.ChangeToSelected(buttonSave.Button);
        saveLoadDeleteWindow.Open();
    }

    public void SetSave(bool _isSave)
    {
        if (_isSave)
        {
            // The first child of LoadAndSaveButton carries the Translate component. Its key is
            // switched between save and load, and the text is refreshed after the switch.
            LoadAndSaveButton.transform.GetChild(0).GetComponent<Translate>().translation = KeyTranslation.SaveGame;
            NewSave.gameObject.SetActive(true);
        }
        else
        {
            LoadAndSaveButton.transform.GetChild(0).GetComponent<Translate>().translation = KeyTranslation.LoadGame;
            NewSave.gameObject.SetActive(false);
        }
        LoadAndSaveButton.transform.GetChild(0).GetComponent<Translate>().Refresh();
        // The action element is visible only in save mode, and that visibility gates
        // OnActionButtonDown and OnActionButtonUp below.
        actionElement.gameObject.SetActive(_isSave);
        isSave = _isSave;
    }

    public override void OnActionButtonDown()
    {
        if (actionElement.gameObject.activeSelf)
            base.OnActionButtonDown();
    }

    public override void OnActionButtonUp()
    {
        if (actionElement.gameObject.activeSelf)
            base.OnActionButtonUp();
    }

    /// <summary>
    /// Replaces colon, slash, backslash, question mark, double quote, both angle brackets and pipe
    /// with '+', so "a:b/c" becomes "a+b+c".
    /// </summary>
    private string SwapNotAllowedSigns(string saveName)
    {
        return saveName.Replace(":", "+")
            .Replace("/", "+")
            .Replace("\\", "+")
            .Replace("?", "+")
            .Replace("\"", "+")
            .Replace("<", "+")
            .Replace(">", "+")
            .Replace("|", "+");
    }

    [ContextMenu("NewSave")]
    public void NewSaveData()
    {
        MonoSingleton<PlayerTouchscreen>.Instance.Hide();
        if (DataManager.Instance.CanSave)
        {
            var currentDate = DateTime.Now;
            CultureInfo currCult = CultureInfo.CurrentCulture;
            var saveName = inputFieldPanel.ReturnSaveName();
            var saveNamePath = SwapNotAllowedSigns(saveName);
            int randomIndex = 0;
            do
            {
                saveNameBuilder.Clear();
                // The prefix is Month*11160 + Hour*360 + Minute*60 + Second. Month 3 at 14:05:09
                // gives 33480 + 5040 + 300 + 9 = 38829, so a save named My Save first tries the
                // folder name 38829 My Save.
                saveNameBuilder.Append(currentDate.Month * 360 * 31 + currentDate.Hour * 360 + currentDate.Minute * 60 + currentDate.Second);
                saveNameBuilder.Append(" ");
                saveNameBuilder.Append(SwapNotAllowedSigns(saveName));
                // From the second try onward a counter suffix is added, giving 38829 My Save (1),
                // then (2) and so on. The loop continues while CheckSaveName returns true for the
                // candidate.
                if (randomIndex != 0)
                {
                    saveNameBuilder.Append(" (");
                    saveNameBuilder.Append(randomIndex);
                    saveNameBuilder.Append(")");
                }
                saveNamePath = saveNameBuilder.ToString();
                randomIndex += 1;
            } while (DataManager.Instance.SaveFileManager.CheckSaveName(saveNamePath));
            // The typed name is stored as the display name and the built string as the folder
            // path, and then SaveGame writes the save.
            DataManager.Instance.SaveFileManager.SetSaveData(saveName, saveNamePath, true);
            DataManager.Instance.SaveFileManager.SaveGame();
            Debug.Log($"{GameMode.Campaign}, {GameMode.FreePlay}, {GameMode.None}, {currCult.Name}, {saveName}");
        }
        else
        {
            InfoPanelManager.Instance.ShowMessage(Language.Get(KeyTranslation.CantSaveRightNow), Values.NotificationValue.MEDOUM_PRIORITY, true, Color.red, InfoPanelManager.MType.Info);
        }
    }

    /// <summary>
    /// Both directions toggle between Campaign and FreePlay; any other current value becomes
    /// Campaign.
    /// </summary>
    public void OnCategoryRight()
    {
        if (currentSaveCategory == GameMode.Campaign)
            currentSaveCategory = GameMode.FreePlay;
        else
            currentSaveCategory = GameMode.Campaign;
        OnCategoryChange((int)currentSaveCategory);
    }
    public void OnCategoryLeft()
    {
        if (currentSaveCategory == GameMode.Campaign)
            currentSaveCategory = GameMode.FreePlay;
        else
            currentSaveCategory = GameMode.Campaign;
        OnCategoryChange((int)currentSaveCategory);
    }


    /// <summary>
    /// Highlights the matching category tab and swaps the visible buttons. It also flags a rebuild
    /// from disk the first time a category is shown after InitializeLists.
    /// </summary>
    public void OnCategoryChange(int gameMode)
    {
        currentSaveCategory = (GameMode)gameMode;
        for (int i = 0; i < saveCategories.Count; i++)
        {
            if (saveCategories[i].gameMode == currentSaveCategory)
            {
                buttonKeepSelectedStatusCategorySave.ChangeToSelected(saveCategories[i].button);
                break;
            }
        }

        foreach (var item in actualSaveButtons)
        {
            item.gameObject.SetActive(false);
        }
        for (int i = 0; i < saveCategoryButtons.Count; i++)
        {
            if (saveCategoryButtons[i].gameMode == currentSaveCategory)
            {
                // Assigns the list itself, not a copy, so later additions go into this category's
                // record.
                actualSaveButtons = saveCategoryButtons[i].buttons;
                if (!saveCategoryButtons[i].buttonsCreated)
                {
                    saveCategoryButtons[i].buttonsCreated = true;
                    createSaveButtons = true;
                }
                break;
            }
        }
        foreach (var item in actualSaveButtons)
        {
            item.gameObject.SetActive(true);
        }

        // An open window belongs to a save of the old category, so it is removed from the queue
        // and closed.
        if (saveLoadDeleteWindow.IsOpen)
        {
            RemoveSelectableQueueElement(saveLoadDeleteWindow);
            saveLoadDeleteWindow.OnCancelForce();
        }
        CreateContent();
    }

    /// <summary>
    /// Supplies the placeholder set in Enable and the name typed by the player for NewSaveData.
    /// </summary>
    [SerializeField]
    private InputFieldChangePanel inputFieldPanel;
}
