/*
 * Drives the helmet panel HUD: it copies player stats and the in-game clock into image fill
 * amounts and texts, sets up several UI subsystems, and handles Back and main-menu moves between
 * panels. Awake hooks the base and hacking panels into the save and load events, and OnDestroy
 * removes exactly those handlers. Start finds the helmet GUI and subscribes a change listener for
 * each assigned slider. It then runs the subsystem setup and pushes the current values once, so
 * the display is right before any value changes.
 */
using Evlemex.OccupyMars.BuildingsUI;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.UI.HackingMinigame;
using Evlemex.OccupyMars.UI.RobotTaskPanelScripts;
using Evlemex.OccupyMars.UI.TechTree.Scripts;
using Evlemex.OccupyMars.UI.Util;
using Evlemex.OccupyMars.UI.Util.TechBoardsController;
using Evlemex.QuestLog;
using System;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;

public class PipboyGUI : MonoBehaviour
{
    /// <summary>
    /// Image fill bars. Any bar left unassigned is skipped both when listeners are added and during
    /// the first refresh in Start.
    /// </summary>
    public Image hungerSlider;
    public Image staminaSlider;
    public Image waterSlider;
    public Image oxygenSlider;
    public Image healthSlider;
    public Image pulseSlider;
    public Image radiationSlider;
    /// <summary>
    /// Every text in these lists gets the same value, so several displays can show one clock.
    /// </summary>
    [SerializeField] private List<TextMeshProUGUI> clockDayReferences;
    [SerializeField] private List<TextMeshProUGUI> clockHourReferences;


    [Header("Script Initialisation")]
    public AdvancedOptions advancedOptions;
    public QuestLog questLog;
    public Evlemex.OccupyMars.TechTree.TreeController techTree;
    public KnowlageBase.KnowledgeController knowledge;
    public AchievementsManager achievementsController;
    public PipboyWarning panelWarning;
    public TimerPanel timerPanel;
    public Hotbar hotbar;
    public RobotTaskPanel robotTaskPanel;
    public Evlemex.OccupyMars.UI.RadioPanel radioPanel;
    [SerializeField] HackingPanel hackingPanel;
    public Evlemex.OccupyMars.UI.SuitPanelManager suitPanel;
    public BuildingsSection buildingsSection;
    /// <summary>
    /// Hidden from the inspector. If nothing else assigns it, Start takes it from
    /// GameControllerSecond.
    /// </summary>
    [HideInInspector] public HelmetGUI helmetGUI;

    [SerializeField] protected Evlemex.OccupyMars.Minimap.BasePanel basePanel;
    [SerializeField] TutorialHUD tutorialHUD;
    [SerializeField] protected TechBoardsController techBoardsController;

    public HackingPanel HackingPanel => hackingPanel;
    public Evlemex.OccupyMars.Minimap.BasePanel BasePanel => basePanel;
    public TutorialHUD TutorialHUD => tutorialHUD;
    public TechBoardsController TechBoardsController => techBoardsController;

    // Start is called before the first frame update
    void Start()
    {
        // The fallback must run before any listener is added, because every subscription below
        // dereferences helmetGUI.
        if (!helmetGUI)
        {
            helmetGUI = UltimateSurvivalMod.GameControllerSecond.helmetGUI;
        }

        // Day and hour have no slider guard: they are always subscribed and refreshed, and an
        // empty list simply writes nothing.
        helmetGUI.dayValue.AddChangeListener(OnChanged_Day);
        helmetGUI.hourValue.AddChangeListener(OnChanged_Hour);

        if (staminaSlider != null)
        {
            helmetGUI.staminaValue.AddChangeListener(OnChanged_Stamina);
        }
        if (hungerSlider != null)
        {
            helmetGUI.hungerValue.AddChangeListener(OnChanged_Hunger);
        }
        if (waterSlider != null)
        {
            helmetGUI.waterValue.AddChangeListener(OnChanged_Thirst);
        }
        if (oxygenSlider != null)
        {
            helmetGUI.oxygenBackpackValue.AddChangeListener(OnChanged_Oxygen);
        }
        if (pulseSlider != null)
        {
            helmetGUI.pulse.value.AddChangeListener(onChangedPulse);
        }
        if (healthSlider != null)
        {
            helmetGUI.healthValue.AddChangeListener(OnChanged_Health);
        }
        if (radiationSlider != null)
        {
            // Radiation comes from the PlayerAndSuitParams singleton, not from helmetGUI.
            MonoSingleton<PlayerAndSuitParams>.Instance.radiation.AddChangeListener(OnChanged_Radiation);
        }

        // Runs after the subscriptions and before the first refresh.
        ScriptsInitialisations();

        // Pulls the current values once, since listeners only fire on later changes.
        OnChanged_Day();
        OnChanged_Hour();

        if (oxygenSlider != null)
        {
            OnChanged_Oxygen();
        }
        if (staminaSlider != null)
        {
            OnChanged_Stamina();
        }
        if (waterSlider != null)
        {
            OnChanged_Thirst();
        }
        if (hungerSlider != null)
        {
            OnChanged_Hunger();
        }
        if (healthSlider != null)
        {
            OnChanged_Health();
        }
        if (pulseSlider != null)
        {
            onChangedPulse();
        }
    }

    void ScriptsInitialisations()
    {
        // The singletons are set up first and the panels follow in a fixed order. The optional
        // panels are registered on GameControllerSecond only when they are assigned, so other code
        // can reach them there.
        MonoSingleton<Statistics.GlobalStatistics>.Instance.Init();
        MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PauseMenuManager.GameOption.Initialization();

        achievementsController.Init();
        panelWarning.Init();
        timerPanel.Init();
        hotbar.Init();
        // Assigned without a check, so an empty questLog field replaces the registered quest log
        // with null.
        UltimateSurvivalMod.GameControllerSecond.QuestLog = questLog;
        if (techTree)
        {
            UltimateSurvivalMod.GameControllerSecond.TechTreeController = techTree;
            techTree.Init();
        }
        if (knowledge)
        {
            UltimateSurvivalMod.GameControllerSecond.KnowledgeController = knowledge;
            knowledge.Init();
        }
        if (robotTaskPanel)
        {
            UltimateSurvivalMod.GameControllerSecond.RobotTaskPanel = robotTaskPanel;
        }
    }

    private void OnDestroy()
    {
        if (techTree)
        {
            techTree.deInit();
        }
        // Mirrors the subscriptions in Awake. basePanel and hackingPanel are dereferenced without
        // a check, so both must be assigned.
        DataManager.OnLoadDataAfterBuildings -= basePanel.OnLoad;
        DataManager.OnSaveData -= basePanel.OnSave;
        DataManager.OnLoadDataAfterBuildings -= hackingPanel.OnLoad;
        DataManager.OnSaveData -= hackingPanel.OnSave;
    }

    public void onChangedPulse()
    {
        // Pulse is scaled so that 200 fills the bar: a pulse of 90 gives a fill of 0.45.
        pulseSlider.fillAmount = helmetGUI.pulse.value.Get() / 200f;
    }

    public void OnChanged_Day()
    {
        foreach (var clockDayText in clockDayReferences)
        {
            // The weekday name is looked up through Language.Get and upper-cased.
            clockDayText.text = Language.Get(helmetGUI.dayValue.Get().DayOfWeek.ToString()).ToUpper();
        }
    }

    public void OnChanged_Hour()
    {
        DateTime hourValue = helmetGUI.hourValue.Get();

        foreach (var clockHoursText in clockHourReferences)
        {

            // Zero-padded 24-hour time: 7 hours 5 minutes becomes 07:05.
            clockHoursText.text = hourValue.Hour.ToString("00") + ":" + hourValue.Minute.ToString("00");
        }

    }

    private void OnChanged_Oxygen()
    {
        // This value and the stamina, water, hunger and health values are used as fill amounts
        // directly, so they are expected in the 0 to 1 range. Image.fillAmount clamps anything
        // outside it.
        oxygenSlider.fillAmount = helmetGUI.oxygenBackpackValue.Get();
    }

    private void OnChanged_Stamina()
    {
        staminaSlider.fillAmount = helmetGUI.staminaValue.Get();
    }
    private void OnChanged_Thirst()
    {
        waterSlider.fillAmount = helmetGUI.waterValue.Get();
    }
    private void OnChanged_Hunger()
    {
        hungerSlider.fillAmount = helmetGUI.hungerValue.Get();
    }
    private void OnChanged_Health()
    {
        healthSlider.fillAmount = helmetGUI.healthValue.Get();
    }

    private void OnChanged_Radiation()
    {
        // Radiation is scaled so that 100 fills the bar: 25 gives a fill of 0.25.
        radiationSlider.fillAmount = MonoSingleton<PlayerAndSuitParams>.Instance.radiation.Get() / 100f;
    }

    private void Awake()
    {
        // Subscribed in Awake so the handlers are in place before Start. OnDestroy removes each
        // one.
        DataManager.OnLoadDataAfterBuildings += basePanel.OnLoad;
        DataManager.OnSaveData += basePanel.OnSave;
        DataManager.OnLoadDataAfterBuildings += hackingPanel.OnLoad;
        DataManager.OnSaveData += hackingPanel.OnSave;
    }

    public void Back()
    {
        // The property is read again after OnCancel, so SelectLastSelected goes to whichever panel
        // is current after cancelling. The call is skipped if there is none.
        if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel)
        {
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.OnCancel();
        }
        if (UltimateSurvivalMod.GameControllerSecond.MasterChangePanel)
        {
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.SelectLastSelected();
        }
    }

    public void MainMenu()
    {
        // Captured before switching to the Idle group, so the checks below look at the panel that
        // was current when the call began.
        var previousPanel = UltimateSurvivalMod.GameControllerSecond.MasterChangePanel;
        GetComponent<ChangePanelGroup>().EnableGroup("Idle");

        // Leaving the knowledge panel resets its IsFromTechTree flag. Leaving the radio panel lets
        // its touchscreen change again.
        if (previousPanel.GetComponent<KnowlageBase.KnowledgeController>() != null)
        {
            knowledge.IsFromTechTree = false;
        }
        if (previousPanel.GetComponent<Evlemex.OccupyMars.UI.RadioPanel>() != null)
        {
            radioPanel.TouchscreenCanChange(true);
        }

        // No null check here: MasterChangePanel must be set when this runs.
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.SelectLastSelected();
    }
}
