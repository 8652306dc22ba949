/*
 * Drives the game's loading flow: it starts new games, tutorials, freeplay and saved-game loads,
 * picks a scene set for each, and shows a splash screen with a progress bar until the player
 * presses the start button. Scene sets are registered once in Awake and handed to a scene loading
 * queue, which calls back into the per-scene handlers here as each scene arrives. Those handlers
 * start coroutines that wait for terrain generation, restore saved data in a fixed order and raise
 * static events so other systems can load their part. WaitForStart then shows the start button and
 * freezes time, and ClickStartButton resumes play. The current mode, its extra flags and the load
 * flags are static, so they outlive scene changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MapMagic;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.Notification;
using Pyramid.SignalSystem;
using PlayerProfile;
using db.CrossCutting;
using Rewired;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using UltimateSurvival.Debugging;
using Outposts;
using UniStorm;
using System.Diagnostics;
using display;
using UltimateSurvivalMod;
using Unity.MLAgents;

/// <summary>
/// Only one instance is kept: Awake makes the first one Instance and keeps it across scene loads,
/// and any later copy removes itself at once.
/// </summary>
public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; other code reaches the manager through this field.
    /// </summary>
    public static DataManager Instance;

    /// <summary>
    /// Localized splash messages picked by index; the code reads indices 0 to 5, so the list needs
    /// at least six entries.
    /// </summary>
    public List<KeyTranslation> infoTextList = new List<KeyTranslation>();

    [Header("Start mode")] public GameMode setEdytorMode;
    /// <summary>
    /// Static, so the mode outlives any one scene; SetMode writes it and the scene handlers read it
    /// to choose the freeplay or campaign path.
    /// </summary>
    private static GameMode currentMode;
    /// <summary>
    /// Guards SaveLastStateOfCanSaveLoad so only the first snapshot after a restore is kept.
    /// </summary>
    private bool saveStateChanged = false;
    public delegate void ClickEvent();
    /// <summary>
    /// Raised by ClickStartButton in every mode except the tutorial;
    /// OnStartButtonClickModeIndependent below is raised in all modes.
    /// </summary>
    public static ClickEvent OnStartButtonClick;
    public static ClickEvent OnStartButtonClickModeIndependent;

    public delegate void OnDataManagerEvent();

    /// <summary>
    /// Static hooks other systems subscribe to. During a save load, OnMapMagickIsDone fires after
    /// terrain is ready, then OnLoadDataAfterBuildings, OnLoadDataAfter2xBuildings and
    /// OnLoadDataAfter3xBuildings in that order; OnLoadFinish fires when the start button is
    /// pressed, and OnNewGame fires in WaitForStart only for a new game.
    /// </summary>
    public static event OnDataManagerEvent OnNewGame,
        OnSaveData,
        OnLoadData,
        OnLoadDataAfterBuildings,
        OnLoadDataAfter2xBuildings,
        OnLoadDataAfter3xBuildings,
        OnMapMagickIsDone,
        OnLoadFinish;

    /// <summary>
    /// Raises OnSaveData for all subscribers; when nothing is subscribed it only logs an error.
    /// </summary>
    public void InvokeOnSaveData()
    {
        if (OnSaveData != null)
        {
            OnSaveData.Invoke();
        }
        else
        {
            Debug.LogError("Data Manager: save event is null");
        }   
    }

    /// <summary>
    /// Holds the registered scene sets and reports each loaded scene back to the handler paired
    /// with it in SetLoadingQueues.
    /// </summary>
    private SceneLoadingQueueManager sceneLoadingQueueManager = new SceneLoadingQueueManager();
    /// <summary>
    /// Static list of extra mode flags; the add and remove methods keep each flag at most once, and
    /// only ClearModeAdditional empties it.
    /// </summary>
    private static List<GameModeAdditional> currentModeAdditional = new List<GameModeAdditional>();
    private MapMagicData mapMagicData;

    //MapMagic

    private static GameObject splashScreen;
    public GameObject m_scenesceneLoader;

    private static TextMeshProUGUI currentText;
    private static Slider progressBar;

    [SerializeField] public Texture2D baseScreenTexture;

    public float saveScreenTextureSizeFactor = 0.5f;

    /// <summary>
    /// Tip panel shown during long loads; Update rotates its text while both it and the splash are
    /// visible.
    /// </summary>
    [SerializeField] private CanvasGroup takeWhile;

    [SerializeField] private GameObject takeWhileText;

    /// <summary>
    /// Seconds between tip changes; with 30, a tip shown at second 0 is replaced on the first
    /// Update after second 30.
    /// </summary>
    [SerializeField] private int timeToWaitForNewTip = 30;
    
    private DateTime tipShownTime;
    /// <summary>
    /// Index of the last FAQ entry drawn; the same number selects both the question and its answer.
    /// </summary>
    private int lastQuestion;

    [SerializeField] private GameObject startGameButton;
    [SerializeField] private DragableObject.SnapMode pickupsSnapMode = DragableObject.SnapMode.Off;

    public SceneSet lastscene;
    /// <summary>
    /// Set by the new-game and tutorial entry points and cleared by the first intro or terrain
    /// handler that sees it, so the terrain wait in OnTerrainLoaded starts only once per new game.
    /// </summary>
    private static bool isLoadNewGame;

    public bool GameStarted;

    /// <summary>
    /// createNewGame marks a fresh game and gates OnNewGame; isLoadData marks restoring a save.
    /// Both are static, are read by Settings when an instance starts, and are cleared in
    /// ClickStartButton.
    /// </summary>
    public static bool createNewGame;
    public static bool isLoadData = false;

    //SaveFog
    public static bool loadFogScene;

    /// <summary>
    /// True while new freeplay terrain is being set up; the map-generation waits keep waiting until
    /// it is cleared through MapMagicWorkingFreeplay.
    /// </summary>
    private bool mapMagicWorkingFreeplay;
    private string url;
    /// <summary>
    /// Current save and load permissions, plus a snapshot of them taken by
    /// SaveLastStateOfCanSaveLoad for a later restore.
    /// </summary>
    private bool canSave = true;
    private bool canLoad = true;
    private bool canSaveLastState = true;
    private bool canLoadLastState = true;

    private SaveFileManager saveFileManager = new SaveFileManager();

    public SaveFileManager SaveFileManager
    {
        get { return saveFileManager; }
    }

    private Evlemex.OccupyMars.Core.PlayerPrefsManager playerPrefsManager = new Evlemex.OccupyMars.Core.PlayerPrefsManager();

    public Evlemex.OccupyMars.Core.PlayerPrefsManager PlayerPrefsManager
    {
        get { return playerPrefsManager; }
    }

    public MapMagicData MapMagicData
    {
        get { return mapMagicData; }
    }

    public bool MapMagicWorkingFreeplay
    {
        get { return mapMagicWorkingFreeplay; }
        set { mapMagicWorkingFreeplay = value; }
    }

    public DragableObject.SnapMode PickupsSnapMode
    {
        get { return pickupsSnapMode; }
        set { pickupsSnapMode = value; }
    }

    /// <summary>
    /// Reads the static splash root, which is assigned only in Settings or LoadMenuTerrain; before
    /// either of them runs there is no object to read.
    /// </summary>
    public bool IsLoadingScreenActive
    {
        get { return splashScreen.activeSelf; }
    }

    public void SetMode(GameMode mode)
    {
        currentMode = mode;
    }

    public GameMode GetMode()
    {
        return currentMode;
    }

    /// <summary>
    /// True only when a last-save tag is stored and a save with that name is still present.
    /// </summary>
    public bool SaveWithLastSaveTagExists()
    {
        if (!PlayerPrefsManager.HasLastSaveTag())
        {
            return false;
        }

        return SaveFileManager.HasSaveWithName(PlayerPrefsManager.GetLastSaveTag());
    }

    /// <summary>
    /// A flag already in the list is ignored, so repeated calls leave a single entry.
    /// </summary>
    public void AddModeAdditional(GameModeAdditional mode)
    {
        if (!currentModeAdditional.Contains(mode))
        {
            currentModeAdditional.Add(mode);
        }
    }

    public void RemoveModeAdditional(GameModeAdditional mode)
    {
        if (currentModeAdditional.Contains(mode))
        {
            currentModeAdditional.Remove(mode);
        }
    }

    /// <summary>
    /// Returns the live static list rather than a copy, so a caller that changes it changes the
    /// current mode flags.
    /// </summary>
    public List<GameModeAdditional> GetModeAdditional()
    {
        return currentModeAdditional;
    }

    public void ClearModeAdditional()
    {
        currentModeAdditional.Clear();
    }

    /// <summary>
    /// The surviving instance sets the invariant culture before the save file manager is
    /// initialised and registers every scene set here, before any entry point can ask for one. A
    /// later copy resets the survivor's during-save state, marks itself destroyed so Start and
    /// OnDestroy skip the scene event wiring, and destroys its object immediately.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // DontDestroyOnLoad keeps this object through single-mode scene loads, which is how
            // the manager outlives every scene change it triggers.
            DontDestroyOnLoad(this);
        }
        else
        {
            Instance.saveFileManager.ResetDuringSave();
            destroyed = true;
            DestroyImmediate(gameObject);
            return;
        }

        Debug.Log("Run Time: " + DateTime.Now.ToUniversalTime().ToLongDateString() + " " +
                  DateTime.Now.ToUniversalTime().ToLongTimeString() + " | Version: " + Application.version);
        // Invariant culture keeps number and date formatting in save files independent of the
        // player's system locale.
        saveFileManager.SetCulture(CultureInfo.InvariantCulture);
        // Tips stay hidden until a loading path turns them on.
        takeWhile.gameObject.SetActive(false);
        tipShownTime = DateTime.Now;
        saveFileManager.Init(this);
        sceneLoadingQueueManager.Init(this);
        SetLoadingQueues();
        LoadPrefsFromFile();

        Language.Init();
    }

    /// <summary>
    /// For the surviving instance, hooks scene load and unload notifications and then reads the
    /// splash UI through Settings.
    /// </summary>
    private void Start()
    {
        tipShownTime = DateTime.Now;
        if (!destroyed)
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;

            Settings();
        }
    }

    /// <summary>
    /// Unhooks only what Start hooked; a destroyed copy never subscribed.
    /// </summary>
    private void OnDestroy()
    {
        if (!destroyed)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }
    }

    /// <summary>
    /// Copies flags kept in the ES2 player profile into PlayerPrefsManager. The two booleans only
    /// ever set their flag, so a stored false or a missing key leaves the current preference as it
    /// is; the save index and last-save tag are copied only when present.
    /// </summary>
    private void LoadPrefsFromFile()
    {
        if (ES2.Exists("playerProfile?tag=tutorialFinished") && ES2.Load<bool>("playerProfile?tag=tutorialFinished"))
        {
            PlayerPrefsManager.SetBaseTutorialsCompleted();
        }
        if (ES2.Exists("playerProfile?tag=campaignFinished") && ES2.Load<bool>("playerProfile?tag=campaignFinished"))
        {
            PlayerPrefsManager.SetCampaignFinished();
        }
        if (ES2.Exists("playerProfile?tag=defaultSaveIndex"))
        {
            PlayerPrefsManager.SetDefaultSaveIndex(ES2.Load<int>("playerProfile?tag=defaultSaveIndex"));
        }
        if (ES2.Exists("playerProfile?tag=lastSaveTag"))
        {
            PlayerPrefsManager.SetLastSaveTag(ES2.Load<string>("playerProfile?tag=lastSaveTag"));
        }
            // Writes the preferences set above to disk.
            PlayerPrefs.Save();
    }

    // Read/Write state of local variables

    public void RestoreLastStateOfCanSaveLoad()
    {
        // Puts back the values captured by SaveLastStateOfCanSaveLoad and re-arms the capture.
        // Example: CanSave is true, the snapshot records true, BlockCanSaveLoad sets it to false,
        // a second snapshot call is ignored, and this call sets it back to true.
        CanSave = canSaveLastState;
        CanLoad = canLoadLastState;

        saveStateChanged = false;
    }

    /// <summary>
    /// Records the current permissions only once; further calls do nothing until
    /// RestoreLastStateOfCanSaveLoad runs, so nested blocks restore the state from before the first
    /// one.
    /// </summary>
    public void SaveLastStateOfCanSaveLoad()
    {
        if (!saveStateChanged)
        {
            canSaveLastState = CanSave;
            canLoadLastState = CanLoad;

            saveStateChanged = true;
        }
    }

    /// <summary>
    /// Only turns flags off; passing false leaves that flag as it was instead of enabling it.
    /// </summary>
    public void BlockCanSaveLoad(bool blockCanSave = true, bool bloackCanLoad = true)
    {
        if (blockCanSave)
        {
            CanSave = false;
        }
        if (bloackCanLoad)
        {
            CanLoad = false;
        }
    }

    /// <summary>
    /// Mirror of BlockCanSaveLoad: true enables the flag, false leaves it unchanged.
    /// </summary>
    public void UnblockCanSaveLoad(bool unblockCanSave, bool unbloackCanLoad)
    {
        if (unblockCanSave)
        {
            CanSave = true;
        }
        if (unbloackCanLoad)
        {
            CanLoad = true;
        }
    }

    /// <summary>
    /// Editor context-menu shortcut that re-enables both saving and loading.
    /// </summary>
    [ContextMenu("UnblockCanSave")]
    public void UnblockCanSaveLoad()
    {
        UnblockCanSaveLoad(true, true);
    }

    /// <summary>
    /// Finds the splash UI by child position, so the hierarchy must keep that order. If a load or a
    /// new game is already flagged when this runs, the splash is shown at 40% with the second info
    /// text, and the cursor is hidden and locked.
    /// </summary>
    private void Settings()
    {
        splashScreen = transform.GetChild(0).gameObject;
        progressBar = splashScreen.transform.GetChild(1).GetComponent<Slider>();
        currentText = splashScreen.transform.GetChild(2).GetComponent<TextMeshProUGUI>();

        mapMagicData = GetComponent<MapMagicData>();
        if (isLoadData || createNewGame)
        {
            progressBar.value = 0.4f;
            splashScreen.SetActive(true);
            currentText.text = Language.Get(infoTextList[1]);
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
    }

    /// <summary>
    /// Starts the saved-data restore coroutine; intro later makes checkingMapMagick pick the
    /// intro-base building loader.
    /// </summary>
    private void EventLoad(bool intro)
    {
        StartCoroutine(Load(intro));
    }

    /// <summary>
    /// Names of the scenes currently loaded, kept in step by the scene callbacks; a name loaded
    /// twice appears twice, and each unload removes one copy.
    /// </summary>
    protected List<string> actualLoadedScenes = new List<string>();

    /// <summary>
    /// Records the scene and lets the queue manager advance, update the bar and call the handler
    /// paired with this scene.
    /// </summary>
    private void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
    {
        actualLoadedScenes.Add(_scene.name);
        sceneLoadingQueueManager.OnSceneLoaded(_scene, _mode, progressBar);
    }

    /// <summary>
    /// Clears the unloading flag only once no tracked scene is left loaded.
    /// </summary>
    private void OnSceneUnloaded(Scene _scene)
    {
        actualLoadedScenes.Remove(_scene.name);
        if (duringSceneUnloading && actualLoadedScenes.Count == 0)
        {
            duringSceneUnloading = false;
        }
    }

    /// <summary>
    /// Set true at the end of Load; WaitForEverythingReady holds back the start button until then
    /// whenever a save is being loaded.
    /// </summary>
    private bool dataLoaded = false;

    /// <summary>
    /// Handler for new1, which most scene sets list first. It sleeps the local player if one
    /// exists, restarts the sound manager, reloads the standard coordinates, moves the bar to 50%
    /// and marks the game as not started. The double collect around a finalizer wait also frees
    /// objects that are only released once their finalizers have run.
    /// </summary>
    public void OnMainSceneLoaded()
    {
        if (GameController.LocalPlayer)
            GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();

        if (MonoSingleton<SoundManager>.Instance)
            MonoSingleton<SoundManager>.Instance.Start();
        
        StandardCords.LoadCords();

        progressBar.value = 0.5f;
        GameStarted = false;
        BetterDebug.Log("DataManager", "<color=orange>DataManager :: OnMainSceneLoaded()</color>");
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    /// <summary>
    /// Only collects garbage once the freeplay-after-intro scene has arrived.
    /// </summary>
    public void OnfreeplayAfterIntroLoaded()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    /// <summary>
    /// Shared handler for every tutorial scene set: turns occlusion culling off and waits for
    /// terrain generation, if there is any, before showing the start button.
    /// </summary>
    public void OnLoadedPowerTuTScene()
    {
        GameController.WorldCamera.useOcclusionCulling = false;
        StartCoroutine(CheckingMapMagickTutorial());
    }

    /// <summary>
    /// Reading Academy.Instance creates the ML-Agents academy if it does not exist yet. This path
    /// restores no save, so after the intro text and an empty bar it goes straight to the start
    /// button.
    /// </summary>
    public void OnIntroBaseLoaded()
    {
        var agent = Academy.Instance;
        GameController.WorldCamera.useOcclusionCulling = true;
        MonoSingleton<Statistics.GlobalStatistics>.Instance.UnassignEvents();
        isLoadNewGame = false;
        currentText.text = Language.Get(infoTextList[2]);
        progressBar.value = 0;

        WaitForStart();
    }

    /// <summary>
    /// Blocks the pause menu until ClickStartButton unblocks it. A new game initialises the base
    /// and shows the start button at once; a saved game initialises the base for loading and runs
    /// Load with intro set, which ends in the intro-base building loader.
    /// </summary>
    public void OnIntroBaseNewSystemLoaded()
    {
        MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.Blocked = true;

        var agent = Academy.Instance;
        GameController.WorldCamera.useOcclusionCulling = true;
        MonoSingleton<Statistics.GlobalStatistics>.Instance.UnassignEvents();
        isLoadNewGame = false;
        currentText.text = Language.Get(infoTextList[2]);
        progressBar.value = 0;

        if (!isLoadData)
        {
            MonoSingleton<Evlemex.OccupyMars.IntroBaseNewSystem.IntroBaseNewSystemInitializer>.Instance.InitBase();
            WaitForStart();
        }
        else
        {
            MonoSingleton<Evlemex.OccupyMars.IntroBaseNewSystem.IntroBaseNewSystemInitializer>.Instance.InitBaseLoad();
            EventLoad(true);
        }

        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }
    /// <summary>
    /// True while the save file manager reports a save in progress.
    /// </summary>
    public bool GetIsDuringSave()
    {
        return SaveFileManager.currentlySaving;
    }

    /// <summary>
    /// Set from outside through DuringSceneUnloading and cleared by OnSceneUnloaded once no tracked
    /// scene is left.
    /// </summary>
    bool duringSceneUnloading = false;

    public bool DuringSceneUnloading
    {
        get { return duringSceneUnloading; }
        set { duringSceneUnloading = value; }
    }

    public void OnDestroyedBaseLoaded()
    {
        BetterDebug.Log("DataManager", "<color=orange>DataManager :: OnDestroyedBaseLoaded()</color>");
        GameController.WorldCamera.useOcclusionCulling = false;
    }

    /// <summary>
    /// Last handler of the destroyed-base set; it shows the start button without waiting for map
    /// generation.
    /// </summary>
    public void OnDestroyedBaseQuestsLoaded()
    {
        WaitForStart();
    }

    /// <summary>
    /// For a fresh campaign only, allows world shifting and starts the cutscene that follows the
    /// explosion; a loaded save skips both.
    /// </summary>
    public void OnCampaignLoaded()
    {
        BetterDebug.Log("DataManager", "<color=orange>DataManager :: OnCampaignLoaded()</color> ");
        
        if (!isLoadData)
        {
            WorldShifter.CanShift = true;
            GameControllerSecond.CutscenesDirectors.StartCutsceneAfterExplode();
        }
    }

    /// <summary>
    /// Shows the splash with child 0 on and child 4 off, turns off the background music flag and
    /// marks the game as not started while the menu terrain is still loading.
    /// </summary>
    public void OnMenuLoaded()
    {
        MonoSingleton<SoundManager>.Instance.background = false;
        GameStarted = false;
        splashScreen.SetActive(true);
        splashScreen.transform.GetChild(0).gameObject.SetActive(true);
        splashScreen.transform.GetChild(4).gameObject.SetActive(false);
        BetterDebug.Log("DataManager", "<color=orange>DataManager :: OnMenuLoaded()</color>");
    }

    /// <summary>
    /// A saved freeplay restores its own setup. A new one keeps a seed that was already chosen,
    /// where -1 means none was; in that case one is drawn with the integer Random.Range, whose
    /// upper bound is exclusive, giving 1 to 89999999.
    /// </summary>
    public void OnFreeplayLoaded()
    {
        if (isLoadData)
        {
            MonoSingleton<Freeplay.FreeplaySetup>.Instance.LoadFreeplayOnSceneLoaded();
        }
        else
        {
            if (Freeplay.Data.FreeplayStartConditions.SEED_NUMBER == -1)
            {
                Freeplay.Data.FreeplayStartConditions.SEED_NUMBER = Random.Range(1, 90000000);
            }

            MonoSingleton<Freeplay.FreeplaySetup>.Instance.SetupFreeplay();
        }

        GameController.WorldCamera.useOcclusionCulling = false;
    }

    public void OnOlympusLoaded()
    {
    }

    /// <summary>
    /// Prepares MapMagic for instant infinite generation and item drops. Freeplay either restores
    /// the saved terrain and runs Load without the intro flag, or flags freeplay setup as running
    /// and builds new terrain; other modes just enable MapMagic.
    /// </summary>
    public void OnTerrainLoaded()
    {
        WorldShifter.CanShift = false;
        MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.instantGenerate = true;
        MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.guiInfiniteTerrains = true;
        MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.GetComponent<MMItemDropTable>().SetupItems();
        BetterDebug.Log("DataManager", "<color=orange>DataManager :: OnTerrainLoaded()</color> ");
        Debug.Log($"[Startup] Terrain loaded for {GetMode()} mode");

        if (GetMode() == GameMode.FreePlay)
        {
            if (isLoadData)
            {
                mapMagicData.LoadFreeplayTarrain();
                EventLoad(false);
            }
            else
            {
                mapMagicWorkingFreeplay = true;
                mapMagicData.SetupFreeplayTerrain();
            }
        }
        else
        {
            MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.instantGenerate = true;
            MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.enabled = true;
        }

        // For the first terrain of a new game, generation is refreshed and waited on before the
        // start button appears; clearing isLoadNewGame stops a later terrain scene from starting a
        // second wait.
        if (createNewGame && isLoadNewGame)
        {
            isLoadNewGame = false;
            BetterDebug.Log("DataManager", "*** LOAD SCENE TERRAIN ***");
            currentText.text = Language.Get(infoTextList[2]);
            progressBar.value = 0;

            MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.Refresh();
            StartCoroutine(checkingMapMagick(false));
        }
    }

    public void OnIntroTerrainLoaded()
    {
        Debug.Log("<color=orange>DataManager :: OnIntroTerrainLoaded()</color>");
    }

    /// <summary>
    /// Makes the menu UI scene active and hides the splash, turning child 0 back on and child 4 off
    /// for the next loading screen.
    /// </summary>
    public void OnMenuTerrainLoaded()
    {
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("mainMenuNewUI"));
        GameStarted = false;
        splashScreen.SetActive(false);
        splashScreen.transform.GetChild(0).gameObject.SetActive(true);
        splashScreen.transform.GetChild(4).gameObject.SetActive(false);
        Debug.Log("<color=orange>DataManager :: OnMenuTerrainLoaded()</color>");
    }

    public void OnStartSceneLoaded()
    {
    }

    /// <summary>
    /// If the stored profile suit value is 3, it is reset to 0 and saved; any other value is left
    /// as it is. Each new game, tutorial and freeplay start calls this.
    /// </summary>
    public void clearHeavy()
    {
        PlayerProfileData data = PlayerProfileDataLoader.GetPlayerProfileData();
        if (data.playerSuit == 3)
        {
            data.playerSuit = 0;
            PlayerProfileDataLoader.SavePlayerData(data);
        }
    }

    /// <summary>
    /// Starts a fresh campaign through the new intro base. Input and suit are reset, data files are
    /// cleared, and the mode with its extra flags is written under the GameData tags so a later
    /// load can read them. The new-game-started tag is stored as 0 here, while StartOnlyCampaign
    /// and save loads store 1.
    /// </summary>
    public void NewGame()
    {
        GameControllerSecond.RewiredInput.setDefaultInput();
        clearHeavy();

        BetterDebug.Log("DataManager", "*** START NEW GAME ***");
        splashScreen.SetActive(true);
        MonoSingleton<RGBcontroller>.Instance.LightKeySet(SetOfKeys.LoadingScreen);
        currentText.text = Language.Get(infoTextList[0]);
        // createNewGame makes WaitForStart raise OnNewGame; isLoadNewGame is used up by the first
        // intro or terrain handler.
        createNewGame = true;
        isLoadNewGame = true;

        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;
        PlayerPrefsManager.SetNewGameStartedTag(0);

        saveFileManager.ClearDataFiles();

        SetMode(GameMode.Campaign);
        AddModeAdditional(GameModeAdditional.AfterIntro);

        ES2.Save(GetMode(), "GameData?tag=GameMode");
        ES2.Save(GetModeAdditional().ToArray(), "GameData?tag=GameModeAdditional");

        // Static trailer state from a previous session would otherwise carry over into the new
        // world.
        SemiTrailerData.clear();
        Trailer.isOnDropZone = false;
        Trailer.IsOnRestrictedArea = false;

        BetterDebug.Log("DataManager", "*** START LOAD SCENE ***");
        sceneLoadingQueueManager.StartLoadingScenes(SceneSet.IntroNewSystem, progressBar, LoadSceneMode.Single);
        takeWhile.gameObject.SetActive(true);
    }

    /// <summary>
    /// Loads the campaign set directly. Unlike NewGame, it forces isLoadData off, does not add
    /// AfterIntro and does not write the mode to ES2.
    /// </summary>
    public void StartOnlyCampaign()
    {
        clearHeavy();

        splashScreen.SetActive(true);
        currentText.text = Language.Get(infoTextList[0]);
        createNewGame = true;
        isLoadNewGame = true;

        isLoadData = false;

        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;

        saveFileManager.ClearDataFiles();

        SetMode(GameMode.Campaign);
        PlayerPrefsManager.SetNewGameStartedTag(1);

        SemiTrailerData.clear();
        Trailer.isOnDropZone = false;
        Trailer.IsOnRestrictedArea = false;

        sceneLoadingQueueManager.StartLoadingScenes(SceneSet.Standard, progressBar, LoadSceneMode.Single);
    }
    
    /// <summary>
    /// Reloads the last tutorial only when it was the power management one; any other stored scene
    /// set is ignored. Time is frozen first, as in BeginStartTutorial.
    /// </summary>
    public void LoadLastScene()
    {
        if (lastscene == SceneSet.TuTPowManagment)
        {
            Time.timeScale = 0f;
            Instance.ActiveSplashscreen(true);
            Instance.LoadScenSet(SceneSet.TuTPowManagment);
        }
    }

    /// <summary>
    /// Starts a tutorial scene set with time frozen. createNewGame is false, so OnNewGame is not
    /// raised, while isLoadNewGame is true. The set is kept in lastscene for LoadLastScene, and
    /// because timeScale is 0, the later waits in this chain count frames or real time.
    /// </summary>
    public void BeginStartTutorial(SceneSet sceneSet)
    {
        saveFileManager.ClearDataFiles();
        
        GameControllerSecond.RewiredInput.setDefaultInput();
        clearHeavy();

        MonoSingleton<RGBcontroller>.Instance.LightKeySet(SetOfKeys.LoadingScreen);

        // Time stays frozen for the whole tutorial load; ClickStartButton sets it back to 1.
        Time.timeScale = 0f;
        Instance.ActiveSplashscreen(true);
        Instance.lastscene = sceneSet;
        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;
        createNewGame = false;
        isLoadNewGame = true;
        SetMode(GameMode.Tutorial);
        DiscordController.Instance.UpdateActivity(DiscordController.Instance.desList[3]);
        takeWhile.gameObject.SetActive(true);
        Instance.LoadScenSet(sceneSet);
    }

    /// <summary>
    /// Starts a new freeplay world. Saving and loading are re-enabled and data files cleared, and
    /// the mode and flags are written to ES2 before the Freeplay set loads. afterIntro adds the
    /// AfterIntro flag, but flags already in the static list are not removed here; loadSceneMode
    /// lets NewFreePlayAdditive load on top of the current scenes.
    /// </summary>
    public void NewFreePlay(bool afterIntro = false, LoadSceneMode loadSceneMode = LoadSceneMode.Single)
    {
        GameControllerSecond.RewiredInput.setDefaultInput();
        clearHeavy();

        splashScreen.SetActive(true);

        MonoSingleton<RGBcontroller>.Instance.LightKeySet(SetOfKeys.LoadingScreen);
        Trailer.isOnDropZone = false;
        Trailer.IsOnRestrictedArea = false;
        currentText.text = Language.Get(infoTextList[0]);
        createNewGame = true;
        isLoadNewGame = true;
        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;
        UnblockCanSaveLoad(true, true);
        saveFileManager.ClearDataFiles();

        SetMode(GameMode.FreePlay);
        if (afterIntro)
        {
            AddModeAdditional(GameModeAdditional.AfterIntro);
        }

        ES2.Save(GetMode(), "GameData?tag=GameMode");
        ES2.Save(GetModeAdditional().ToArray(), "GameData?tag=GameModeAdditional");

        sceneLoadingQueueManager.StartLoadingScenes(SceneSet.Freeplay, progressBar, loadSceneMode);
        takeWhile.gameObject.SetActive(true);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    public void NewFreePlayAdditive()
    {
        NewFreePlay(false, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Editor shortcut that shows the loading screen, clears data files and jumps straight into the
    /// destroyed-base quest.
    /// </summary>
    [ContextMenu("ContextMenu Run DestroyedBaseQuest")]
    public void ContextMenuRunDestroyedBaseQuest()
    {
        GameControllerSecond.RewiredInput.setDefaultInput();

        splashScreen.SetActive(true);

        MonoSingleton<RGBcontroller>.Instance.LightKeySet(SetOfKeys.LoadingScreen);

        currentText.text = Language.Get(infoTextList[0]);

        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;

        saveFileManager.ClearDataFiles();

        takeWhile.gameObject.SetActive(true);
        StartDestroyedBase();
    }

    /// <summary>
    /// Blocks saving but keeps loading allowed, marks the campaign as after the intro with the
    /// destroyed-base quest, stores both in ES2 and loads the destroyed-base set, whose last scene
    /// leads to the start button.
    /// </summary>
    public void StartDestroyedBase()
    {
        BlockCanSaveLoad(true, false);

        SetMode(GameMode.Campaign);
        AddModeAdditional(GameModeAdditional.AfterIntro);
        AddModeAdditional(GameModeAdditional.DestroyedBaseQuest);

        ES2.Save(GetMode(), "GameData?tag=GameMode");
        ES2.Save(GetModeAdditional().ToArray(), "GameData?tag=GameModeAdditional");

        sceneLoadingQueueManager.StartLoadingScenes(SceneSet.DestroyedBaseAfterIntro, progressBar, LoadSceneMode.Single);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }



    /// <summary>
    /// Marks the campaign as finished, sets or removes the destroyed-base quest flag to match the
    /// argument, clears saved building data and loads the single freeplay-after-intro scene; the
    /// mode itself is not changed here.
    /// </summary>
    public void FreeplayAfterIntro(bool isDestroyedBase)
    {
        PlayerPrefsManager.SetCampaignFinished();

        if (isDestroyedBase)
        {
            AddModeAdditional(GameModeAdditional.DestroyedBaseQuest);
        }
        else
        {
            RemoveModeAdditional(GameModeAdditional.DestroyedBaseQuest);
        }

        PlayerPrefs.Save();
        splashScreen.SetActive(true);
        currentText.text = Language.Get(infoTextList[0]);
        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;
        BuildingData.ClearSaveData();
        takeWhile.gameObject.SetActive(true);
        sceneLoadingQueueManager.StartLoadingScenes(SceneSet.FreeplayAfterIntro, progressBar, LoadSceneMode.Single);
    }

    /// <summary>
    /// Reads the splash root itself instead of relying on Settings, shows child 4 in place of child
    /// 0, hides the tips and loads the menu terrain additively; OnMenuTerrainLoaded later swaps the
    /// two children back.
    /// </summary>
    public void LoadMenuTerrain()
    {
        splashScreen = transform.GetChild(0).gameObject;
        splashScreen.transform.GetChild(0).gameObject.SetActive(false);
        splashScreen.transform.GetChild(4).gameObject.SetActive(true);
        splashScreen.SetActive(true);
        takeWhile.gameObject.SetActive(false);
        sceneLoadingQueueManager.LoadSceneInstantly("MainMenuTeren", LoadSceneMode.Additive, progressBar);
    }

    /// <summary>
    /// Requests the campaign set with LoadSceneMode.Single, so the scenes that are open now are
    /// replaced.
    /// </summary>
    public void UnloadAllBaseScene()
    {
        Instance.sceneLoadingQueueManager.StartLoadingScenes(SceneSet.Standard, progressBar, LoadSceneMode.Single);
    }

    /// <summary>
    /// Starts loading the terrain scene additively with activation held back, so Unity keeps it at
    /// its final stage until allowSceneActivation becomes true; the completed callback runs once it
    /// activates.
    /// </summary>
    private IEnumerator PrepareTerrainScene()
    {
        terrainSceneAO = SceneManager.LoadSceneAsync("Teren", LoadSceneMode.Additive);
        terrainSceneAO.allowSceneActivation = false;
        terrainSceneAO.completed += TerrainSceneAO_completed;
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Acts only on a terrain load that is still being held. Allowing activation lets the operation
    /// finish so the scene can then be unloaded, and the callback is removed first so it does not
    /// touch the world-shift flag.
    /// </summary>
    public void StopLoadingTerrainScene()
    {
        if (terrainSceneAO != null && !terrainSceneAO.allowSceneActivation)
        {
            terrainSceneAO.completed -= TerrainSceneAO_completed;
            terrainSceneAO.allowSceneActivation = true;
            sceneLoadingQueueManager.UnloadScene("Teren");
        }
    }

    /// <summary>
    /// Completing while activation is still off is unexpected and is only logged; in either case
    /// world shifting is turned off once the terrain is in.
    /// </summary>
    private void TerrainSceneAO_completed(AsyncOperation obj)
    {
        if (!obj.allowSceneActivation)
        {
            Debug.LogError("Somehow terrain scene was activated before allowSceneActivation was set to true. Ask unity why.");
        }

        WorldShifter.CanShift = false;
    }

    /// <summary>
    /// StartCoroutine runs PrepareTerrainScene up to its first yield at once, so terrainSceneAO is
    /// already set when the next line allows activation. The intro base scene is then unloaded, and
    /// unused assets and garbage are released.
    /// </summary>
    public void EnableTerrainScene()
    {
        StartCoroutine(PrepareTerrainScene());
        terrainSceneAO.allowSceneActivation = true;
        sceneLoadingQueueManager.UnloadScene("IntroBaseSceneNewSystem");
        Resources.UnloadUnusedAssets();
        
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    /// <summary>
    /// The pending terrain load shared by the prepare, stop, cutscene and menu paths; it is null
    /// when none is pending.
    /// </summary>
    AsyncOperation terrainSceneAO;

    /// <summary>
    /// Needs terrainSceneAO from EnableTerrainScene or PrepareTerrainScene. It activates the
    /// terrain, unloads the intro base, clears data files and every inventory, grants the starting
    /// items again and reconnects statistics. Then it loads the destroyed base additively through a
    /// one-scene queue under SceneSet.None.
    /// </summary>
    public void LoadAfterCutscene()
    {
        WorldShifter.CanShift = false;
    
        terrainSceneAO.allowSceneActivation = true;
        sceneLoadingQueueManager.UnloadScene("IntroBaseSceneNewSystem");

        List<SceneLoadingQueueManager.SceneQueueElement> scenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("DestroyedBase", OnDestroyedBaseLoaded)
        };

        saveFileManager.ClearDataFiles();

        MonoSingleton<InventoryController>.Instance.RemoveItemsFromAllInvnetories();
        StartCoroutine(InventoryController.Instance.gameObject.GetComponent<StartupItems>().Start());
        MonoSingleton<Statistics.GlobalStatistics>.Instance.AssignEvents();
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(scenes, SceneSet.None));
        sceneLoadingQueueManager.FindCurrentLoadQueue(SceneSet.None);
        // FindCurrentLoadQueue selects the queue just added, so GetCurrentName gives its single
        // DestroyedBase entry.
        sceneLoadingQueueManager.LoadSceneInstantly(sceneLoadingQueueManager.CurrentLoadQueue.GetCurrentName(), LoadSceneMode.Additive, progressBar);
        terrainSceneAO = null;
        
        // Adds the helmet-only layer to the camera mask with a bitwise OR, leaving all other
        // layers as they were.
        GameController.WorldCamera.cullingMask |= 1 << Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.ONLY_HELMET;
    }

    /// <summary>
    /// First step of loading a save: sets isLoadData, clears trailer state and shows the loading
    /// screen with tips. OnLoadGameAfterCopyFiles then reads the mode from the save folder.
    /// </summary>
    public void OnLoadGame()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        isLoadData = true;
        
        Trailer.isOnDropZone = false;
        Trailer.IsOnRestrictedArea = false;
        SemiTrailerData.clear();

        splashScreen.SetActive(true);

        MonoSingleton<RGBcontroller>.Instance.IsLoading = true;
        MonoSingleton<RGBcontroller>.Instance.LightKeySet(SetOfKeys.LoadingScreen);
        takeWhile.gameObject.SetActive(true);
        currentText.text = Language.Get(infoTextList[0]);
        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;
    }

    /// <summary>
    /// Reads the mode and extra flags from the save's own folder, merging the flags into the static
    /// list without duplicates, and reads the energy flags from the unprefixed GameData file when
    /// present. Freeplay saves load the Freeplay set. Campaign saves release any held terrain load,
    /// then either restart the destroyed-base quest as a fresh start with isLoadData cleared, or
    /// load the new intro base set with isLoadData still on.
    /// </summary>
    public void OnLoadGameAfterCopyFiles()
    {
        CanSave = true;
        SetMode(ES2.Load<GameMode>($"SaveData/{saveFileManager.ActualSaveNameInFolder}/GameData?tag=GameMode"));

        if (ES2.Exists($"SaveData/{saveFileManager.ActualSaveNameInFolder}/GameData?tag=GameModeAdditional"))
        {
            List<GameModeAdditional> modesAdditional = new List<GameModeAdditional>();
            modesAdditional.AddRange(ES2.LoadArray<GameModeAdditional>($"SaveData/{saveFileManager.ActualSaveNameInFolder}/GameData?tag=GameModeAdditional"));

            for (int i = 0; i < modesAdditional.Count; i++)
            {
                AddModeAdditional(modesAdditional[i]);
            }
        }

        if (ES2.Exists("GameData?tag=CanProduceEnergy"))
        {
            // Both energy keys are read once the first one exists, so the code expects them to be
            // saved together.
            MainTimeControler.powerManager.canProduceEnergy = ES2.Load<bool>("GameData?tag=CanProduceEnergy");
            MainTimeControler.powerManager.canProduceEnergyLastUpdate = ES2.Load<bool>("GameData?tag=CanProduceEnergyLast");
        }
        
        PlayerPrefsManager.SetNewGameStartedTag(1);
        
        if (GetMode() == GameMode.FreePlay)
        {
            sceneLoadingQueueManager.StartLoadingScenes(SceneSet.Freeplay, progressBar, LoadSceneMode.Single);
        }
        else
        {
            StopLoadingTerrainScene();
            if (GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
            {
                isLoadData = false;
                StartDestroyedBase();
            }
            else
            {
                sceneLoadingQueueManager.StartLoadingScenes(SceneSet.IntroNewSystem, progressBar, LoadSceneMode.Single);
            }
        }
    }

    /// <summary>
    /// Restores world state for a saved game. Time is resumed and one frame passes before each
    /// spawned-object controller loads its data; the map-generation wait then runs alongside. After
    /// 0.1 seconds OnLoadData is raised and dataLoaded is set, which WaitForEverythingReady needs
    /// before the start button can appear.
    /// </summary>
    private IEnumerator Load(bool intro)
    {
        dataLoaded = false;
        WorldShifter.CanShift = false;
        CanSave = true;

        Time.timeScale = 1;
        yield return null;

        SemiTrailerData.LoadSemiTrailers();
        MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.Load();
        MonoSingleton<GameControllerSecond>.Instance.QuestEventSystemObjectController.Load();
        MonoSingleton<GameControllerSecond>.Instance.LandMarkSpawnedObjectController.Load();
        MonoSingleton<GameControllerSecond>.Instance.MeteoriteEventSystemObjectController.Load();
        MonoSingleton<GameControllerSecond>.Instance.SandstormObjectController.Load();
        MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.Load();
        MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.Load();
        MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.Load();
        MonoSingleton<GameControllerSecond>.Instance.MinigameObjectController.Load();
        MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.Load();
        StartCoroutine(checkingMapMagick(intro));

        yield return new WaitForSeconds(0.1f);

        if (OnLoadData != null)
        {
            OnLoadData();
        }
        else
        {
            Debug.LogError("Data Manager: load event is null");
        }

        dataLoaded = true;
    }
    private IEnumerator LoadScene()
    {
        progressBar.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        {
            AsyncOperation _ao = SceneManager.LoadSceneAsync("new1");

            while (_ao.progress <= 0.9f)
            {
                progressBar.value = _ao.progress;
                yield return null;
            }
        }
        yield return new WaitForSeconds(0.1f);
        MonoSingleton<SoundManager>.Instance.Mute();
    }

    private void NextStep()
    {
        if (indexText < infoTextList.Count - 1)
        {
            indexText++;
            currentText.text = Language.Get(infoTextList[indexText]);
            progressBar.value = 0;
            StartCoroutine(fillProgressBar(1f));
        }
        else
        {
            splashScreen.SetActive(false);
            ChangeUIMask(false);
        }
    }

    private IEnumerator fillProgressBar(float _time)
    {
        yield return new WaitForSeconds(1);
        while (progressBar.value < 1)
        {
            progressBar.value += 0.1f;
            yield return new WaitForSecondsRealtime(_time);
        }
    }


    /// <summary>
    /// Waits first until MapMagic has a child or has begun generating, so the frames before
    /// generation starts are not taken as done, then until generation ends and freeplay setup is
    /// cleared. A save load then restores buildings and items through the intro or normal queue; a
    /// new game goes straight to WaitForEverythingReady.
    /// </summary>
    private IEnumerator checkingMapMagick(bool intro)
    {
        MonoSingleton<SoundManager>.Instance.Mute();
        progressBar.value = 0;
        while (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.childCount == 0 &&
               !MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.IsGenerating())
            yield return null;
        while (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.IsGenerating() || mapMagicWorkingFreeplay)
            yield return null;

        yield return null;


        if (isLoadData)
        {
            if (intro)
            {
                StartCoroutine(LoadQueueEnumeratorIntroNewSystem());
            }
            else
            {
                StartCoroutine(LoadQueueEnumerator());
            }
        }
        else
        {
            StartCoroutine(WaitForEverythingReady());
        }
    }
    /// <summary>
    /// Runs the same waits as checkingMapMagick, skipping them when the scene has no MapMagic
    /// object; no saved data is restored here, so it always ends in WaitForEverythingReady.
    /// </summary>
    private IEnumerator CheckingMapMagickTutorial()
    {
        if (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject)
        {
            MonoSingleton<SoundManager>.Instance.Mute();
            progressBar.value = 0;
            while (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.transform.childCount == 0 &&
                   !MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.IsGenerating())
                yield return null;
            while (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.IsGenerating() || mapMagicWorkingFreeplay)
                yield return null;

            yield return null;
        }

        StartCoroutine(WaitForEverythingReady());
    }

    /// <summary>
    /// Restores saved structures once terrain is ready. Yielding a plain number such as 0.2 resumes
    /// on the next frame, not after 0.2 seconds. Buildings load first, then the three
    /// after-buildings events fire in order with one frame before the third; rock and spotty data
    /// start without being awaited, while items are awaited and timed. Finally power and water are
    /// updated for the current hour.
    /// </summary>
    private IEnumerator LoadQueueEnumerator()
    {
        MonoSingleton<SoundManager>.Instance.Mute();

        progressBar.value = 0.75f;
        yield return 0.2;

        if (OnMapMagickIsDone != null)
        {
            OnMapMagickIsDone();
        }

        progressBar.value = 1f;
        yield return 0.2;
        yield return 0.2;

        // Each data file is optional; ES2.Exists decides whether its loader runs at all.
        if (ES2.Exists("BuildingData"))
        {
            BetterDebug.Log("DataManager", "*** DETECT BUILDING FILE ***");
            currentText.text = currentText.text = Language.Get(infoTextList[3]);
            progressBar.value = 0f;
            // BuildingData.Load runs as its own coroutine; this loop only mirrors its progress on
            // the bar and moves on once it reaches 1.
            StartCoroutine(BuildingData.Load());
            while (BuildingData.GetProgress() < 1)
            {
                progressBar.value = BuildingData.GetProgress();
                yield return null;
            }

            yield return null;
            yield return null;
        }

        if (OnLoadDataAfterBuildings != null)
        {
            OnLoadDataAfterBuildings();
        }

        if (OnLoadDataAfter2xBuildings != null)
        {
            OnLoadDataAfter2xBuildings();
        }

        yield return null;

        if (OnLoadDataAfter3xBuildings != null)
        {
            OnLoadDataAfter3xBuildings();
        }

        // Frees assets and objects left unreferenced by the building load before the items are
        // loaded.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        BetterDebug.Log("DataManager", "*** DONE LOAD BUILDING FILE ***");

        yield return 0.2;

        if (ES2.Exists("RocksData"))
        {
            StartCoroutine(RockManager.Load());
        }

        if (ES2.Exists("ItemsData"))
        {
            BetterDebug.Log("DataManager", "*** DETECT ITEMS FILE ***");
            currentText.text = currentText.text = Language.Get(infoTextList[4]);
            progressBar.value = 0;
            // The items loader is awaited, but the bar is not updated from its progress.
            StartCoroutine(PickableItemsManager.Load());
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            while (PickableItemsManager.GetProgress() < 1)
            {
                yield return null;
            }
            stopwatch.Stop();
            Debug.Log($"*** DONE LOAD ITEMS FILE IN {stopwatch.Elapsed} ***");
        }

        if (ES2.Exists("SpottyData"))
        {
            StartCoroutine(SpottyData.Load());
        }

        yield return 0.2;

        MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomSaveLoadHandler.SetPlayerInsideState();
        MainTimeControler.powerManager.HourUppdate(UniStormSystem.Instance.Hour, true);
        MainTimeControler.waterManager.HourUppdate(UniStormSystem.Instance.Hour, true);

        StartCoroutine(WaitForEverythingReady());
    }

    /// <summary>
    /// Same sequence as LoadQueueEnumerator, except that buildings come from
    /// BuildingData.LoadIntroNewSystem; it is picked when Load ran with intro set.
    /// </summary>
    private IEnumerator LoadQueueEnumeratorIntroNewSystem()
    {
        MonoSingleton<SoundManager>.Instance.Mute();

        progressBar.value = 0.75f;
        yield return 0.2;

        if (OnMapMagickIsDone != null)
        {
            OnMapMagickIsDone();
        }

        progressBar.value = 1f;
        yield return 0.2;
        yield return 0.2;

        if (ES2.Exists("BuildingData"))
        {
            BetterDebug.Log("DataManager", "*** DETECT BUILDING FILE ***");
            currentText.text = currentText.text = Language.Get(infoTextList[3]);
            progressBar.value = 0f;
            StartCoroutine(BuildingData.LoadIntroNewSystem());
            while (BuildingData.GetProgress() < 1)
            {
                progressBar.value = BuildingData.GetProgress();
                yield return null;
            }

            yield return null;
            yield return null;
        }

        if (OnLoadDataAfterBuildings != null)
        {
            OnLoadDataAfterBuildings();
        }

        if (OnLoadDataAfter2xBuildings != null)
        {
            OnLoadDataAfter2xBuildings();
        }

        yield return null;

        if (OnLoadDataAfter3xBuildings != null)
        {
            OnLoadDataAfter3xBuildings();
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        BetterDebug.Log("DataManager", "*** DONE LOAD BUILDING FILE ***");

        yield return 0.2;

        if (ES2.Exists("RocksData"))
        {
            StartCoroutine(RockManager.Load());
        }

        if (ES2.Exists("ItemsData"))
        {
            BetterDebug.Log("DataManager", "*** DETECT ITEMS FILE ***");
            currentText.text = currentText.text = Language.Get(infoTextList[4]);
            progressBar.value = 0;
            StartCoroutine(PickableItemsManager.Load());
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            while (PickableItemsManager.GetProgress() < 1)
            {
                yield return null;
            }
            stopwatch.Stop();
            Debug.Log($"*** DONE LOAD ITEMS FILE IN {stopwatch.Elapsed} ***");
        }

        if (ES2.Exists("SpottyData"))
        {
            StartCoroutine(SpottyData.Load());
        }

        yield return 0.2;

        MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomSaveLoadHandler.SetPlayerInsideState();
        MainTimeControler.powerManager.HourUppdate(UniStormSystem.Instance.Hour, true);
        MainTimeControler.waterManager.HourUppdate(UniStormSystem.Instance.Hour, true);

        StartCoroutine(WaitForEverythingReady());
    }

    /// <summary>
    /// Polls every 0.1 seconds of real time, so it still advances while time is frozen. It waits
    /// until no scene queue is running, saved data has finished loading whenever a load is in
    /// progress, and no outpost is still generating.
    /// </summary>
    private IEnumerator WaitForEverythingReady()
    {
        while (sceneLoadingQueueManager.CurrentLoadQueue != null || (!dataLoaded && isLoadData) || MapMagicOutpost.IsGenerating)
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }

        WaitForStart();
    }

    private IEnumerator LoadFogScene()
    {
        currentText.text = currentText.text = Language.Get(infoTextList[4]);
        progressBar.value = 0;
        yield return new WaitForSeconds(0.1f);

        AsyncOperation _ao = SceneManager.LoadSceneAsync("FogScene", LoadSceneMode.Additive);

        while (_ao.progress < 0.9f)
        {
            progressBar.value = _ao.progress;
            yield return null;
        }
    }

    /// <summary>
    /// On the loading screen, the gamepad interact input presses the start button unless the mouse
    /// was the last active controller. While the tip panel and its text are visible, a new FAQ
    /// entry is drawn every timeToWaitForNewTip seconds.
    /// </summary>
    private void Update()
    {
        if (splashScreen && splashScreen.activeSelf &&
            startGameButton && startGameButton.activeSelf && 
            GameControllerSecond.RewiredInput.inputVarDefault.interact &&
            PadDetector.Instance.GetRealLastActiveCotnroller().type != ControllerType.Mouse)
        {
            startGameButton.GetComponentInChildren<Button>().onClick.Invoke();
        }

        if (splashScreen && splashScreen.activeSelf &&
            takeWhile && takeWhile.gameObject.activeSelf && takeWhileText && takeWhileText.gameObject.activeSelf)
        {
            var now = DateTime.Now;
            if (tipShownTime.AddSeconds(timeToWaitForNewTip) < now)
            {
                tipShownTime = now;
                
                // The integer Random.Range excludes its upper bound, so any index from 0 to the
                // question count minus one can come up. The same index is cast to the answer enum,
                // so both enums must list matching entries in the same order.
                lastQuestion = Random.Range(0, Enum.GetNames(typeof(FAQKeyQuestion)).Length);
                var faqKeyQuestion = (FAQKeyQuestion)lastQuestion;
                var faqKeyAnswer = (FAQKeyAnswer)lastQuestion;
                
                // Enum.Parse throws if a question or answer name has no KeyTranslation member with
                // the same name.
                var faqKeyQuestionString = (KeyTranslation)Enum.Parse(typeof(KeyTranslation), faqKeyQuestion.ToString());
                var faqKeyAnswerString = (KeyTranslation)Enum.Parse(typeof(KeyTranslation), faqKeyAnswer.ToString());
            
                takeWhileText.GetComponent<TextMeshProUGUI>().text = $"<color=orange>{Language.Get(faqKeyQuestionString)}</color>\n{Language.Get(faqKeyAnswerString)}";
            }
        }
    }

    private int oldMask;
    private int indexText;
    public bool IsRebinding;
    /// <summary>
    /// Set on duplicate instances in Awake so that Start and OnDestroy skip the scene event wiring.
    /// </summary>
    private bool destroyed = false;

    /// <summary>
    /// Final loading step: hides the bar, shows the ready text and the start button, selects the
    /// button for gamepad use, raises OnNewGame for a new game, and freezes time with the cursor
    /// free until ClickStartButton resumes play.
    /// </summary>
    private void WaitForStart()
    {
        BetterDebug.Log("DataManager", "*** FINISH ***");
        progressBar.gameObject.SetActive(false);
        currentText.text = Language.Get(infoTextList[5]);
        startGameButton.SetActive(true);
        Button button = startGameButton.GetComponentInChildren<Button>();
        if (startGameButton && button)
        {
             EventSystem.current.SetSelectedGameObject(button.gameObject);
            
        }

        if (createNewGame && OnNewGame != null)
        {
            OnNewGame();
            BetterDebug.Log("DataManager", "New Game Event");
        }

        // Both coroutines wait in frames or real time, which still pass after time is frozen just
        // below.
        StartCoroutine(UnlockCursor());
        StartCoroutine(higlight());
        Time.timeScale = 0;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;
    }

    /// <summary>
    /// Applies a visible, confined cursor again every real second while the start button is shown,
    /// then hides and locks the cursor once the button is gone.
    /// </summary>
    private IEnumerator UnlockCursor()
    {
        yield return null;
        while (startGameButton.activeSelf)
        {
            yield return new WaitForSecondsRealtime(1f);
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.Confined;
        }

        yield return null;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    private AsyncOperation destroyedSceneAO;
    private AsyncOperation campaignSceneAO;

    /// <summary>
    /// Clears the selection, waits one frame and selects the event system's first selected object,
    /// which replaces the button selection made in WaitForStart.
    /// </summary>
    private IEnumerator higlight()
    {
        EventSystem.current.SetSelectedGameObject(null);
        yield return null;
        EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
    }

    /// <summary>
    /// Starts play after loading. Each spawned-object controller is called first, then OnLoadFinish
    /// runs, followed by OnStartButtonClick outside tutorials and OnStartButtonClickModeIndependent
    /// in every mode. isLoadData is cleared only after these events, so listeners can still tell a
    /// load from a new game; time, world shifting, weather time flow and lighting then resume.
    /// </summary>
    public void ClickStartButton()
    {
        MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.QuestEventSystemObjectController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.LandMarkSpawnedObjectController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.MeteoriteEventSystemObjectController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.SandstormObjectController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.MinigameObjectController.SetIDFOrNotAssigned();
        MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.SetIDFOrNotAssigned();
        MonoSingleton<RGBcontroller>.Instance.CurrentLightMode = CurrentLightMode.None;
        takeWhile.gameObject.SetActive(false);

        if (GameControllerSecond.backpackGUI)
        {
            GameControllerSecond.backpackGUI.resetAllPValues();
        }

        if (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject != null)
        {
            MonoSingleton<SoundManager>.Instance.StopAllCoroutines();
            MonoSingleton<SoundManager>.Instance.PlayLoop(MonoSingleton<SoundManager>.Instance.musicAudio,
                MonoSingleton<SoundManager>.Instance.backGroundLoop, 0);

            MonoSingleton<SoundManager>.Instance.background = true;
        }

        BetterDebug.Log("DataManager", "<color=red>Button Clicked</color> ");
        if (OnLoadFinish != null)
        {
            OnLoadFinish.Invoke();
        }
        else
        {
            Debug.LogError("Data Manager: load done event is null");
        }

        MonoSingleton<SoundManager>.Instance.musicAudio.Stop();
        MonoSingleton<SoundManager>.Instance.UnMute(false);
        MainTimeControler.gHManager.init();

        // The version-42 ID routine runs only for a loaded save that reports version 42; new games
        // and other versions skip it.
        var loaded = Instance.SaveFileManager.SaveVersion;
        if (isLoadData && loaded.HasValue)
        {
            if (loaded == 42)
            {
                MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.FixBrokenIDFromSaveVersion42();
            }
        }

        if (GetMode() != GameMode.Tutorial) 
        {
            OnStartButtonClick?.Invoke(); 
        }
        
        OnStartButtonClickModeIndependent?.Invoke();

        isLoadData = false;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        startGameButton.SetActive(false);
        BetterDebug.Log("DataManager", "BUTTON CLICK");


        WorldShifter.CanShift = true;
        Time.timeScale = 1;
        GameControllerSecond.unistorm.TimeFlow = UniStormSystem.EnableFeature.Enabled;
        MonoSingleton<RGBcontroller>.Instance.IsLoading = false;
        MonoSingleton<RGBcontroller>.Instance.LightAllDevicesWithLastColors();
        splashScreen.SetActive(false);
        ChangeUIMask(false);

        // The load-done message appears only for a loaded save outside tutorials and outside the
        // destroyed-base quest.
        if (!createNewGame && GetMode() != GameMode.Tutorial && !GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
        {
            NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.LoadDone), Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.MEDOUM_PRIORITY, true, Color.blue, InfoPanelManager.MType.InfoSaveLoad);
        }

        saveFileManager.SetCulture(CultureInfo.InvariantCulture);

        // createNewGame is cleared only after the events above, so OnLoadFinish listeners still
        // see it set for a new game.
        createNewGame = false;
        GameStarted = true;

        // Power and water managers can be absent, so each is checked before its storage is
        // recalculated.
        if (MainTimeControler.powerManager != null)
        {
            MainTimeControler.powerManager.calculateMagazine();
        }

        if (MainTimeControler.waterManager != null)
        {
            MainTimeControler.waterManager.calculateMagazine();
        }


        // For freeplay, MapMagic is enabled only now; the other modes enable it in
        // OnTerrainLoaded.
        if (GetMode() == GameMode.FreePlay)
        {
            MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.enabled = true;
        }

        // A player who is sitting in a vehicle is not started here.
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle)
        {
            GameController.LocalPlayer.GetComponent<PlayerData>().StartGame();
        }

        MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.Blocked = false;
        PlayerBuildingLightEnabler.Instance.OnGameStarted();
    }

    private void PrepareStarted(Terrain _terrain)
    {
    }

    private void GenerateCompleted(Terrain _terrain)
    {
        if (progressBar.value < 0.9f)
            progressBar.value += 0.11f;
    }

    private void GenerateFailed(Terrain _terrain)
    {
        Debug.LogError("CHUNK SIĘ NIE WCZYTAŁ " + _terrain);
    }

    private void ApplyCompleted(Terrain _terrain)
    {
        Debug.Log("ApplyCompleted " + _terrain);
    }


    /// <summary>
    /// Registers each scene set with its scenes and the handler to call as each one loads. Most
    /// sets begin with new1 and OnMainSceneLoaded, every tutorial set reuses OnLoadedPowerTuTScene,
    /// and the menu and freeplay-after-intro sets leave out new1. A new set needs both a list here
    /// and a matching AddLoadingQueue call below.
    /// </summary>
    public void SetLoadingQueues()
    {
        List<SceneLoadingQueueManager.SceneQueueElement> baseStandardScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("IntroBaseTerrain", OnIntroTerrainLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("IntroBaseScene", OnIntroBaseLoaded)
        };

        List<SceneLoadingQueueManager.SceneQueueElement> campaignScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("Teren", OnTerrainLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("DestroyedBase", OnDestroyedBaseLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("Olympus scene_additive", OnOlympusLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("Olympus scene_additive_Stuff", OnOlympusLoaded)
        };

        List<SceneLoadingQueueManager.SceneQueueElement> menuScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("mainMenuNewUI", OnMenuLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("MainMenuTeren", OnMenuTerrainLoaded)
        };

        List<SceneLoadingQueueManager.SceneQueueElement> freeplayScenns = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("Freeplay", OnFreeplayLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("DestroyedBase", OnDestroyedBaseLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("Teren", OnTerrainLoaded),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> powerManagmentTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("PowerManagmentTutorial", OnLoadedPowerTuTScene),
        };
        List<SceneLoadingQueueManager.SceneQueueElement> workbenchTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("WorkbenchTutorialScene", OnLoadedPowerTuTScene),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> chemlabTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("ChemlabTutorialScene", OnLoadedPowerTuTScene),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> basicMovementTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("BasicMovementTutorial", OnLoadedPowerTuTScene),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> basicBuildingTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("BasicBuildingTutorial", OnLoadedPowerTuTScene),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> plantsGrowingTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("PlantsGrowingTutorial", OnLoadedPowerTuTScene),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> ShredderCrushingPrintingTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("ShredderTutorial", OnLoadedPowerTuTScene),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> HeavyRoverTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("HeavyRoverTutorial", OnLoadedPowerTuTScene),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> baseStandardSceneNewSystemIntro = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("IntroBaseTerrain", OnIntroTerrainLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("IntroBaseSceneNewSystem", OnIntroBaseNewSystemLoaded)
        };


        List<SceneLoadingQueueManager.SceneQueueElement> radarTutorialScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("MapRadarTutorial", OnLoadedPowerTuTScene),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> freeplayAfterIntroScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("FreeplayAfterIntro", OnfreeplayAfterIntroLoaded),
        };

        List<SceneLoadingQueueManager.SceneQueueElement> destroyedBaseAfterIntroScenes = new List<SceneLoadingQueueManager.SceneQueueElement>()
        {
            new SceneLoadingQueueManager.SceneQueueElement("new1", OnMainSceneLoaded),

            new SceneLoadingQueueManager.SceneQueueElement("IntroBaseTerrain", OnIntroTerrainLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("DestroyedBase", OnDestroyedBaseLoaded),
            new SceneLoadingQueueManager.SceneQueueElement("DestroyedBaseQuests", OnDestroyedBaseQuestsLoaded),
        };

        // Every SceneSet value passed to StartLoadingScenes must be registered here; SceneSet.None
        // is added later by LoadAfterCutscene.
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(baseStandardScenes, SceneSet.Intro));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(campaignScenes, SceneSet.Standard));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(menuScenes, SceneSet.Menu));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(freeplayScenns, SceneSet.Freeplay));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(powerManagmentTutorialScenes, SceneSet.TuTPowManagment));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(workbenchTutorialScenes, SceneSet.TutWorkbench));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(chemlabTutorialScenes, SceneSet.TuTChemlab));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(basicMovementTutorialScenes, SceneSet.TuTBasicMovement));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(basicBuildingTutorialScenes, SceneSet.TutBasicBuilding));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(plantsGrowingTutorialScenes, SceneSet.TutPlantsGrowing));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(ShredderCrushingPrintingTutorialScenes, SceneSet.TutShredderCrushingPrinting));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(HeavyRoverTutorialScenes, SceneSet.TutHeavyRover));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(baseStandardSceneNewSystemIntro, SceneSet.IntroNewSystem));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(radarTutorialScenes, SceneSet.TutRadar));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(freeplayAfterIntroScenes, SceneSet.FreeplayAfterIntro));
        sceneLoadingQueueManager.AddLoadingQueue(new SceneLoadingQueueManager.SceneLoadingQueue(destroyedBaseAfterIntroScenes, SceneSet.DestroyedBaseAfterIntro));
    }

    /// <summary>
    /// Switches input back, re-enables saving and loading, lets any held terrain load finish,
    /// clears data files, tells the coop manager if there is one and shows the return text;
    /// StartLoadMenu then requests the menu set.
    /// </summary>
    public void BackToMainManu()
    {
        GameControllerSecond.RewiredInput.setTouchscreenInput();
        UnblockCanSaveLoad(true, true);
        if (terrainSceneAO != null)
        {
            terrainSceneAO.allowSceneActivation = true;
            terrainSceneAO = null;
        }

        splashScreen.SetActive(true);
        MonoSingleton<RGBcontroller>.Instance.IsLoading = true;
        MonoSingleton<RGBcontroller>.Instance.LightKeySet(SetOfKeys.LoadingScreen);
        currentText.text = Language.Get(KeyTranslation.SplashscreenTextBackToMenu);
        saveFileManager.ClearDataFiles();

        if (MarsCoopManager.Instance != null)
        {
            MarsCoopManager.Instance.OnReturnToMainMenu();
        }

        progressBar.gameObject.SetActive(true);
        progressBar.value = 0;
        StartCoroutine(StartLoadMenu());
    }

    /// <summary>
    /// Waits 0.33 seconds of real time, which also passes while time is frozen, before loading the
    /// menu set in single mode.
    /// </summary>
    private IEnumerator StartLoadMenu()
    {
        yield return new WaitForSecondsRealtime(0.33f);
        Instance.sceneLoadingQueueManager.StartLoadingScenes(SceneSet.Menu, progressBar, LoadSceneMode.Single);
    }

    /// <summary>
    /// Loads any registered set with LoadSceneMode.Single.
    /// </summary>
    public void LoadScenSet(SceneSet sceneSet)
    {
        sceneLoadingQueueManager.StartLoadingScenes(sceneSet, progressBar, LoadSceneMode.Single);
    }

    public void LoadIntroBaseInstantly()
    {
        sceneLoadingQueueManager.LoadSceneInstantly("IntroBaseScene", LoadSceneMode.Additive, progressBar);
    }

    /// <summary>
    /// Shows or hides the splash, and in both cases resets its text to the first info entry.
    /// </summary>
    public void ActiveSplashscreen(bool active)
    {
        splashScreen.SetActive(active);
        currentText.text = Language.Get(infoTextList[0]);
    }

    /// <summary>
    /// Writable only inside this class, through the block, unblock and restore methods and the load
    /// paths.
    /// </summary>
    public bool CanSave
    {
        get { return canSave; }
        private set { canSave = value; }
    }

    public bool CanLoad
    {
        get { return canLoad; }
        private set { canLoad = value; }
    }

    /// <summary>
    /// Camera culling mask captured on the first ChangeUIMask call; 0 means it has not been
    /// captured yet.
    /// </summary>
    private int basemask;

    /// <summary>
    /// true switches the camera to a fixed UI mask. false restores the captured mask, then sets the
    /// two inside layers by player state, leaving them as restored in any other state, and shows
    /// the helmet-only layer only in third-person view. If the camera mask is 0 when first read,
    /// capture is tried again on the next call.
    /// </summary>
    public void ChangeUIMask(bool UI)
    {
        if (basemask == 0)
        {
            basemask = GameController.WorldCamera.cullingMask;
        }

        if (UI)
        {
            GameController.WorldCamera.cullingMask = 393248;
        }
        else
        {
            GameController.WorldCamera.cullingMask = basemask;

            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
            {
                GameController.WorldCamera.cullingMask &= ~(1 << 22); //INSIDE
                GameController.WorldCamera.cullingMask &= ~(1 << 30); // Heavy inside
            }
            else if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside)
            {
                GameController.WorldCamera.cullingMask |= 1 << 22; //INSIDE
                GameController.WorldCamera.cullingMask |= 1 << 30; // Heavy inside
            }
            
            if (GameController.LocalPlayer.GetComponent<CameraTypeToggler>().cameraType == CameraTypeToggler.CameraType.TPP)
            {
                GameController.WorldCamera.cullingMask |= 1 << Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.ONLY_HELMET;                
            }
            else
            {
                GameController.WorldCamera.cullingMask &= ~(1 << Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.ONLY_HELMET);
            }

            MonoSingleton<Evlemex.OccupyMars.GameSettings.QualityController>.Instance.SetEnviromentRenderStateWithPlayerInsideCondition(false);
        }
    }
}
