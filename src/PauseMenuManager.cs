/*
 * Runs the in-game pause menu on top of the UIMenuManager base. EnablePauseMenuPanel pauses
 * playing audio, shows the background and raises OnPauseMenuActivated. Two frames after preparing
 * the panels, it opens the main panel and rewires controller navigation around the save, load and
 * return-from-tutorial buttons according to what is allowed now. DisablePauseMenuPanel resumes
 * audio, raises OnPauseMenuDeactivated and slides the main panel off screen in unscaled time
 * before hiding it and resetting selection. Blocked is exposed through its property and otherwise
 * unused here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.IntroBaseNewSystem;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class PauseMenuManager : UIMenuManager
{
    [SerializeField] private GameObject backgroundCanvas;


    [SerializeField] LoadGamePausePanel loadGamePausePanel;
    [SerializeField] SaveGamePausePanel saveGamePausePanel;
    [SerializeField] GameOptions gameOption;
    [SerializeField] private MainMenuOptions options;
    [SerializeField] private Button saveGameButton;
    [SerializeField] private Button aboveSaveGameButton;
    [SerializeField] private Button loadGameButton;
    [SerializeField] private Button bellowLoadGameButton;
    [SerializeField] private Button returnFromIntroTutorialButton;
    [SerializeField] private Button aboveReturnFromIntroTutorialButton;
    [SerializeField] private Button belowReturnFromIntroTutorialButton;
    
    private bool isActive;

    private bool blocked = false;

    public bool IsActive { get { return isActive; } set { isActive = value; } }

    public bool Blocked { get { return blocked; } set { blocked = value; } }
    public GameOptions GameOption { get { return gameOption; } }

    public event Action OnPauseMenuActivated;
    public event Action OnPauseMenuDeactivated;

    void Start()
    {
        DataManager.Instance.SaveFileManager.SetSaveData("", " ", true);

        StartCoroutine(InitCoroutine());

        // Discord
        DiscordController.Instance.UpdateActivity(DiscordController.Instance.desList[0]);
    }

    private IEnumerator InitCoroutine()
    {
        // Waits a tenth of a second in real time, unaffected by timeScale, before initializing the
        // save, load and options panels.
        yield return new WaitForSecondsRealtime(0.1f);
        loadGamePausePanel.Init();
        saveGamePausePanel.Init();
        options.Initialization();
    }

    public void BackToGame()
    {
        // Ignored while a panel transition coroutine is running.
        if (IsTransitionCorutineRunning)
        {
            return;
        }

        MonoSingleton<PlayerTouchscreen>.Instance.HidePausePanel();
    }

    public void BackToMainManu()
    {
        MonoSingleton<SoundManager>.Instance.Pause(new List<AudioSource>() { MonoSingleton<SoundManager>.Instance.musicAudio }, false);
        MonoSingleton<SoundManager>.Instance.Mute(new List<AudioMixer>() { MonoSingleton<SoundManager>.Instance.musicMixer }, false);

        DataManager.Instance.BackToMainManu();
    }

    public void ExitToWindows()
    {
        Application.Quit();
    }

    [ContextMenu("Włącz Pauze")]
    public void EnablePauseMenuPanel()
    {
        isActive = true;

        foreach (AudioSource sound in MonoSingleton<SoundManager>.Instance.audioSourcesToPause)
        {
            // Only sources that are playing are paused. On disable, every non-null source in the
            // list gets UnPause.
            if(sound && sound.isPlaying)
            {
                sound.Pause();
            }
        }

        backgroundCanvas.SetActive(true);

        OnPauseMenuActivated?.Invoke();

        StartCoroutine(PrepareUICoroutine());
    }

    public override IEnumerator PrepareUICoroutine()
    {
        PrepareUIPanels();

        // Two frames pass after PrepareUIPanels before the main panel opens and navigation is
        // rewired.
        yield return null;
        yield return null;

        EnableMainPanel();
        ToogleSaveLoadButton();
        ToggleReturnFromIntroTutorialButton();
    }

    public override void EnableMainPanel()
    {
        changePanelGroup.EnableGroup("Main");

        // mainPanels[0] is the panel that DisableUICoroutine later slides away and hides.
        StartCoroutine(firstInGameTransition(mainPanels[0]));
    }

    [ContextMenu("Wyłącz Pauze")]
    public void DisablePauseMenuPanel()
    {
        isActive = false;

        foreach (AudioSource sound in MonoSingleton<SoundManager>.Instance.audioSourcesToPause)
        {
            if (sound)
            {
                sound.UnPause();
            }
        }

        OnPauseMenuDeactivated?.Invoke();

        StartCoroutine(DisableUICoroutine());
    }

    private IEnumerator DisableUICoroutine()
    {
        // The flag stays set across both half-second waits, about one second of real time.
        isCorutineRunning = true;

        // SetUpdate(true) runs the tween on unscaled time, matching the realtime waits, so it
        // animates even while game time is paused.
        mainPanels[0].transform.DOLocalMoveX(offScreenPosX, 0.5f).SetEase(easingTypeForTransitions).SetUpdate(true);

        yield return new WaitForSecondsRealtime(0.5f);

        mainPanels[0].SetActive(false);

        backgroundCanvas.SetActive(false);

        // Reset so the next opening starts from the first entry.
        selectedIndex = 0;

        previousSelectedIndex = 0;

        yield return new WaitForSecondsRealtime(0.5f);

        isCorutineRunning = false;
    }

    /// <summary>
    /// Each branch links only interactable buttons, so navigation skips disabled ones. Example:
    /// with CanSave false and CanLoad true, the chain is above button, then load, then the button
    /// below load.
    /// </summary>
    protected void ToogleSaveLoadButton()
    {
        if(DataManager.Instance.CanSave)
        {
            saveGameButton.interactable = true;
            if(DataManager.Instance.CanLoad)
            {
                loadGameButton.interactable = true;
                aboveSaveGameButton.SetNavigationDown(saveGameButton);
                saveGameButton.SetNavigationDown(loadGameButton);
                loadGameButton.SetNavigationUp(saveGameButton);
                bellowLoadGameButton.SetNavigationUp(loadGameButton);
            }
            else
            {
                loadGameButton.interactable = false;
                aboveSaveGameButton.SetNavigationDown(saveGameButton);
                saveGameButton.SetNavigationDown(bellowLoadGameButton);
                bellowLoadGameButton.SetNavigationUp(saveGameButton);
               
            }
        }
        else
        {
            saveGameButton.interactable = false;
            if(DataManager.Instance.CanLoad)
            {
                loadGameButton.interactable = true;
                aboveSaveGameButton.SetNavigationDown(loadGameButton);
                loadGameButton.SetNavigationUp(aboveSaveGameButton);
                bellowLoadGameButton.SetNavigationUp(loadGameButton);
            }
            else
            {
                loadGameButton.interactable = false;
                aboveSaveGameButton.SetNavigationDown(bellowLoadGameButton);
                bellowLoadGameButton.SetNavigationUp(aboveSaveGameButton);
            }
        }
    }

    protected void ToggleReturnFromIntroTutorialButton()
    {
        if(returnFromIntroTutorialButton == null)
        {
            return;
        }

        // Unity's object-to-bool conversion makes this true only when Instance returns a live
        // object.
        bool isIntroBase = MonoSingleton<IntroBaseNewSystemInitializer>.Instance;
        bool isTutorial = GameControllerSecond.isTutorial && MonoSingleton<LoadTutorials>.Instance;

        // The button is hidden unless both the intro base and the tutorial are present, and
        // navigation then joins its neighbours directly.
        if(!isIntroBase || !isTutorial)
        {
            returnFromIntroTutorialButton.gameObject.SetActive(false);
            aboveReturnFromIntroTutorialButton.SetNavigationDown(belowReturnFromIntroTutorialButton);
            belowReturnFromIntroTutorialButton.SetNavigationUp(aboveReturnFromIntroTutorialButton);
            return;
        }

        returnFromIntroTutorialButton.gameObject.SetActive(true);

        // When the tutorial refuses a return right now, the button stays visible but disabled and
        // navigation bypasses it.
        if(!MonoSingleton<LoadTutorials>.Instance.CanReturnFromTutorialAtThisMoment())
        {
            returnFromIntroTutorialButton.interactable = false;
            aboveReturnFromIntroTutorialButton.SetNavigationDown(belowReturnFromIntroTutorialButton);
            belowReturnFromIntroTutorialButton.SetNavigationUp(aboveReturnFromIntroTutorialButton);
            return;
        }

        returnFromIntroTutorialButton.interactable = true;
        aboveReturnFromIntroTutorialButton.SetNavigationDown(returnFromIntroTutorialButton);
        belowReturnFromIntroTutorialButton.SetNavigationUp(returnFromIntroTutorialButton);

    }

    public void ReturnFromTutorial()
    {
        StartCoroutine(ReturnFromTutorialCoroutine());
    }

    /// <summary>
    /// Closes the pause panel first, then waits one frame before restarting the tutorial.
    /// </summary>
    private IEnumerator ReturnFromTutorialCoroutine()
    {
        BackToGame();
        yield return null;

        MonoSingleton<LoadTutorials>.Instance.RestartTutorial();

    }

}
