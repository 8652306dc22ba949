/*
 * Sets up and runs the destroyed-base escape scenario, only when the game mode includes
 * DestroyedBaseQuest. Start moves the scene pieces and the player into place, wires cutscene and
 * checkpoint events, and routes the player's Respawn event to RestartPlayerAfterDeath. Each
 * checkpoint trigger advances currentCheckpoint, snapshots items and player state, and switches
 * the respawn listener to RestartToCheckPoint. That method restores the snapshot, or falls back to
 * the full restart when none exists. StartEscapeAudio restarts the sandstorm and alarm music after
 * the cutscene and after every restart. OnDestroy undoes the subscriptions and player effects
 * unless the scene is unloading.
 */
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UnityEngine;

public class SetupDestroyedBase : MonoBehaviour
{
    /// <summary>
    /// Start moves both this object and the intro objects here.
    /// </summary>
    [SerializeField] private Vector3 movePosition = new Vector3(544.2f, 138.09f, 537.8f);
    [SerializeField] private Transform playerStaringPosition=null;
    [Header("Player position on checkpoints")]
    [SerializeField] private Vector3 checkpoint1PlayerPosition=new Vector3(0,0,0);
    [SerializeField] private Vector3 checkpoint2PlayerPositon=new Vector3(0,0,0);

    [SerializeField] private AfterIntroFlagDestroyed introObjects = null;
    [SerializeField] private EscapeFromDestroyBaseActivator escapeCutsceneActivator = null;
    [SerializeField] private GetUpCutsceneActivator getUpCutsceneActivator=null;
    [SerializeField] private QuestReferenceGetterDestroyedBase questReferenceGetterDestroyedBase=null;
    [SerializeField] private DestroyedBaseQuestItemRestart destroyedBaseQuestItemRestart=null;
    [SerializeField] private MusicPlayer musicPlayer=null;

    /// <summary>
    /// Stays null until the first checkpoint, which is how RestartToCheckPoint knows to fall back
    /// to a full restart.
    /// </summary>
    private DestroyedCheckpointDataHolder currentCheckpointDataHolder;

    /// <summary>
    /// Advanced only by CheckPointEntered, from Start to CheckPointOne to CheckPointTwo; later
    /// values are never assigned here.
    /// </summary>
    public Checkpoint currentCheckpoint;

    public enum Checkpoint
    {
        Start,
        CheckPointOne,
        CheckPointTwo,
        CheckPointThree,
        CheckPointFour,
        CheckPointFive,
        CheckPointSix
    }

    void Start()
    {
        // Runs in every game mode; the rest of Start only in the destroyed-base quest.
        UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.ResetCountdownTimer();
        if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
        {
            Freeplay.Data.FreeplayStartConditions.SetupBaseCampainValues();
            // The get-up cutscene starts from DataManager's start button rather than from Start.
            DataManager.OnStartButtonClick += PlayGetUpCutscene;
            // Both handlers run when the cutscene ends: audio first, then the escape quests and
            // autosave.
            getUpCutsceneActivator.OnCutsceneEnd += StartEscapeAudio;
            getUpCutsceneActivator.OnCutsceneEnd += StartQuestsEscapeFromDestroyedBase;
            questReferenceGetterDestroyedBase.OnCheckpointOneEnter += CheckPointEntered;
            questReferenceGetterDestroyedBase.OnCheckpointTwoEnter += CheckPointEntered;
            // Snapshot of items at escape start, restored by RestartItems when the player dies
            // before any checkpoint.
            destroyedBaseQuestItemRestart.SaveItemsOnEscapeStart();
            introObjects.SetActiveAfterIntro(true); 
            questReferenceGetterDestroyedBase.EnableAllQuestTriggers(true);
            
            MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.INVENTORY, true);
           
            // Initial respawn handler; CheckPointEntered later swaps it for RestartToCheckPoint.
            GameController.LocalPlayer.Respawn.AddListener(RestartPlayerAfterDeath);
            DataManager.Instance.AddModeAdditional(GameModeAdditional.DestroyedBaseQuest);
            transform.position = movePosition;
            introObjects.transform.position = movePosition;
            SetupPlayerForEscape();

            currentCheckpoint = Checkpoint.Start;
            var playerInputHandler = GameController.LocalPlayer.GetComponent<PlayerInputHandler>();
            if (playerInputHandler != null)
            {
                playerInputHandler.BlockHelmet = true;
            }
            // RestartPlayerAfterDeath passes the same values, so a full restart returns the sky to
            // this starting time.
            UltimateSurvivalMod.GameControllerSecond.unistorm.updateFromForce(9, 17);
            MonoSingleton<NotificationController>.Instance.ChangeWarningIconState(WarningIconType.Dust, true, false);
            MonoSingleton<NotificationController>.Instance.ChangeWarningIconState(WarningIconType.Warning, false, false);
            UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_HOUSTON_PROBLEM);
        }
    }


    [ContextMenu("PlayCutscene")]
    public void PlayGetUpCutscene()
    {
        MonoSingleton<WeatherEventSystem>.Instance.StartWeather(WeatherType.SAND_STORM, 45, true);
        getUpCutsceneActivator.StartGetUpCutscene();
    }

    public void ResetCameraAfterDead()
    {
        MonoSingleton<Touchscreen>.Instance.disableCameraPauseMenu(.6f);
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setPlayerMovementInput();
    }

    /// <summary>
    /// Music stop and start-button unsubscribe always run; the remaining cleanup runs only when the
    /// scene is not unloading.
    /// </summary>
    private void OnDestroy()
    {
        musicPlayer.MusicFinished();
        DataManager.OnStartButtonClick -= PlayGetUpCutscene;
        if (!DataManager.Instance.DuringSceneUnloading)
        {
            getUpCutsceneActivator.OnCutsceneEnd -= StartEscapeAudio;
            getUpCutsceneActivator.OnCutsceneEnd -= StartQuestsEscapeFromDestroyedBase;
            questReferenceGetterDestroyedBase.OnCheckpointOneEnter -= CheckPointEntered;
            questReferenceGetterDestroyedBase.OnCheckpointTwoEnter -= CheckPointEntered;
            MonoSingleton<WeatherEventSystem>.Instance.StopWeatherInDestroyedBase();
            // LocalPlayer is checked before each lookup, so cleanup is skipped when the player
            // object is gone.
            if (GameController.LocalPlayer && GameController.LocalPlayer.TryGetComponent(out PlayerInputHandler playerInputHandler))
            {
                playerInputHandler.BlockHelmet = false;
            }
            if (GameController.LocalPlayer && GameController.LocalPlayer.TryGetComponent(out PlayerVitals playerVitals))
            {
                playerVitals.SetAdrenaline(false);
            }

            if (UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager!=null)
            {
                UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetAllViews.CountdownTimerManager.ResetCountdownTimer();
            }
        }
    }

    public void StartQuestsEscapeFromDestroyedBase()
    {
        questReferenceGetterDestroyedBase.StartQuestsEscapingFromDestroyedBase();
        // The autosave coroutine runs on DataManager, so its lifetime follows that component
        // rather than this one.
        DataManager.Instance.StartCoroutine(DataManager.Instance.SaveFileManager.AutoSave(0.3f, null));
    }

    /// <summary>
    /// Puts the player at the start point with a cracked helmet, health 50 and adrenaline on.
    /// </summary>
    private void SetupPlayerForEscape()
    {
        GameController.LocalPlayer.transform.position = playerStaringPosition.position;
        UltimateSurvivalMod.GameControllerSecond.damageGUI.crashHelmet(true);   
        GameController.LocalPlayer.Health.Set(50f);
        var playerVitals = GameController.LocalPlayer.GetComponent<PlayerVitals>();
        if (playerVitals!=null)
        {
            playerVitals.SetAdrenaline(true);
        }
     
    }
    /// <summary>
    /// Full restart from the start point with the items saved at escape start; currentCheckpoint is
    /// still Start on this path.
    /// </summary>
    public void RestartPlayerAfterDeath()
    {
        GameController.LocalPlayer.transform.position = playerStaringPosition.position;
        UltimateSurvivalMod.GameControllerSecond.unistorm.updateFromForce(9, 17);
        introObjects.ResetRadiation();
        WarningPanel.Instance.StopAllWarnings();
        ResetCameraAfterDead();
        questReferenceGetterDestroyedBase.RestartQuestsEscapingFromDestroyedBase(currentCheckpoint);
        GameController.LocalPlayer.Health.Set(50f);
        destroyedBaseQuestItemRestart.RestartItems();
        introObjects.ResetEvents(currentCheckpoint);
        questReferenceGetterDestroyedBase.RestartDoors(currentCheckpoint);
        StartEscapeAudio();
    }

    /// <summary>
    /// Captures hour, minute, health, hunger and radiation at the moment the checkpoint is reached.
    /// </summary>
    public void CreateCheckpointData()
    {
        currentCheckpointDataHolder = null;
        currentCheckpointDataHolder = new DestroyedCheckpointDataHolder(
            UltimateSurvivalMod.GameControllerSecond.unistorm.Hour,
            UltimateSurvivalMod.GameControllerSecond.unistorm.Minute,
            GameController.LocalPlayer.Health.Get(),
            GameController.LocalPlayer.Hunger.Get(),
            MonoSingleton<PlayerAndSuitParams>.Instance.radiation.Get());
    }
    /// <summary>
    /// Both checkpoint triggers call this, so the number of entries decides the checkpoint. The
    /// first entry goes Start to CheckPointOne and the second to CheckPointTwo; any later entry
    /// returns early without saving.
    /// </summary>
    public void CheckPointEntered()
    {
        switch(currentCheckpoint)
        {
            case Checkpoint.Start:
                currentCheckpoint = Checkpoint.CheckPointOne;
                break;
            case Checkpoint.CheckPointOne:
                currentCheckpoint = Checkpoint.CheckPointTwo;
                break;
            case Checkpoint.CheckPointTwo:
                return;
        }
        destroyedBaseQuestItemRestart.CheckPointSaveItems();
        CreateCheckpointData();
        // Both listeners are removed before adding, so RestartToCheckPoint stays registered once
        // after two checkpoints.
        GameController.LocalPlayer.Respawn.RemoveListener(RestartPlayerAfterDeath);
        GameController.LocalPlayer.Respawn.RemoveListener(RestartToCheckPoint);
        GameController.LocalPlayer.Respawn.AddListener(RestartToCheckPoint);
    }


    /// <summary>
    /// Restores the checkpoint snapshot's time and hunger, sets health to 50, and reloads
    /// checkpoint items, doors, events and quests for currentCheckpoint.
    /// </summary>
    public void RestartToCheckPoint()
    {
        if (currentCheckpointDataHolder!=null)
        {
            switch (currentCheckpoint)
            {
                case Checkpoint.CheckPointOne:
                    GameController.LocalPlayer.transform.position = checkpoint1PlayerPosition;
                    break;
                case Checkpoint.CheckPointTwo:
                    GameController.LocalPlayer.transform.position = checkpoint2PlayerPositon;
                    break;
            }
            
            UltimateSurvivalMod.GameControllerSecond.unistorm.updateFromForce(currentCheckpointDataHolder.currentHour, currentCheckpointDataHolder.currentMinute);
            GameController.LocalPlayer.Health.Set(50f);
            GameController.LocalPlayer.Hunger.Set(currentCheckpointDataHolder.currentHunger);
            introObjects.ResetRadiation();
            WarningPanel.Instance.StopAllWarnings();
            ResetCameraAfterDead();
            destroyedBaseQuestItemRestart.CheckPointLoadItems();
            questReferenceGetterDestroyedBase.RestartDoors(currentCheckpoint);
            introObjects.ResetEvents(currentCheckpoint);
            questReferenceGetterDestroyedBase.RestartQuestsEscapingFromDestroyedBase(currentCheckpoint);
            StartEscapeAudio();
        }
        else
        {
            RestartPlayerAfterDeath();
        }
    }


    /// <summary>
    /// Re-enables the world camera's listener, restarts the saved sandstorm, and replaces the
    /// queued music and AI clips with the red-alert loop.
    /// </summary>
    public void StartEscapeAudio()
    {
        AudioListener al = GameController.WorldCamera.gameObject.GetComponent<AudioListener>();
        if (al != null)
        {
            al.enabled = true;
        }
        WeatherEventSystem.Instance.StartSavedWeather(WeatherType.SAND_STORM, 45,true);
        SoundManager soundManager = MonoSingleton<SoundManager>.Instance;
        // Stops every coroutine on SoundManager before the queue is cleared and the priority music
        // starts.
        soundManager.StopAllCoroutines();
        soundManager.SetIgnoreAiClips(false);
        soundManager.musicQueuePlayer.UnregisterAll();
        soundManager.PlayPriorityMusic(MonoSingleton<SoundManager>.Instance.musicAudio, MonoSingleton<SoundManager>.Instance.RedAlertBackGroundLoop, musicPlayer);
        soundManager.AiAudioClips.Clear();
      
    }

}
