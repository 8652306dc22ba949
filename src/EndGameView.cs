/*
 * Shows the end-of-run screen when the player dies or a session ends. It freezes the local player,
 * fills in the header, mission day, play time and profile name, plays the show animation, pauses
 * time and then reveals the cursor. The buttons lead to quick load, respawn, a restart chosen by
 * game mode, the main menu or quitting. timestart and savedtime together hold play time across
 * saves. hasDied decides whether HideEndView quits or resumes, and disableAnimatorCoroutine keeps
 * at most one delayed animator shutdown pending. Start must run before any show call, because it
 * caches the animator and hooks Save and Load to DataManager events, which OnDestroy unhooks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using UltimateSurvival;
using Steamworks;
using PlayFab;
using PlayFab.ClientModels;
using System;
using Sirenix.OdinInspector;
using UltimateSurvivalMod;
using TMPro;
using UnityEngine.EventSystems;

public class EndGameView : MonoSingleton<EndGameView>
{
    /// <summary>
    /// Raised after SkipEscapeDestroyedBaseQuest has respawned the player and reset the countdown
    /// timer.
    /// </summary>
    public event Action OnSkipButtonPressed;
    [SerializeField] private GameObject restartLevelButton;
    [SerializeField] private GameObject quickLoadButton;
    [SerializeField] private GameObject smallQuickLoadButton;
    [SerializeField] private GameObject mainMenuButton;
    [SerializeField] private GameObject detailsButton;
    [SerializeField] private GameObject skipEscapeButton;
    [SerializeField] private GameObject restartText;
    [SerializeField] private GameObject tryAgainText;
    [SerializeField] private GameObject viewPanel;
    public GameObject ViewPanel => viewPanel;

    [SerializeField] private GameObject detailsPanel;

    public GameObject DetailsPanel => detailsPanel;

    /// <summary>
    /// Kept between calls so that ShowView with an empty cause reuses the last non-empty cause in
    /// the header.
    /// </summary>
    private string previousDeathCause;

    [SerializeField] private bool viewPanel_disableOnStart = true;
    private Animator viewAnimator;
    [HeaderAttribute("Disable button for demo")]
    public Button quickLoad;
    public Color inactive = Color.gray;
    public Color active = new Color(0.23f, 0.796f, 0.984f, 1);
    public TextMeshProUGUI headerGameOver;
    public TextMeshProUGUI missionnumber;
    public TextMeshProUGUI timefromstart;
    public TextMeshProUGUI playername;
    public TextMeshProUGUI exitText;
    /// <summary>
    /// Day number shown as the mission number, recomputed by SetMissionNumberText and never below
    /// 1.
    /// </summary>
    [HideInInspector] int solValue = 1;
    /// <summary>
    /// Default start date of the in-game calendar. Load replaces it when a saved start date exists,
    /// and the mission day is counted from it.
    /// </summary>
    [HideInInspector] int uniStartDay = 21;
    [HideInInspector] int uniStartMonth = 6;
    [HideInInspector] int uniStartYear = 2018;

    /// <summary>
    /// Set true by ShowView and false by ShowEndView; when true, HideEndView quits the application
    /// instead of resuming.
    /// </summary>
    [SerializeField] public bool hasDied;
    /// <summary>
    /// Time.time at which the current session's timer started; Respawn restarts it.
    /// </summary>
    public float timestart;
    /// <summary>
    /// Play time accumulated in earlier sessions, read by Load; Save writes session time plus this
    /// value.
    /// </summary>
    public float savedtime;
    /// <summary>
    /// Any pending shutdown is stopped before each show or hide, so a delayed disable cannot switch
    /// off the animator in the middle of a new animation.
    /// </summary>
    private Coroutine disableAnimatorCoroutine = null;
    private float disableAnimatorDelay = 2.0f; 
    /// <summary>
    /// Static, reset to 0 in Start and overwritten by Load when a save holds it.
    /// </summary>
    public static int MissionComplete;
    void Start()
    {
        hasDied = false;

        // The animator stays off while the view is hidden; show calls enable it and
        // DisableAnimatorOverTime turns it off again.
        viewAnimator = GetComponent<Animator>();
        viewAnimator.enabled = false;

        timestart = Time.time;
        if (viewPanel_disableOnStart)
            viewPanel.SetActive(false);

        detailsPanel.SetActive(false);
        
        ShowHideQuickSave();
        
        // Both handlers are removed in OnDestroy so the event never calls into a destroyed view.
        DataManager.OnSaveData += Save;

        MissionComplete = 0;
        DataManager.OnLoadData += Load;
    }
    
    /// <summary>
    /// Formats play time as minutes:seconds, where play time is session time plus, optionally,
    /// savedtime. Example: Time.time 200, timestart 50, savedtime 30 gives 180 s, shown as "3:0".
    /// Seconds are not zero-padded, so 125 s shows "2:5".
    /// </summary>
    private void SetTimerText(bool includeSavedTime = true)
    {
        float timeToSave = 0;
        if (includeSavedTime)
        {
            timeToSave = savedtime;
        }

        timefromstart.text = (((int)(Time.time - timestart + timeToSave)) / 60).ToString() + ":" + (((int)(Time.time - timestart + timeToSave)) % 60).ToString();
    }
    private void SetMissionNumberText()
    {
        // Counts whole days from the calendar start date to the weather system's current date.
        // Example: start June 21 and current June 23 give 2 days, so the shown value is 3. The
        // same day or an earlier date gives 1.
        System.DateTime currentDate = new System.DateTime(GameControllerSecond.unistorm.Year, GameControllerSecond.unistorm.Month, GameControllerSecond.unistorm.Day);
        System.DateTime startDate = new System.DateTime(uniStartYear, uniStartMonth, uniStartDay);
        System.TimeSpan elapsed = currentDate - startDate;
        int missionday = System.Convert.ToInt32(elapsed.TotalDays);
        if (missionday > 0)
            solValue = System.Convert.ToInt32(elapsed.TotalDays) + 1;
        else
        {
            solValue = 1;
        }

        missionnumber.text = solValue.ToString();
    }

    private void SetPlayerName()
    {
        // Any failure while reading the profile is swallowed and leaves the name text unchanged.
        try
        {
            PlayerProfile.PlayerProfileData playerProfile = PlayerProfile.PlayerProfileDataLoader.GetPlayerProfileData();
            playername.text = playerProfile.profileName;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Puts the player to sleep and disables raycasts, movement and the build circle. It throws if
    /// the local player or one of these components is missing, so callers wrap it in try/catch.
    /// </summary>
    private void StopPlayer()
    {
        if (detailsPanel)
            detailsPanel.SetActive(false);
        GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
        MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = false;
        GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = false;
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = false;
    }

    /// <summary>
    /// An empty deadType reuses the previous cause. The cause is appended to "DeadType" to form the
    /// translation key for the header.
    /// </summary>
    public void ShowView(string deadType)
    {

        // A missing player component only logs an error, so the end screen still appears.
        try
        {
            StopPlayer();
        }
        catch
        {
            Debug.LogError("EndGameView Error");
        }

        if (deadType.Length > 0)
        {
            previousDeathCause = deadType;
        }

        headerGameOver.text = $"{Language.Get(KeyTranslation.YouDiedBy).ToUpper()} {Language.Get("DeadType" + previousDeathCause).ToUpper()}";
        SetMissionNumberText();
        SetTimerText();
        SetPlayerName();
        viewPanel.SetActive(true);

        // Stops an earlier hide's pending disable so it cannot turn off the animator enabled just
        // below.
        if (disableAnimatorCoroutine != null)
        {
            StopCoroutine(disableAnimatorCoroutine);
            disableAnimatorCoroutine = null;
        }

        viewAnimator.enabled = true;
        viewAnimator.SetTrigger("ShowEndGame");
        // Time is paused at once, and the cursor appears half a real-time second later.
        StartCoroutine(ShowCursor());

        hasDied = true;

        MonoSingleton<SoundManager>.Instance.PlayOneShoot(MonoSingleton<SoundManager>.Instance.playerSounds, MonoSingleton<SoundManager>.Instance.playerClips, 18);
        ShowHideQuickSave();
        // Picks which buttons are visible for the current mode and gives one of them focus.
        ToggleQuickLoadAndRestartLevelButtons();
    }
    /// <summary>
    /// A tutorial variant: no header text, no animator trigger, the timer leaves out savedtime, and
    /// hasDied is not changed.
    /// </summary>
    public void ShowTutorialEndView()
    {
        viewPanel.SetActive(true);
        try
        {
            StopPlayer();
        }
        catch
        {
            Debug.LogError("EndGameView Error");
        }

        SetMissionNumberText();
        SetTimerText(false);
        SetPlayerName();

        StartCoroutine(ShowCursor());

        // Each later active button overrides the selection, so quickLoad wins, then
        // quickLoadButton, then restartLevelButton.
        if (restartLevelButton && restartLevelButton.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(restartLevelButton.gameObject);
        }

        if (quickLoadButton && quickLoadButton.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(quickLoadButton.gameObject);
        }

        // quickLoad is forced active here, so it always ends up with focus when it is assigned.
        if (quickLoad)
        {
            quickLoad.gameObject.SetActive(true);
            quickLoad.Select();
            EventSystem.current.SetSelectedGameObject(quickLoad.gameObject);
        }

        ShowHideQuickSave();
    }
    /// <summary>
    /// Shows the screen for a non-death ending. The header is hidden, the player is stopped without
    /// a try/catch, and hasDied is cleared so that HideEndView resumes play.
    /// </summary>
    [ContextMenu("Show end view")]
    public void ShowEndView()
    {
        GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
        MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = false;
        GameController.LocalPlayer.GetComponent<CCDrivenController>().enabled = false;
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().buidableCircleActive = false;

        headerGameOver.gameObject.SetActive(false);
        viewPanel.SetActive(true);

        if (disableAnimatorCoroutine != null)
        {
            StopCoroutine(disableAnimatorCoroutine);
            disableAnimatorCoroutine = null;
        }

        viewAnimator.enabled = true;
        viewAnimator.SetTrigger("ShowEndGame");
        StartCoroutine(ShowCursor());
        if (restartLevelButton && restartLevelButton.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(restartLevelButton.gameObject);
        }
        
        if(quickLoadButton && quickLoadButton.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(quickLoadButton.gameObject);
        }

        if (quickLoad && quickLoad.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(quickLoad.gameObject);
        }

        hasDied = false;

        ShowHideQuickSave();
    }

    /// <summary>
    /// While the panel is shown, an interact press from a controller other than the mouse clicks
    /// the active buttons. If several are active, each one's onClick fires, in the order
    /// restartLevelButton, quickLoadButton, quickLoad.
    /// </summary>
    private void Update()
    {
        if (viewPanel && viewPanel.gameObject.activeSelf)
        {
            if (GameControllerSecond.RewiredInput.inputVarDefault.interact && PadDetector.Instance.GetRealLastActiveCotnroller().type != Rewired.ControllerType.Mouse)
            {
                if (restartLevelButton && restartLevelButton.gameObject.activeSelf)
                {
                    restartLevelButton.GetComponent<Button>().onClick.Invoke();
                }

                if (quickLoadButton && quickLoadButton.gameObject.activeSelf)
                {
                    quickLoadButton.GetComponent<Button>().onClick.Invoke();
                }

                if (quickLoad && quickLoad.gameObject.activeSelf)
                {
                    quickLoad.GetComponent<Button>().onClick.Invoke();
                }
            }
        }

    }

    /// <summary>
    /// Replaces the main panel with the details panel and replays the show trigger on the same
    /// animator.
    /// </summary>
    [ContextMenu("Show details view")]
    public void ShowDetailsView()
    {
        viewPanel.SetActive(false);
        detailsPanel.SetActive(true);

        if (disableAnimatorCoroutine != null)
        {
            StopCoroutine(disableAnimatorCoroutine);
            disableAnimatorCoroutine = null;
        }

        viewAnimator.enabled = true;
        viewAnimator.SetTrigger("ShowEndGame");
        StartCoroutine(ShowCursor());
    }

    /// <summary>
    /// After a death this exits the application. Otherwise it restores the time scale, hides the
    /// panel, plays the hide animation, schedules the animator shutdown and locks the cursor again.
    /// </summary>
    [ContextMenu("Hide end view")]
    public void HideEndView()
    {
        if (hasDied)
        {
            ExitToWindows();
        }
        else
        {
            Time.timeScale = 1;
            viewPanel.SetActive(false);
            if (disableAnimatorCoroutine != null)
            {
                StopCoroutine(disableAnimatorCoroutine);
                disableAnimatorCoroutine = null;
            }

            viewAnimator.SetTrigger("HideEndGame");
            disableAnimatorCoroutine = StartCoroutine(DisableAnimatorOverTime());
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }             
    }

    IEnumerator ShowCursor()
    {
        // With timeScale at 0, only a real-time wait can complete, which is why
        // WaitForSecondsRealtime is used below.
        Time.timeScale = 0.0f;
        yield return new WaitForSecondsRealtime(0.5f);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void ShowHideQuickSave()
    {
    }

    public void ToggleQuickLoadAndRestartLevelButtons()
    {
        // In the destroyed-base quest, every call counts one more death before the buttons are
        // set. Otherwise restart is offered only when no save exists, and quick load only when one
        // does.
        if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
        {
            MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.EscapeDeadsCount++;
            SetDestroyedBaseQuestButtons();
        }
        else
        {
            bool hasAnySave = DataManager.Instance.SaveFileManager.HasAnySave();
            skipEscapeButton.SetActive(false);
            tryAgainText.SetActive(false);

            mainMenuButton.SetActive(true);
            restartText.SetActive(true);
            detailsButton.SetActive(true);
            restartLevelButton.SetActive(!hasAnySave && true);
            quickLoadButton.SetActive(hasAnySave);
        }

        // Same focus priority as the show methods: quickLoad over quickLoadButton over
        // restartLevelButton.
        if (restartLevelButton && restartLevelButton.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(restartLevelButton.gameObject);
        }

        if (quickLoadButton && quickLoadButton.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(quickLoadButton.gameObject);
        }

        if (quickLoad && quickLoad.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(quickLoad.gameObject);
        }
    }
    private void OnDestroy()
    {
        DataManager.OnSaveData -= Save;
        DataManager.OnLoadData -= Load;
    }
    public void HideView()
    {
        if (disableAnimatorCoroutine != null)
        {
            StopCoroutine(disableAnimatorCoroutine);
            disableAnimatorCoroutine = null;
        }
        viewAnimator.SetTrigger("HideEndGame");
        disableAnimatorCoroutine = StartCoroutine(DisableAnimatorOverTime());
    }

    /// <summary>
    /// Waits disableAnimatorDelay seconds and then as many seconds as the Length of the current
    /// clip-info array on layer 0, before disabling the animator. Both waits use scaled time, so
    /// they do not advance while timeScale is 0.
    /// </summary>
    private IEnumerator DisableAnimatorOverTime()
    {
        yield return new WaitForSeconds(disableAnimatorDelay);
        yield return new WaitForSeconds(viewAnimator.GetCurrentAnimatorClipInfo(0).Length);
        viewAnimator.enabled = false;
        disableAnimatorCoroutine = null;
    }

    /// <summary>
    /// The hide animation is started before the scene change.
    /// </summary>
    public void BackToMenu()
    {
        HideView();
        DataManager.Instance.BackToMainManu();
    }

    public void ExitToWindows()
    {
        HideView();
        Application.Quit();
    }

    /// <summary>
    /// Restores time, hides the panel, respawns the player and restarts the session timer;
    /// savedtime is kept.
    /// </summary>
    public void Respawn()
    {
        Time.timeScale = 1; viewPanel.SetActive(false);
        GameController.LocalPlayer.GetComponent<PlayerDeathHandler>().Respawn();
        timestart = 0;
        timestart = Time.time;
    }

    /// <summary>
    /// Runs only when a last-save tag is stored. It selects that save by tag, loads it, and changes
    /// the music only if the load reports success.
    /// </summary>
    public void QuickLoad()
    {
        if (DataManager.Instance.PlayerPrefsManager.HasLastSaveTag())
        {
            DataManager.Instance.SaveFileManager.SetSaveData("", DataManager.Instance.PlayerPrefsManager.GetLastSaveTag(), false);
            if (DataManager.Instance.SaveFileManager.LoadGame())
            {
                MonoSingleton<SoundManager>.Instance.ChangeMusicOnQuckLoad();
            }
        }
    }

    /// <summary>
    /// Offered after repeated deaths in the destroyed-base quest. It respawns the player, resets
    /// the countdown and notifies listeners.
    /// </summary>
    public void SkipEscapeDestroyedBaseQuest()
    {
        Respawn();
        GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.ResetCountdownTimer();
        OnSkipButtonPressed?.Invoke();
    }

    /// <summary>
    /// FreePlay is checked first, so a FreePlay game with the destroyed-base flag starts a new free
    /// play. The destroyed-base flag is checked before Campaign, and any other mode is treated as a
    /// tutorial.
    /// </summary>
    public void RestartScene()
    {
        if (DataManager.Instance.GetMode() == GameMode.FreePlay)
        {
            DataManager.Instance.NewFreePlay(DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.AfterIntro));
        }
        else if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
        {
            Respawn();
        }
        else if (DataManager.Instance.GetMode() == GameMode.Campaign)
        {
            DataManager.Instance.StopLoadingTerrainScene();
            DataManager.Instance.NewGame();
        }
        else
        {
            RestartTutorialScene();
        }
    }

    /// <summary>
    /// Shows the retry layout. Because ToggleQuickLoadAndRestartLevelButtons increments the count
    /// before this call, the third death is the first with the skip button and no details button.
    /// </summary>
    public void SetDestroyedBaseQuestButtons()
    {
        mainMenuButton.SetActive(false);
        quickLoadButton.SetActive(false);
        restartText.SetActive(false);
        tryAgainText.SetActive(true);
        smallQuickLoadButton.SetActive(true);
        restartLevelButton.SetActive(true);
        if (MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.EscapeDeadsCount >= 3)
        {
            detailsButton.SetActive(false);
            skipEscapeButton.SetActive(true);
        }
    }

    /// <summary>
    /// Restarts the tutorial that matches lastscene; any other scene value does nothing.
    /// </summary>
    private void RestartTutorialScene()
    {
        switch (DataManager.Instance.lastscene)
        {
            case SceneSet.TuTPowManagment:
                DataManager.Instance.BeginStartTutorial(SceneSet.TuTPowManagment);
                break;
            case SceneSet.TutWorkbench:
                DataManager.Instance.BeginStartTutorial(SceneSet.TutWorkbench);
                break;
            case SceneSet.TuTChemlab:
                DataManager.Instance.BeginStartTutorial(SceneSet.TuTChemlab);
                break;
            case SceneSet.TutBasicBuilding:
                DataManager.Instance.BeginStartTutorial(SceneSet.TutBasicBuilding);
                break;
            case SceneSet.TuTBasicMovement:
                DataManager.Instance.BeginStartTutorial(SceneSet.TuTBasicMovement);
                break;
            case SceneSet.TutPlantsGrowing:
                DataManager.Instance.BeginStartTutorial(SceneSet.TutPlantsGrowing);
                break;
            case SceneSet.TutShredderCrushingPrinting:
                DataManager.Instance.BeginStartTutorial(SceneSet.TutShredderCrushingPrinting);
                break;
            case SceneSet.TutHeavyRover:
                DataManager.Instance.BeginStartTutorial(SceneSet.TutHeavyRover);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// The elapsed time is read only when the MissionComplete key exists. On an exception the error
    /// is logged and fields not yet loaded keep their previous values.
    /// </summary>
    public void Load()
    {
        try
        {
            if (ES2.Exists("GameData?tag=MissionComplete"))
            {
                MissionComplete = ES2.Load<int>("GameData?tag=MissionComplete");
                savedtime = ES2.Load<float>("GameData?tag=savedtime");
            }

            if (ES2.Exists("EnviroData?tag=UniStartDate"))
            {
                DateES2 loadDate = ES2.Load<DateES2>("EnviroData?tag=UniStartDate");
                uniStartDay = loadDate.day;
                uniStartMonth = loadDate.month;
                uniStartYear = loadDate.year;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    public void Save()
    {
        try
        {
            ES2.Save(MissionComplete, "GameData?tag=MissionComplete");
            // Stores total play time, meaning the current session plus earlier sessions. Load puts
            // it back into savedtime.
            ES2.Save(Time.time - timestart + savedtime, "GameData?tag=savedtime");
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }


}
