/*
 * Runs a scripted walkthrough of HUD elements in one of two modes. In tutorialHUD mode the HUD is
 * forced visible, the configured objects are hidden and a welcome panel appears after a 4-second
 * realtime delay. In tutorialPipboy mode it polls until the touchscreen is opened, blocks
 * configured keys and shows the welcome panel after one second. From then on each panel close
 * advances panelIndex to the next TutorialHUDReference, runs its special actions, blinks its frame
 * or waits, and shows its text. The last panel's close runs the mode's finish routine, and
 * StopTutorial undoes the walkthrough at any stage.
 */
using GameSettings = Evlemex.OccupyMars.GameSettings;
using Cinemachine;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.UI.Tips;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RunnerSurvival;
using Utils;
using Evlemex.OccupyMars.IntroBaseNewSystem;

public class TutorialHUD : MonoBehaviour
{
    /// <summary>
    /// Shared by every DelayCoroutine: each finished delay invokes all listeners added so far and
    /// then removes them. A listener therefore fires once, on whichever pending delay ends first.
    /// </summary>
    UnityEvent onDelayFinished = new UnityEvent();
    /// <summary>
    /// Fired once by InvokeBlinkingFinished and then cleared; Blink adds ShowPanel here when the
    /// current reference has a frame.
    /// </summary>
    UnityEvent onBlinkingFinished = new UnityEvent();

    #region COMPONENTS
    [SerializeField] private KeyTranslation welcomeMessageKey;
    [SerializeField] private AudioClip AiSound;

    /// <summary>
    /// Walked in list order, one entry per closed panel; panelIndex selects the current entry.
    /// </summary>
    [SerializeField] private List<TutorialHUDReference> tutorialReferences;

    public enum TutorialHUDType { 
        tutorialHUD,
        tutorialPipboy
        }

    [SerializeField] private TutorialHUDType tutorialHUDType;

    [SerializeField] private List<Utils.KeyBlocker.BlockedKey> blockedKeys;
    #endregion

    #region VARIABLES
    private TutorialHUDReference currentTutorialReference;

    /// <summary>
    /// Seconds the frame blinks before the panel shows. Without a frame the wait is this value plus
    /// 1.1, so the default of 2 becomes 3.1 seconds.
    /// </summary>
    [SerializeField] private float frameIterations = 2f;
    [SerializeField] private Color targetColor;
    [SerializeField] private Color startColor;

    /// <summary>
    /// Starts at -1 so the first ProcessReferences call lands on index 0; BeginTutorial resets it
    /// for a rerun.
    /// </summary>
    int panelIndex = -1;

    /// <summary>
    /// Holds the ENABLE_HUD setting as it was before ForceShowHUD; TryEnableHud reads it back.
    /// </summary>
    bool hudEnabled;

    /// <summary>
    /// True while ForceShowHUD's change is in effect and hudEnabled holds the saved setting.
    /// </summary>
    bool hudForced;

    public event Action OnHudFinished;
    #endregion

    [ContextMenu("BeginTutorial")]
    public void BeginTutorial()
    {
        panelIndex = -1;

        switch (tutorialHUDType)
        {
            case TutorialHUDType.tutorialHUD:
                BeginTutorial_TutorialHUD();
                break;
            case TutorialHUDType.tutorialPipboy:
                // Pipboy mode sets the tablet offset up front, then waits for the touchscreen to
                // open before anything is shown.
                MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.SetTabletOffset();
                BeginTutorial_TutorialPipboy();
                break;
            default:
                break;
        }
    }

    private void ForceShowHUD()
    {
        // Saves the player's setting before overwriting it, so TryEnableHud can switch the HUD
        // back off if it was off.
        hudEnabled = GameSettings.Values.Interface.ENABLE_HUD;
        hudForced = true;
        GameSettings.Values.Interface.ENABLE_HUD = true;
        FindObjectOfType<GameOptions>().Interface.SetHUDVisible();
        GameControllerSecond.helmetGUI.CanvasGroupFPP.alpha = 1;
    }

    private void BeginTutorial_TutorialHUD()
    {
        // The monitor's sprite stays hidden for the HUD walkthrough; only
        // FinishTutorial_TutorialHUD or StopTutorial shows it again.
        MonoSingleton<IntroBaseNewSystemInitializer>.Instance.monitor2.canvasToSwitchDisable.GetComponent<SpriteRenderer>().enabled = false;
        ForceShowHUD();
        MovmentInfo.Instance.ControlsInformation.Toggle(false);
        DisableUIObjects();
        MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds,
                                                              SoundManager.Instance.alertsClips[37], 0f);
        // The welcome panel appears 4 realtime seconds later, through onDelayFinished.
        CreateDelay();
    }

    private void BeginTutorial_TutorialPipboy()
    {
        StartCoroutine(InputCoroutine());
        MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.ToggleSkipButton(false, null);
    }

    private void EndTutorial_TutorialPipboy()
    {
        // OnHudFinished is raised before the tips panel, blocked keys and pipboy close are
        // handled.
        OnHudFinished?.Invoke();
        MonoSingleton<TipsController>.Instance.ShowPanel();
        RemoveBlockedKeys();
        StartCoroutine(ClosePipboy());
    }

    private void CreateDelay()
    {
        onDelayFinished.AddListener(ShowWelcomePanel);
        StartCoroutine(DelayCoroutine(4f));
    }

    private void ShowWelcomePanel()
    {
        if (MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.IsActive)
        {
            MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.DisablePauseMenuPanel();
        }
        // In pipboy mode this undoes the input block set in InputCoroutine.
        GameController.LocalPlayer.GetComponent<PlayerInputHandler>().BlockInputs = false;
        MonoSingleton<PlayerTouchscreen>.Instance.ShowTutorialPanel(welcomeMessageKey);
        MonoSingleton<SoundManager>.Instance.PlayClip(SoundManager.Instance.alertsSounds, AiSound);
        // From here on, each tutorial panel close runs both handlers: the AI clip stops and the
        // next reference is processed.
        TutorialPanels.OnClosePanel += ResetAiSound;
        TutorialPanels.OnClosePanel += ProcessReferences;
    }

    private void ProcessReferences()
    {
        // With three references, closes one, two and three give indices 0, 1 and 2. At 2 the
        // handlers unsubscribe, leaving the finish handler added by ShowPanel to take the next
        // close.
        panelIndex++;
        // The previous reference's frame is hidden before the next one is selected, so at most one
        // frame is active.
        if (currentTutorialReference != null && currentTutorialReference.GameObjectFrame)
        {
            currentTutorialReference.GameObjectFrame.SetActive(false);
        }
        currentTutorialReference = tutorialReferences[panelIndex];

        if (currentTutorialReference.SpecialActionKeys.Count > 0)
        {
            foreach (SpecialAction specialActionKey in currentTutorialReference.SpecialActionKeys)
            {
                ProcessSpecialAction(specialActionKey);
            }
        }

        // Unsubscribing on the last entry keeps a further close from advancing panelIndex past the
        // end of the list.
        if (panelIndex == tutorialReferences.Count - 1)
        {
            TutorialPanels.OnClosePanel -= ResetAiSound;
            TutorialPanels.OnClosePanel -= ProcessReferences;
        }

        Blink();
    }

    private void ResetAiSound()
    {
        // Stops the alerts source with no delay, cutting off a clip still playing when the panel
        // is closed.
        StartCoroutine(MonoSingleton<SoundManager>.Instance.StopClipAfter(
            SoundManager.Instance.alertsSounds, 0));
    }

    private void ProcessSpecialAction(SpecialAction specialActionKey)
    {
        switch (specialActionKey)
        {
            // Weather icons get unscaled-time animators, matching the realtime waits used here,
            // and every WarningIconType is switched on.
            case SpecialAction.enableWeatherPanel:
                foreach (WarningIcon warningIcon in WarningIconsView.Instance.WarningIcons)
                {
                    warningIcon.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
                }
                foreach (WarningIconType way in Enum.GetValues(typeof(WarningIconType)).Cast<WarningIconType>())
                {
                    WarningIconsView.Instance.ChangeIconState(way, true, true);
                }
                break;
            case SpecialAction.disableWeatherPanel:
                foreach (WarningIconType way in Enum.GetValues(typeof(WarningIconType)).Cast<WarningIconType>())
                {
                    WarningIconsView.Instance.ChangeIconState(way, false, false);
                }
                break;
            case SpecialAction.enableWarningPanel:
                // Starts a tutorial warning for each WarningType except none, disabling the info
                // panel after each one.
                foreach (WarningType warning in Enum.GetValues(typeof(WarningType)).Cast<WarningType>())
                {
                    if (warning != WarningType.none)
                    {
                        WarningPanel.Instance.StartTutorialWarning(warning);
                        InfoPanelManager.Instance.DisablePanel();
                    }
                }
                break;
            case SpecialAction.disableWarningPanel:
                foreach (WarningType warning in Enum.GetValues(typeof(WarningType)).Cast<WarningType>())
                {
                    WarningPanel.Instance.StopWarning(warning);
                }
                break;
            // Switches the icon animators back to normal time before showing only the energy
            // warning.
            case SpecialAction.enablePowerStat:
                foreach (WarningIcon warningIcon in WarningIconsView.Instance.WarningIcons)
                {
                    warningIcon.GetComponent<Animator>().updateMode = AnimatorUpdateMode.Normal;
                }
                WarningPanel.Instance.StartTutorialWarning(WarningType.energy);
                InfoPanelManager.Instance.DisablePanel();
                break;
            case SpecialAction.disablePowerStat:
                WarningPanel.Instance.StopWarning(WarningType.energy);
                break;
            case SpecialAction.hideTarget:
                MonoSingleton<TargetManager>.Instance.TutorialTarget.SetActive(false);
                break;
            case SpecialAction.enableBuildingReq:
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.CreateTutorialRow();
                break;
            case SpecialAction.disableBuildingReq:
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.DestroyTutorialRow();
                break;
            default:
                break;
        }
    }
    private void Blink()
    {
        // With a frame, ShowPanel waits for the blink: 0.1 s plus frameIterations, or 2.1 s at the
        // default. Without a frame it waits frameIterations plus 1.1 s.
        if (currentTutorialReference.GameObjectFrame)
        {
            onBlinkingFinished.AddListener(ShowPanel);
            BeginBlink(currentTutorialReference.BeginBlink());
        }
        else
        {
            onDelayFinished.AddListener(ShowPanel);
            StartCoroutine(DelayCoroutine(frameIterations + 1.1f));
        }
    }

    private void ShowPanel()
    {
        MonoSingleton<PlayerTouchscreen>.Instance.ShowTutorialPanel(currentTutorialReference.KeyTranslation);
        if (currentTutorialReference.UseAiSound && currentTutorialReference.AiSound != null)
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(SoundManager.Instance.alertsSounds, currentTutorialReference.AiSound);
        }
        if (panelIndex == tutorialReferences.Count - 1) // if it's the last reference
        {
            // Only the last panel hooks a finish handler, so closing it ends the tutorial. In HUD
            // mode the tutorial target is hidden first, or the object named indicatorTutorial if
            // there is no target.
            switch (tutorialHUDType)
            {
                case TutorialHUDType.tutorialHUD:
                    if (MonoSingleton<TargetManager>.Instance.TutorialTarget)
                    {
                        MonoSingleton<TargetManager>.Instance.TutorialTarget.SetActive(false);
                    }
                    else
                    {
                        GameObject.Find("indicatorTutorial").SetActive(false);
                    }
                    TutorialPanels.OnClosePanel += FinishTutorial_TutorialHUD;
                    break;
                case TutorialHUDType.tutorialPipboy:
                    TutorialPanels.OnClosePanel += FinishTutorial_TutorialPipboy;
                    break;
                default:
                    break;
            }
        }
    }

    private void FinishTutorial_TutorialHUD()
    {
        // Unsubscribes first so the handler runs once per tutorial.
        TutorialPanels.OnClosePanel -= FinishTutorial_TutorialHUD;
        MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.DisablePauseMenuPanel();
        MonoSingleton<PlayerTouchscreen>.Instance.HideTutorialPanel();
        MonoSingleton<IntroBaseNewSystemInitializer>.Instance.OnTutorialHudFinish();
        foreach (WarningType warning in Enum.GetValues(typeof(WarningType)).Cast<WarningType>())
        {
            WarningPanel.Instance.StopWarning(warning);
        }
        // Stopping all coroutines ends BlinkingCoroutine, whose loop never exits by itself, along
        // with any pending delay.
        StopAllCoroutines();
        TryEnableHud();
        TutorialPanels.instance.closeButton.enabled = true;
        MonoSingleton<IntroBaseNewSystemInitializer>.Instance.monitor2.canvasToSwitchDisable.GetComponent<SpriteRenderer>().enabled = true;
    }

    private void FinishTutorial_TutorialPipboy()
    {
        // Pipboy close handling starts here; ClosePipboy keeps polling after this method returns.
        EndTutorial_TutorialPipboy();
        
        TutorialPanels.OnClosePanel -= FinishTutorial_TutorialPipboy;
        MovmentInfo.Instance.ControlsInformation.Toggle(true);
        MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.DisablePauseMenuPanel();
        // Turns both character controller components back on.
        PlayerAnimatorController.Instance.CCDrivenController.enabled = true;
        PlayerAnimatorController.Instance.CCDrivenController.m_Controller.enabled = true;
        // The HUD is only forced in tutorialHUD mode, so here TryEnableHud normally just clears
        // hudForced.
        TryEnableHud();
        TutorialPanels.instance.closeButton.enabled = true;
    }

    private void TryEnableHud()
    {
        // Only turns the HUD back off if the tutorial forced it on and it was off before. If it
        // was on, it stays on.
        if (hudForced && !hudEnabled)
        {
            GameControllerSecond.helmetGUI.CanvasGroupFPP.alpha = 0;
            GameSettings.Values.Interface.ENABLE_HUD = hudEnabled;
            FindObjectOfType<GameOptions>().Interface.SetHUDVisible();
        }
        // Clearing the flag makes repeated calls, such as StopTutorial after a finish, leave the
        // HUD alone.
        hudForced = false;
    }
    
    private void DisableUIObjects()
    {
        // Hides every reference's frame and toggle objects up front; BeginBlink later turns on
        // only the current one's.
        foreach (TutorialHUDReference tutorialHUDReference in tutorialReferences)
        {
            tutorialHUDReference.ToggleGameObjects(false, false);
        }
    }

    #region COROUTINES
    private void BeginBlink(GameObject frame)
    {
        StartCoroutine(BlinkingCoroutine(frame));
    }

    private IEnumerator BlinkingCoroutine(GameObject frame)
    {
        // A 0.1-second realtime wait comes before the frame check; a missing frame finishes the
        // blink at once.
        yield return new WaitForSecondsRealtime(0.1f);
        if (!frame)
        {
            InvokeBlinkingFinished();
            yield break;
        }
        // The blink's end is timed by a separate frameIterations delay. Meanwhile the loop below
        // keeps changing the color until the component's coroutines are stopped.
        onDelayFinished.AddListener(InvokeBlinkingFinished);
        StartCoroutine(DelayCoroutine(frameIterations));
        Image frameImage = frame.GetComponent<Image>();
        float colorValue = 0f;
        while (true)
        {
            while (colorValue < 1f)
            {
                // Steps of 0.05 take about 20 iterations each way, one wait per step; Lerp clamps
                // any overshoot past 0 or 1.
                colorValue += 0.05f;
                frameImage.color = Color.Lerp(startColor, targetColor, colorValue);
                yield return new WaitForSecondsRealtime(0.001f);
            }
            while (colorValue > 0f)
            {
                colorValue -= 0.05f;
                // With t = 1 - colorValue this fades from targetColor back to startColor,
                // mirroring the rise above.
                frameImage.color = Color.Lerp(targetColor, startColor, 1 - colorValue);
                yield return new WaitForSecondsRealtime(0.001f);
            }
        }
    }
    private void InvokeBlinkingFinished()
    {
        // Listeners are removed after invoking, so each ShowPanel added by Blink fires once.
        onBlinkingFinished?.Invoke();
        onBlinkingFinished.RemoveAllListeners();
    }
    

    private IEnumerator DelayCoroutine(float delayTime)
    {
        yield return new WaitForSecondsRealtime(delayTime);
        onDelayFinished?.Invoke();
        onDelayFinished.RemoveAllListeners();
    }

    private IEnumerator InputCoroutine()
    {
        while (true)
        {
            // Polls every 0.005 realtime seconds until the touchscreen reports it is open. Input
            // is then blocked, and one frame passes before the pipboy flow starts.
            if (MonoSingleton<PlayerTouchscreen>.Instance.opened)
            {
                GameController.LocalPlayer.GetComponent<PlayerInputHandler>().BlockInputs = true;
                yield return null;
                StartPipboy();
                AddBlockedKeys();
                yield break;
            }
            yield return new WaitForSecondsRealtime(0.005f);
        }
    }

    public void AddBlockedKeys()
    {
        // Adds each configured key to the player's KeyBlocker; RemoveBlockedKeys walks the same
        // list to undo it.
        foreach (Utils.KeyBlocker.BlockedKey blockedKey in blockedKeys)
        {
            MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.KeyBlocker.AddBlockedKey(blockedKey);
        }
    }

    public void RemoveBlockedKeys()
    {
        foreach (Utils.KeyBlocker.BlockedKey blockedKey in blockedKeys)
        {
            MonoSingleton<GameControllerSecond>.Instance.playerInputHandler.KeyBlocker.RemoveBlockedKey(blockedKey);
        }
    }

    private IEnumerator ClosePipboy()
    {
        GameObject pipboyCanvas = MonoSingleton<PlayerTouchscreen>.Instance.canvas.GetComponent<Canvas>().gameObject;
        while (true)
        {
            // Tablet, pause or touchscreen input, or the canvas being hidden some other way, each
            // closes the pipboy.
            if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.tabletDown ||
                GameControllerSecond.RewiredInput.inputVarDefault.pauseMenuDown ||
                GameControllerSecond.RewiredInput.inputVarTouchscreen.TabletTouchScreen ||
                !pipboyCanvas.activeSelf)
            {
                MonoSingleton<PlayerTouchscreen>.Instance.HideTutorialPanel();
                // One frame passes between hiding the panel and hiding the touchscreen;
                // StopAllCoroutines then ends this and any other coroutine on the component.
                yield return null;
                MonoSingleton<PlayerTouchscreen>.Instance.Hide();
                MonoSingleton<TipsController>.Instance.Init();
                StopAllCoroutines();
                yield break;
            }
            yield return new WaitForSecondsRealtime(0.005f);
        }
    }

    private void StartPipboy()
    {
        // The welcome panel is shown one realtime second after the tips panel is hidden.
        onDelayFinished.AddListener(ShowWelcomePanel);
        MonoSingleton<TipsController>.Instance.HidePanel();
        StartCoroutine(DelayCoroutine(1f));
    }
    #endregion

    /// <summary>
    /// Removing handlers that were never added is harmless, so this teardown works from any stage.
    /// It leaves every reference with its toggle objects on and its frame off.
    /// </summary>
    public void StopTutorial()
    {
        StopAllCoroutines();
        onDelayFinished.RemoveAllListeners();
        onBlinkingFinished.RemoveAllListeners();
        TutorialPanels.OnClosePanel -= ProcessReferences;
        TutorialPanels.OnClosePanel -= ResetAiSound;
        TutorialPanels.OnClosePanel -= FinishTutorial_TutorialHUD;
        TutorialPanels.OnClosePanel -= FinishTutorial_TutorialPipboy;
        TryEnableHud();
        if (tutorialHUDType == TutorialHUDType.tutorialPipboy)
        {
            RemoveBlockedKeys();
        }
        else if (tutorialHUDType == TutorialHUDType.tutorialHUD)
        {
            MonoSingleton<IntroBaseNewSystemInitializer>.Instance.monitor2.canvasToSwitchDisable.GetComponent<SpriteRenderer>().enabled = true;
        }
        MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.DisablePauseMenuPanel();
        MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.TutorialPanels.ClosePanel();
        MonoSingleton<PlayerTouchscreen>.Instance.HideTutorialPanel();
        foreach (TutorialHUDReference tutorialHUDReference in tutorialReferences)
        {
            tutorialHUDReference.DisableObjectsToDisable();
            tutorialHUDReference.ToggleGameObjects(true, false);
        }
    }
}

/// <summary>
/// Serialized entry for one walkthrough step: its panel text, an optional frame to blink, an
/// optional AI clip, special actions, and objects to show or hide.
/// </summary>
[Serializable]
public class TutorialHUDReference
{
    #region COMPONENTS
    [Header("Translations")]
    [SerializeField]
    private KeyTranslation keyTranslation;

    [Header("Game objects")]
    [SerializeField]
    private GameObject gameObjectFrame;

    public bool UseAiSound;
    public AudioClip AiSound;

    #region VARIABLES
    public KeyTranslation KeyTranslation
    {
        get { return keyTranslation; }
    }

    [Header("Special actions")]
    [SerializeField]
    private List<SpecialAction> specialActions = new List<SpecialAction>();

    public List<SpecialAction> SpecialActionKeys
    {
        get { return specialActions; }
    }

    [SerializeField]
    private List<GameObject> gameObjectsToToggle = new List<GameObject>();
    [SerializeField]
    private List<GameObject> gameObjectsToDisable = new List<GameObject>();

    #endregion

    #endregion

    public GameObject GameObjectFrame
    {
        get { return gameObjectFrame; }
    }

    /// <summary>
    /// Hides gameObjectsToDisable, then shows the toggle objects and the frame, and returns the
    /// frame for BlinkingCoroutine. A null frame makes the blink finish at once.
    /// </summary>
    public GameObject BeginBlink()
    {
        DisableObjectsToDisable();
        ToggleGameObjects(true, true); 
        return gameObjectFrame;
    }

    /// <summary>
    /// The first argument sets the toggle objects' active state and the second sets the frame's;
    /// destroyed or empty entries are skipped.
    /// </summary>
    public void ToggleGameObjects(bool gameObjects, bool frame)
    {
        if (gameObjectFrame)
        {
            gameObjectFrame?.SetActive(frame);
        }
        if (gameObjectsToToggle.Count > 0)
        {
            foreach (GameObject gameObjectToToggle in gameObjectsToToggle)
            {
                if (gameObjectToToggle)
                {
                    gameObjectToToggle?.SetActive(gameObjects);
                }
            }
        }
    }

    public void DisableObjectsToDisable()
    {
        if (gameObjectsToDisable.Count > 0)
        {
            foreach (GameObject gameObjectToToggle in gameObjectsToDisable)
            {
                if (gameObjectToToggle)
                {
                    gameObjectToToggle?.SetActive(false);
                }
            }
        }
    }
}
