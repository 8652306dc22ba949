/*
 * Runs the main menu: it restores time scale and settings, prepares the panels, and chooses
 * between a first-launch profile flow and a normal entry. After the panels are shown it enables
 * input and checks the saved flags from a hardware-lighting crash. It also gates free play behind
 * campaign completion and forwards the day and night sky transitions for FreePlayPanel.
 */
using System.Collections;
using _01_TelsaRen.Scripts.Dialogues;
using Evlemex;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.UI.ChangePanel;
using PlayerProfile;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuManager : UIMenuManager
{
    [SerializeField] private bool enableFreeplayWithoutCampaignFinished;

    [Header("Transitions Parameters")]
    [SerializeField] private MainMenuTimeManager timeManager;
    [SerializeField] private MainMenu mainMenu;
    [SerializeField] private ProfileEditorUi profileUI;
    
    [SerializeField] private ChangePanelActivator changePanelActivator;
    [SerializeField] private DataCleaner dataCleaner;
    
    [SerializeField] private FreePlayPanel freePlayPanel;
    [SerializeField] private PopUpController finishCampaignToUnlockFreeplayPopup;
    [SerializeField] private PopUpController finishCampaignToUnlockFreeplayPopupTutorial;
    [SerializeField] private PopUpController crashPopup;
    [SerializeField] private PressAnyKeyPanel pressAnyKeyPanel;

    [SerializeField] private Camera starsCamera;
    
    /// <summary>
    /// Being static, this value is shared across every instance and scene load for the life of the
    /// process.
    /// </summary>
    [SerializeField] private static bool isFirstMainMenuEntry = true;
    
    public PopUpController FinishCampaignToUnlockFreeplayPopupTutorial => finishCampaignToUnlockFreeplayPopupTutorial;
    public static bool IsFirstMainMenuEntry
    {
        get => isFirstMainMenuEntry;
        set => isFirstMainMenuEntry = value;
    }

    private void Awake()
    {
        // The time scale is reset so scaled time runs in the menu regardless of the value an
        // earlier scene left.
        Time.timeScale = 1;
        
        mainMenu.menuOptions.LoadSettings();
        mainMenu.menuOptions.SetSettings();
        
        // The handler is removed in OnDestroy, so the static sceneLoaded event does not keep
        // calling a destroyed manager.
        SceneManager.sceneLoaded += MainMenuChecker;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= MainMenuChecker;
    }

    public void FixStarsCamera()
    {
        StartCoroutine(FixeStarsCameraEnumerator());
    }

    IEnumerator FixeStarsCameraEnumerator()
    {
        // Waits one frame before enabling the stars camera.
        yield return null;
        starsCamera.enabled = true;
    }

    private void MainMenuChecker(Scene scene, LoadSceneMode mode)
    {
        if(!mainMenu.isProfileCreated()) { return; }
    }

    public override IEnumerator PrepareUICoroutine()
    {
        PrepareUIPanels();
        // Init tag 1 takes the first-launch path. Setting it to 0 afterward sends later entries to
        // the plain delayed EnableMainPanel branch.
        if (DataManager.Instance.PlayerPrefsManager.GetInitApplicationTag() == 1)
        {
            if (mainMenu.isProfileCreated() == false)
            {
                // Without a profile, the StartOptions group opens with the profile editor forced
                // instead of the main panel.
                changePanelActivator.ChangePanelGroupToEnableName = "StartOptions";
                profileUI.IsForced = true;
                yield return new WaitForSecondsRealtime(1.0f);
                changePanelActivator.Activate();
            }
            else
            {
                yield return new WaitForSecondsRealtime(1.0f);
                changePanelActivator.Activate();
                StartCoroutine(firstInGameTransition(mainPanels[0]));
            }
            dataCleaner.OnStartDataCleaner();
            DataManager.Instance.PlayerPrefsManager.SetInitApplicationTag(0);
        }
        else
        {
            yield return new WaitForSecondsRealtime(1.0f);
            EnableMainPanel();
        }
        
        // Input is enabled only after the chosen branch has waited and opened its panel.
        GameControllerSecond.MasterChangePanel.InputEnabled = true;
        GameControllerSecond.MasterChangePanel.SelectLastSelected();
   
        // Both keys must exist, and bool.Parse expects "True"/"False" text. After a crash with
        // lighting on, lighting is turned off and the popup is shown, while CrushDetected stays
        // true; on the next entry, lighting is false and the crash flag is true, so only the flag
        // is cleared.
        if (SettingJsonLoader.Loader.GetValue("HardwareLighting", out var hardwareLightning) &&
            SettingJsonLoader.Loader.GetValue("CrushDetected", out var crushDetection))
        {
            var isHWChecked = bool.Parse(hardwareLightning);
            var isHardwareCrushed = bool.Parse(crushDetection);
            
            if (isHWChecked && isHardwareCrushed)
            {
                SettingJsonLoader.Loader.SaveValue("HardwareLighting", false.ToString());
                yield return new WaitForSecondsRealtime(1.0f);
                crashPopup.OpenPopUp();
            }
            else if (!isHWChecked && isHardwareCrushed)
            {
                SettingJsonLoader.Loader.SaveValue("CrushDetected", false.ToString());
            }
        }
    }

    public override void EnableMainPanel()
    {
        changePanelGroup.EnableGroup("Main");
        StartCoroutine(firstInGameTransition(mainPanels[0]));
    }

    public override IEnumerator EnableMainMenuPanelCoroutine()
    {
        // This uses realtime so the delay is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(1.0f);
        EnableMainPanel();
    }

    public void TransitionToDay()
    {
        timeManager.switchToDay();
    }

    public void TransitionToNight()
    {
        timeManager.switchToNight();
    }
  
    public void OnFreeplayClicked()
    {
        // The serialized flag bypasses the campaign requirement. Otherwise only a finished
        // campaign opens the panel, and anything else shows the unlock popup.
        if (enableFreeplayWithoutCampaignFinished || DataManager.Instance.PlayerPrefsManager.IsCampaignFinished())
        {
            freePlayPanel.MainButtonClick();
            // The grid layout is adjusted after the open call, which returns early if a transition
            // is running.
            freePlayPanel.ChangingPanelSizeAndPosForWideScreen();
        }
        else
        {
            finishCampaignToUnlockFreeplayPopup.OpenPopUp();
        }
    }

    public void OnCoopClicked()
    {
        MarsCoopManager.Instance.OnCoopBTNClicked();
    }

    public bool isMenuPanelActive()
    {
        // A missing menu or panel reference counts as inactive rather than throwing.
        if(mainMenu == null || mainMenu.MainPanel == null)
        {
            return false;
        }
        return mainMenu.MainPanel.activeInHierarchy;
    }
}
