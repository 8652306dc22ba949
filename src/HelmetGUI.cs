/*
 * Drives the player's helmet HUD: survival bars, clock, sol counter, temperature, oxygen readouts,
 * helmet status and compass. Awake caches the local player and subscribes to state events. Start
 * attaches stat listeners and time events, then calls each refresh method once so every label has
 * a value before the first event arrives; OnDestroy detaches them again. Bars go through
 * changeBarSlider, which sets the slider and tints its image and shadow by fill level, and each
 * refresh also stores its number in a public Value field. PlayerStateChange sorts the player into
 * inside, a closed area or outside, which decides both the oxygen state and which temperature
 * source is read. The game date is kept through ES2 keys, with a separately saved start date used
 * to count sols.
 */
using Evlemex.OccupyMars.HelmetGUITPP;
using DG.Tweening;
using MapMagic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;
using UniStorm;
using UnityEngine.Events;
using LeTai.Asset.TranslucentImage;
using System.Linq;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.BuildingsUI;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.UI;
using UltimateSurvivalMod;
using Evlemex.OccupyMars;

public partial class HelmetGUI : MonoBehaviour
{
    #region Fields

    private PlayerEventHandler player;
    /// <summary>
    /// Three colour stops for the bars, blended in changeBarSlider: the default colour near full,
    /// colorBar50Proc at half and colorBar0Proc at empty.
    /// </summary>
    [Header("Sliders Colors")]
    public Color barSliderDefaultColor;
    public Color colorBar50Proc;
    public Color colorBar0Proc;

    [Header("Left Bottom Canvas references")]
    [SerializeField]
    private BarSlider hungerSlider;
    [SerializeField]
    private BarSlider staminaSlider;
    [SerializeField]
    private BarSlider waterSlider;
    [SerializeField]
    private BarSlider oxygenSlider;
    [SerializeField]
    private BarSlider oxygenOutsideSlider;
    [SerializeField]
    private BarSlider healthSlider;

    [Header("Upper Canvas references")]
    [SerializeField]
    private TextMeshProUGUI day;
    [SerializeField]
    private TextMeshProUGUI hour;
    [SerializeField]
    private TextMeshProUGUI temperature;
    [SerializeField]
    private TextMeshProUGUI sol;
    [SerializeField]
    private TextMeshProUGUI playerStatusText;
    public KeepNeerAngel pulse;

    [SerializeField]
    private NotificationPanelHUD notificationPanelHUD;
    public NotificationPanelHUD NotificationPanelHUD
    {
        get
        {
            return notificationPanelHUD;
        }
    }

    [Space]
    [SerializeField]
    private TextMeshProUGUI needBackpackText;

    [SerializeField]
    private TextMeshProUGUI openDoorText;

    /// <summary>
    /// Starts at int.MinValue so the first real temperature reading always differs from it. Both
    /// the outdoor and the in-room temperature methods read and write this field.
    /// </summary>
    int lastTempValue = int.MinValue;
    /// <summary>
    /// Set to false when the day label is refreshed and back to true once the hour is above zero.
    /// OnChanged_Hour uses it so the day refresh runs once per midnight rather than on every minute
    /// of hour zero.
    /// </summary>
    bool checkDay;
    /// <summary>
    /// Holds the running text coroutine, or null when none runs; the enable methods use this to
    /// refuse a second start.
    /// </summary>
    IEnumerator coroutineBackPack;
    IEnumerator coroutineOpenDoor;

    /// <summary>
    /// These Value fields hold the last number pushed to each bar or label (0–1 for bars) so other
    /// code can read it or listen to it.
    /// </summary>
    [HideInInspector]
    public Value<float> hungerValue = new Value<float>(0);
    [HideInInspector]
    public Value<float> staminaValue = new Value<float>(0);
    [HideInInspector]
    public Value<float> waterValue = new Value<float>(0);
    [HideInInspector]
    public Value<float> oxygenBackpackValue = new Value<float>(0);
    [HideInInspector]
    public Value<float> oxygenOutsideValue = new Value<float>(0);
    [HideInInspector]
    public Value<float> healthValue = new Value<float>(0);
    [HideInInspector]
    public Value<DateTime> hourValue = new Value<DateTime>(new DateTime());
    [HideInInspector]
    public Value<DateTime> dayValue = new Value<DateTime>(new DateTime());
    [HideInInspector]
    public Value<float> tempValue = new Value<float>(0);
    /// <summary>
    /// The sol number last shown; 1 on the start day.
    /// </summary>
    [HideInInspector]
    int solValue = 1;
    /// <summary>
    /// Start date used for the sol count. These defaults apply until onLoad finds a saved start
    /// date under the UniStartDate key.
    /// </summary>
    [HideInInspector]
    int uniStartDay = 21;
    [HideInInspector]
    int uniStartMonth = 6;
    [HideInInspector]
    int uniStartYear = 2018;
    private StressController stressController;

    [HideInInspector]
    public List<GameObject> additionalObjHUD = new List<GameObject>();

    [SerializeField]
    private List<GameObject> helmetRemoveDisablingParts = new List<GameObject>();

    [SerializeField]
    private GameObject helmetBorders;
    [SerializeField]
    private GameObject helmetIconOn;
    [SerializeField]
    private GameObject helmetIconOff;

    [SerializeField]
    private Sprite insideOxygenImage;
    [SerializeField]
    private Sprite outsideOxygenImage;
    [SerializeField]
    private Sprite roverOxygenImage;
    private Color originalOxImageColor;
    private Color originalOxTextColor;
    /// <summary>
    /// Starts as Outside, so the first PlayerStateChange asks for an oxygen UI update only if the
    /// player is not outside.
    /// </summary>
    OxygenState oxygenState = OxygenState.Outside;
    DamageGUI damageUI;

    [SerializeField]
    private HelmetGUITPP helmetTPP;
    public HelmetGUITPP HelmetTPP
    {
        get
        {
            return helmetTPP;
        }
    }

    [SerializeField]
    private HelmetGUIAllViews helmetAllViews;
    public HelmetGUIAllViews HelmetAllViews
    {
        get
        {
            return helmetAllViews;
        }
    }

    /// <summary>
    /// Date snapshot taken by SaveDateCopy; null when no snapshot is pending, which makes
    /// LoadDateCopy do nothing.
    /// </summary>
    GameDateCopy gameDateCopy;
    StringBuilder hourSB = new StringBuilder();
    /// <summary>
    /// The running FillOxygenOutsideBar coroutine, or null once it finishes, so a new target can
    /// stop the old animation first.
    /// </summary>
    private Coroutine currentOutsideOxygenManipulator;
    /// <summary>
    /// With intervalToInvokeAIAudio, the oxygen-falling alert plays on the 1st, 4th, 7th and later
    /// such calls, not on every call.
    /// </summary>
    readonly int frequencyOfInvokingAIAudio = 3;
    [SerializeField]
    private Animator compassAnimator;
    [SerializeField]
    private AudioClip fillOxygenBarClip;
    [SerializeField]
    private AudioClip spillOxygenBarClip;

    [SerializeField]
    protected List<TranslucentImage> translucentImages = new List<TranslucentImage>();
    [SerializeField]
    private TranslucentImage translucentImage;

    [SerializeField]
    private GameObject playerOxygenArrowDown;
    [SerializeField]
    private GameObject[] outsideOxygenArrowUp;
    [SerializeField]
    private GameObject[] outsideOxygenArrowDown;

    [SerializeField]
    private BuildingRequiredPanel buildingRequiredPanel;
    public BuildingRequiredPanel BuildingRequiredPanel
    {
        get
        {
            return buildingRequiredPanel;
        }
    }

    int intervalToInvokeAIAudio;
    [SerializeField]
    SaveIconTransparencyChanger saveIconTransparencyChanger;

    [SerializeField]
    private TutorialHUD tutorialHUD;

    public TutorialHUD TutorialHUD
    {
        get
        {
            return tutorialHUD;
        }
    }

    PlayerHelmetChecker playerHelmetChecker;

    PlayerAndSuitParams suitParameters;

    #endregion

    #region HUD VISUALISATION

    [Header("General Canvas references")]
    [SerializeField]
    private CanvasGroup canvasGroupFPP;
    public RectTransform[] RectTransformsList;
    [SerializeField]
    private List<Canvas> fppCanvases;
    [SerializeField]
    private List<CanvasFade> fppCanvasFades;

    [Header("Clock visible with no HUD")]
    [SerializeField]
    private CanvasFade uIClock;
    [SerializeField]
    private TextMeshProUGUI dayUIClock;
    [SerializeField]
    private TextMeshProUGUI hourUIClock;

    public PlayerHelmetChecker PlayerHelmetChacker
    {
        get
        {
            return playerHelmetChecker;
        }
        set
        {
            playerHelmetChecker = value;
        }
    }
    #endregion
    [SerializeField]
    private GameObject autoSavePanel;

    #region PROPERTIESACCESSIBLE
    public CanvasGroup CanvasGroupFPP
    {
        get { return canvasGroupFPP; }
    }

    public List<CanvasFade> FppCanvasFades
    {
        get { return fppCanvasFades; }
    }

    public CanvasFade UIClock
    {
        get { return uIClock; }
    }
    public GameObject AutoSavePanel
    {
        get
        {
            return autoSavePanel;
        }
    }

    #endregion

    #region LIFECYCLE
    /// <summary>
    /// Runs before Start, which relies on player, stressController and suitParameters being set
    /// here. The compass animator stays off until a jump or PlayCompassAnimation turns it on.
    /// </summary>
    void Awake()
    {
        compassAnimator.enabled = false;
        additionalObjHUD.Add(GameControllerSecond.damageGUI.canvasFadePlayerEffect.gameObject);      
        GameControllerSecond.OnPlayerStateChange += PlayerStateChange;
        DataManager.OnStartButtonClick += OnChanged_Temperature;
        player = GameController.LocalPlayer;
        stressController = player.GetComponent<StressController>();
        suitParameters = player.GetComponent<PlayerAndSuitParams>();
    }

    /// <summary>
    /// Listeners are attached first, then each refresh is called once by hand, so the HUD shows
    /// current values without waiting for a stat or time event.
    /// </summary>
    void Start()
    {
        player.Stamina.AddChangeListener(OnChanged_Stamina);
        player.Thirst.AddChangeListener(OnChanged_Thirst);
        player.Hunger.AddChangeListener(OnChanged_Hunger);
        player.Health.AddChangeListener(OnChanged_Health);
        player.Jump.AddStopListener(OnJump);
        MainTimeControler.after10MinuteUpdateEvent += OnChanged_Temperature;

        // Writes the current date as the start date only when none is stored yet.
        OnStartSave();
        SetHudCanvasCamera();
        OnChanged_Day();
        OnChanged_Hour();
        OnChanged_Temperature();
        OnChanged_Stamina();
        OnChanged_Thirst();
        OnChanged_Hunger();
        OnChanged_Health();
        StartCoroutine(PulseEnumerator());
        DataManager.OnSaveData += onSave;
        DataManager.OnLoadData += onLoad;
        MainTimeControler.OneMinuteUpdateEvent += this.OnChanged_Hour;
        MainTimeControler.forceMinuteEvent += OnChanged_Hour;
        GameControllerSecond.unistorm.OnDayChangeEvent.AddListener(OnChanged_Day);
        GameControllerSecond.Instance.InsideAreaController.OnPlayerInTriggerChange += PlayerStateChange;
        damageUI = GetComponentInChildren<DamageGUI>();
        WorldShifter.OnWorldShiftedEnd += OnWorldShit;
        // Called by method name after 0.1 seconds, so renaming RefreshTranslucentImageSettings
        // means changing this string too.
        Invoke("RefreshTranslucentImageSettings", 0.1f);
        // Called last, once the area trigger event is attached, to set the first oxygen state and
        // temperature.
        PlayerStateChange();
    }

    /// <summary>
    /// Unity's overloaded bool check returns false for destroyed objects, so the two guards skip
    /// unsubscribing from objects that may already be gone during scene teardown.
    /// </summary>
    void OnDestroy()
    {
        DataManager.OnSaveData -= onSave;
        DataManager.OnLoadData -= onLoad;
        MainTimeControler.OneMinuteUpdateEvent -= this.OnChanged_Hour;
        MainTimeControler.forceMinuteEvent -= OnChanged_Hour;
        MainTimeControler.after10MinuteUpdateEvent -= OnChanged_Temperature;
        if (GameControllerSecond.Instance)
            GameControllerSecond.Instance.InsideAreaController.OnPlayerInTriggerChange -= PlayerStateChange;
        DataManager.OnStartButtonClick -= OnChanged_Temperature;
        GameControllerSecond.OnPlayerStateChange -= PlayerStateChange;
        if (GameControllerSecond.unistorm)
        {
            GameControllerSecond.unistorm.OnDayChangeEvent.RemoveListener(OnChanged_Day);
            GameControllerSecond.unistorm.OnTemperatureChangeEvent.RemoveListener(OnChanged_Temperature);
        }
        WorldShifter.OnWorldShiftedEnd -= OnWorldShit;
        player.Stamina.RemoveChangeListener(OnChanged_Stamina);
        player.Thirst.RemoveChangeListener(OnChanged_Thirst);
        player.Hunger.RemoveChangeListener(OnChanged_Hunger);
        player.Health.RemoveChangeListener(OnChanged_Health);
    }
    #endregion


    #region THIRD PERSON VIEW
    /// <summary>
    /// Third-person view: first-person canvases off, the TPP helper on, and shared messages rotated
    /// for that view.
    /// </summary>
    public void EnableTPPMode()
    {
        foreach (var item in fppCanvases)
        {
            item.enabled = false;
        }
        helmetTPP.enabled = true;
        helmetAllViews.RefreshAllViewCanvases();
        helmetAllViews.ChangeMessagesRotation(false);
    }
    #endregion

    #region FIRST PERSIN VIEW
    public void EnableFPPMode()
    {
        foreach (var item in fppCanvases)
        {
            item.enabled = true;
        }
        helmetTPP.enabled = false;
        helmetAllViews.EnableCanvases(true);
        helmetAllViews.ChangeMessagesRotation(true);
    }

    /// <summary>
    /// Hides every HUD layer, first person, third person and shared canvases alike.
    /// </summary>
    public void DisableAllMods()
    {
        foreach (var item in fppCanvases)
        {
            item.enabled = false;
        }

        helmetTPP.enabled = false;

        helmetAllViews.EnableCanvases(false); 
    }

    /// <summary>
    /// Only toggles the first-person and shared canvases; the TPP helper keeps its current state.
    /// </summary>
    public void SetHUDForIntro(bool visible)
    {
        foreach (var item in fppCanvases)
        {
            item.enabled = visible;
        }
        HelmetAllViews.EnableCanvases(visible);        
    }
    #endregion

    #region HUD CANVAS SET
    /// <summary>
    /// After the world is shifted the HUD object is put back at the origin; the shift vector itself
    /// is not used.
    /// </summary>
    void OnWorldShit(Vector2 shift)
    {
        transform.position = Vector3.zero;
    }

    /// <summary>
    /// Points the HUD canvases at the workbench camera, hides the HUD through the canvas group
    /// alpha and turns off the damage fog. ShowHUDAfterWorkbenchUse undoes each of these steps.
    /// </summary>
    public void HideHUDForWorkbench(Camera workbenchCamera)
    {
        SetSpecyficCanvasCamera(workbenchCamera);
        canvasGroupFPP.alpha = 0;
        damageUI.canvasFadePlayerEffect.fog.gameObject.SetActive(false);
    }
    public void ShowHUDAfterWorkbenchUse()
    {
        SetHudCanvasCamera();
        canvasGroupFPP.alpha = 1;
        damageUI.canvasFadePlayerEffect.fog.gameObject.SetActive(true);
    }
    void SetSpecyficCanvasCamera(Camera cameraToSet)
    {
        foreach(var item in fppCanvases)
        {
            item.worldCamera = cameraToSet;
        }
    }
    /// <summary>
    /// Searches the world camera and its children for a camera whose culling mask is exactly the
    /// UI_HUD layer bit. If several match, the last one wins; if none matches, the canvases keep
    /// their current camera.
    /// </summary>
    void SetHudCanvasCamera()
    {
        Camera[] cameras = GameController.WorldCamera.GetComponentsInChildren<Camera>();

        for (int i = 0; i < cameras.Length; i++)
        {
            if (cameras[i].cullingMask == 1 << LayerMask.NameToLayer("UI_HUD"))
            {
                foreach (var item in fppCanvases)
                {
                    item.worldCamera = cameras[i];
                }
            }
        }
        // Only the first canvas gets this plane distance, and the list must not be empty.
        fppCanvases[0].planeDistance = 0.7f;
    }
    #endregion

    #region TRANSLUCENT IMAGE SETUP
    private void RefreshTranslucentImageSettings()
    {
        translucentImage.vibrancy = 1f;
        translucentImage.brightness = -0.008f;
        translucentImage.flatten = 0f;
    }
    #endregion


    #region HELMET
    /// <summary>
    /// The AI voice line is skipped while a save is loading so restoring state does not announce
    /// itself. Taking the helmet off also turns night vision off if it was on.
    /// </summary>
    public void HelmetStateChange()
    {
        Debug.Log("=== HelmetStateChange()");
        if (GameControllerSecond.Instance.PlayerHasHelmet)
        {
            if (!DataManager.isLoadData)
            {
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[14]);
            }
            playerStatusText.text = Language.Get(KeyTranslation.Suit);
            ToogleHelmetIcon(true);
        }
        else
        {
            if (!DataManager.isLoadData)
            {
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[73]);
            }
            if (suitParameters.NightVisionIsActive)
            {
                suitParameters.ToggleNightVision();
            }
            playerStatusText.text = Language.Get(KeyTranslation.Exterior);
            ToogleHelmetIcon(false);
        }
    }
    #endregion

    #region METHODS

    /// <summary>
    /// Inside wins outright. Otherwise a player in an area whose door is shut counts as Area, and
    /// anything else as Outside. Both Inside and Area half-mute sound.
    /// </summary>
    public void PlayerStateChange()
    {
        OxygenState lastOxygenState = oxygenState;
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
        {
            oxygenState = OxygenState.Inside;
            SoundManager.Instance.HalfmutesoundInside(true);
        }
        else
        {
            if (GameControllerSecond.Instance.InsideAreaController.PlayerInArea() &&
                !GameControllerSecond.Instance.InsideAreaController.CurrentArea.DoorOpened())
            {
                oxygenState = OxygenState.Area;
                SoundManager.Instance.HalfmutesoundInside(true);
            }
            else
            {
                oxygenState = OxygenState.Outside;
                SoundManager.Instance.HalfmutesoundInside(false);
            }

            // Only when not inside; indoor temperature comes from OnChanged_TemperatureInRoom
            // instead.
            OnChanged_Temperature();
        }
        // The oxygen UI is refreshed only on an actual state change, not on every trigger event.
        if (lastOxygenState != oxygenState)
        {
            PlayerOxygenUsage.Instance.UpdateOxygenUIValue();
        }
    }
    #endregion

    #region COROUTINES
    /// <summary>
    /// Waits 1.1 seconds, then feeds pulse.KeepNear to the stress controller once a second for as
    /// long as the coroutine runs.
    /// </summary>
    IEnumerator PulseEnumerator()
    {
        yield return new WaitForSeconds(1.1f);
        while (true)
        {
            stressController.GenerateStressfullPulse(pulse.KeepNear);
            yield return new WaitForSeconds(1f);
        }
    }
    #endregion

    #region METHODS TO UPDATE UI

    /// <summary>
    /// Builds the date from UniStorm, shows the localized weekday on both clocks and counts sols
    /// from the start date. For a date three days after the start, TotalDays is 3 and the sol shown
    /// is 4. The start day itself, or any earlier date, gives 1.
    /// </summary>
    public void OnChanged_Day()
    {
        DateTime date = new DateTime(GameControllerSecond.unistorm.Year, GameControllerSecond.unistorm.Month, GameControllerSecond.unistorm.Day);
        day.text = Language.Get(date.DayOfWeek.ToString()).ToUpper();
        dayUIClock.text = day.text;
        dayValue.Set(date);

        DateTime startDate = new DateTime(uniStartYear, uniStartMonth, uniStartDay);
        TimeSpan dif = date - startDate;
        int checkDayZero = System.Convert.ToInt32(dif.TotalDays);
        solValue = checkDayZero > 0 ? System.Convert.ToInt32(dif.TotalDays) + 1 : 1;
        string solText = Language.Get(KeyTranslation.Sol);
        sol.text = solText + " " + solValue.ToString();
        checkDay = false;
    }

    /// <summary>
    /// Formats the time as two-digit hour and minute, for example 7:05 becomes 07:05. Any exception
    /// is logged and swallowed so the minute event keeps firing.
    /// </summary>
    public void OnChanged_Hour()
    {
        try
        {
            hourSB.Clear();
            hourSB.Append(GameControllerSecond.unistorm.Hour.ToString("00"));
            hourSB.Append(":");
            hourSB.Append(GameControllerSecond.unistorm.Minute.ToString("00"));
            hour.text = hourSB.ToString();
            hourUIClock.text = hour.text;
            hourValue.Set(new DateTime(1, 1, 1, GameControllerSecond.unistorm.Hour, GameControllerSecond.unistorm.Minute, 0));
            // On the first call in hour zero with checkDay true, OnChanged_Day runs and clears
            // checkDay. Later calls in hour zero skip it, and the first call in hour one re-arms
            // the flag.
            if (GameControllerSecond.unistorm.Hour == 0 && checkDay)
            {
                OnChanged_Day();
            }
            else if (GameControllerSecond.unistorm.Hour > 0)
            {
                checkDay = true;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Outdoor and area temperature. Exceptions are logged so the time events calling this are not
    /// broken.
    /// </summary>
    public void OnChanged_Temperature()
    {
        try
        {
            // During the intro or while the player is immortal the label shows a fixed 21.
            // tempValue is not updated here.
            if (GameControllerSecond.Instance.checkIsIntro() || GameControllerSecond.Instance.IsPlayerImmortal())
            {
                int temperature = 21;
                lastTempValue = temperature;
                this.temperature.text = temperature.ToString();
                return;
            }

            // Indoors this method leaves the label alone for OnChanged_TemperatureInRoom.
            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
                return;

            if (GameControllerSecond.Instance.InsideAreaController.PlayerInArea() && !GameControllerSecond.Instance.InsideAreaController.CurrentArea.DoorOpened())
            {
                // A closed area uses its own temperature, truncated to int; an open door lets the
                // weather temperature through.
                int tempInCave = (int)GameControllerSecond.Instance.InsideAreaController.CurrentArea.Temperature;
                lastTempValue = tempInCave;
            }
            else
            {
                lastTempValue = GameControllerSecond.unistorm.Temperature;
            }
            // Skips both the label write and the Value change notification when the reading
            // matches the stored value.
            if (Mathf.Approximately(lastTempValue, tempValue.Get()))
                return;

            temperature.text = lastTempValue.ToString();
            tempValue.Set(lastTempValue);
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Works only while inside, and skips rooms with zero total volume. Because it shares
    /// lastTempValue with the outdoor method, an unchanged room temperature produces no update.
    /// </summary>
    public void OnChanged_TemperatureInRoom()
    {
        if (GameControllerSecond.Instance.PlayerState1 != GameControllerSecond.PlayerState.Inside)
            return;
        if (BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom().TotalVolume == 0)
            return;
        int newTemperature = (int)BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom().getTemperature();
        if (lastTempValue == newTemperature)
            return;

        lastTempValue = newTemperature;
        temperature.text = newTemperature.ToString();
        tempValue.Set(lastTempValue);
    }

    /// <summary>
    /// The value is expected on the 0–1 slider scale. The stored number is read back from the
    /// slider after it is set.
    /// </summary>
    public void SetBackpackOxygenValue(float value)
    {
        changeBarSlider(oxygenSlider, value);
        oxygenBackpackValue.Set(oxygenSlider.slider.value);
    }

    public void SetPlayerOxygenArrows(bool value)
    {
        playerOxygenArrowDown.SetActive(value);
    }

    /// <summary>
    /// Animates the outside bar to value, stopping any earlier animation so two coroutines never
    /// move the slider at once. With arrows shown, only the arrow at index level is active, up when
    /// growing and down otherwise. A level outside the array range leaves every arrow of that
    /// direction hidden.
    /// </summary>
    public void SetOutsideOxygen(float value, bool showArrows, bool isGrowing = false, int level = 0)
    {
        if (currentOutsideOxygenManipulator != null)
        {
            StopCoroutine(currentOutsideOxygenManipulator);
        }
        currentOutsideOxygenManipulator = StartCoroutine(FillOxygenOutsideBar(value));
        if (showArrows)
        {
            if (isGrowing)
            {
                foreach (GameObject item in outsideOxygenArrowDown)
                {
                    item.SetActive(false);
                }
                for (int i = 0;i < outsideOxygenArrowUp.Length; i++) { 
                    if(level == i)
                    {
                        outsideOxygenArrowUp[i].SetActive(true);
                    }
                    else
                    {
                        outsideOxygenArrowUp[i].SetActive(false);
                    }

                }
            }
            else
            {
                // The counter grows on every falling call with arrows shown; the alert plays when
                // counter % 3 == 1.
                intervalToInvokeAIAudio += 1;
                if (intervalToInvokeAIAudio % frequencyOfInvokingAIAudio == 1)
                {
                    SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[28]);
                }
                for (int i = 0; i < outsideOxygenArrowDown.Length; i++)
                {
                    if (level == i)
                    {
                        outsideOxygenArrowDown[i].SetActive(true);
                    }
                    else
                    {
                        outsideOxygenArrowDown[i].SetActive(false);
                    }
                }

                foreach (GameObject item in outsideOxygenArrowUp)
                {
                    item.SetActive(false);
                }
            }
        }
        else
        {
            foreach (GameObject item in outsideOxygenArrowDown)
            {
                item.SetActive(false);
            }
            foreach (GameObject item in outsideOxygenArrowUp)
            {
                item.SetActive(false);
            }
        }

    }
    /// <summary>
    /// Moves the bar 0.01 per frame toward the target, retinting each step, then snaps to the exact
    /// target. From 0.20 to 0.25 that is about four frames. A target equal to the current value
    /// takes the else branch.
    /// </summary>
    IEnumerator FillOxygenOutsideBar(float valueToSet)
    {
        float changeValue = 0.01f;
        if (valueToSet > oxygenOutsideSlider.slider.value)
        {
            if (fillOxygenBarClip != null)
            {
                SoundManager.Instance._asOneShoot.PlayOneShot(fillOxygenBarClip);
            }
            // Stops one step short so the bar never passes the target; the exact value is set
            // after the loop.
            while (oxygenOutsideSlider.slider.value + changeValue < valueToSet)
            {
                oxygenOutsideSlider.slider.value += changeValue;
                changeBarSlider(oxygenOutsideSlider, oxygenOutsideSlider.slider.value);
                yield return null;
            }

            oxygenOutsideSlider.slider.value = valueToSet;
            changeBarSlider(oxygenOutsideSlider, valueToSet);
        }
        else
        {
            if (spillOxygenBarClip != null)
            {
                SoundManager.Instance._asOneShoot.PlayOneShot(spillOxygenBarClip);
            }
            while (oxygenOutsideSlider.slider.value - changeValue > valueToSet)
            {
                oxygenOutsideSlider.slider.value -= changeValue;
                changeBarSlider(oxygenOutsideSlider, oxygenOutsideSlider.slider.value);
                yield return null;
            }

            oxygenOutsideSlider.slider.value = valueToSet;
            changeBarSlider(oxygenOutsideSlider, valueToSet);
        }
        // Clearing the handle tells SetOutsideOxygen that no animation is running.
        currentOutsideOxygenManipulator = null;
    }

    /// <summary>
    /// Player stats run 0–100 and the bars 0–1, so each is divided by 100. A NaN result leaves the
    /// bar untouched.
    /// </summary>
    void OnChanged_Stamina()
    {
        if (float.IsNaN(player.Stamina.Get() / 100))
            return;
        changeBarSlider(staminaSlider, (player.Stamina.Get() / 100));
        staminaValue.Set(staminaSlider.slider.value);
    }

    void OnChanged_Thirst()
    {
        if (float.IsNaN(player.Thirst.Get() / 100))
            return;
        changeBarSlider(waterSlider, (player.Thirst.Get() / 100));
        waterValue.Set(waterSlider.slider.value);
    }

    void OnChanged_Hunger()
    {
        if (float.IsNaN(player.Hunger.Get() / 100))
            return;
        changeBarSlider(hungerSlider, (player.Hunger.Get() / 100));
        hungerValue.Set(hungerSlider.slider.value);
    }
    /// <summary>
    /// Sets the fill and tints the image by level. Above 0.8 the image gets the plain default
    /// colour. Between 0.5 and 0.8 it blends from colorBar50Proc toward the default; at 0.65 the
    /// factor is 0.15 × 3.333 ≈ 0.5, halfway. At or below 0.5 it blends from colorBar0Proc; at 0.25
    /// the factor is 0.5. Existing alpha is always kept.
    /// </summary>
    void changeBarSlider(BarSlider barSlider, float value)
    {
        barSlider.slider.value = value;
        Color lerpColor;
        if (value > 0.8f)
        {
            lerpColor = new Color(barSliderDefaultColor.r, barSliderDefaultColor.g, barSliderDefaultColor.b, barSlider.image.color.a);
        }
        else if (value > 0.5f)
        {
            lerpColor = Color.Lerp(colorBar50Proc, barSliderDefaultColor, (value - 0.5f) * 3.333f);
            lerpColor.a = barSlider.image.color.a;
        }
        else
        {
            lerpColor = Color.Lerp(colorBar0Proc, colorBar50Proc, (value) * 2f);
            lerpColor.a = barSlider.image.color.a;
        }
        barSlider.image.color = lerpColor;
        // The shadow has no separate case above 0.8. Color.Lerp clamps its factor to 1 there, so
        // the shadow ends up with the default colour as well.
        if (value > 0.5f)
        {
            lerpColor = Color.Lerp(colorBar50Proc, barSliderDefaultColor, (value - 0.5f) * 3.333f);
            lerpColor.a = barSlider.shadow.effectColor.a;
        }
        else
        {
            lerpColor = Color.Lerp(colorBar0Proc, colorBar50Proc, (value) * 2f);
            lerpColor.a = barSlider.shadow.effectColor.a;
        }
        barSlider.shadow.effectColor = lerpColor;
    }

    /// <summary>
    /// Health sets its slider straight from the stat, without the colour blending the other bars
    /// get.
    /// </summary>
    void OnChanged_Health()
    {
        healthSlider.slider.value = player.Health.Get() / 100;
        healthValue.Set(player.Health.Get() / 100);
    }

    #endregion

    #region METHODS FOR COROUTINES
    /// <summary>
    /// Shows the backpack text for 4 seconds. Calls made while it is already showing are ignored
    /// and do not extend the time.
    /// </summary>
    public void enableBacpackText()
    {
        if (coroutineBackPack == null)
        {
            coroutineBackPack = backpackEnumerator();
            StartCoroutine(coroutineBackPack);
        }
    }

    /// <summary>
    /// Clearing the field at the end lets the next enableBacpackText call start a new run.
    /// </summary>
    IEnumerator backpackEnumerator()
    {
        needBackpackText.enabled = true;

        yield return new WaitForSeconds(4);

        needBackpackText.enabled = false;
        coroutineBackPack = null;
    }

    public void enableOpenDoorText()
    {
        if (coroutineOpenDoor == null)
        {
            coroutineOpenDoor = openDoorEnumerator();
            StartCoroutine(coroutineOpenDoor);
        }
    }

    IEnumerator openDoorEnumerator()
    {
        openDoorText.enabled = true;

        yield return new WaitForSeconds(4);

        openDoorText.enabled = false;
        coroutineOpenDoor = null;
    }

    #endregion

    #region DATE COPY IN CASE OF CONVERSATION
    /// <summary>
    /// Snapshots the UniStorm date and time so LoadDateCopy can restore it later.
    /// </summary>
    public void SaveDateCopy()
    {
        UniStormSystem unistorm = GameControllerSecond.unistorm;
        gameDateCopy = new GameDateCopy(unistorm.Day, unistorm.Year, unistorm.Month, unistorm.Hour, unistorm.Minute);
    }

    /// <summary>
    /// Restores the snapshot, rebuilds UniStorm's time fraction and the labels, turns time flow
    /// back on and drops the snapshot, so a second call does nothing.
    /// </summary>
    public void LoadDateCopy()
    {
        UniStormSystem unistorm = GameControllerSecond.unistorm;
        if (gameDateCopy != null)
        {
            unistorm.Hour = gameDateCopy.hour;
            unistorm.Minute = gameDateCopy.minute;
            unistorm.Month = gameDateCopy.month;
            unistorm.Day = gameDateCopy.day;
            unistorm.Year = gameDateCopy.year;
            // Time of day as a fraction of 24 hours: 18:30 gives 18/24 + 30/1440 ≈ 0.771.
            UniStormSystem.Instance.m_TimeFloat = (GameControllerSecond.unistorm.Hour / 24f) + (GameControllerSecond.unistorm.Minute / 1440f);
            OnChanged_Day();
            OnChanged_Hour();
            GameControllerSecond.unistorm.TimeFlow = UniStormSystem.EnableFeature.Enabled;
            gameDateCopy = null;
        }
    }

    #endregion

    #region EVENTS THAT CAN BE CAPTURED
    /// <summary>
    /// The start date and the current date sit in separate try blocks, so a failure reading one
    /// does not stop the other from loading.
    /// </summary>
    void onLoad()
    {
        try
        {
            if (ES2.Exists("EnviroData?tag=UniStartDate"))
            {
                DateES2 enviromentDay = ES2.Load<DateES2>("EnviroData?tag=UniStartDate");
                uniStartDay = enviromentDay.day;
                uniStartMonth = enviromentDay.month;
                uniStartYear = enviromentDay.year;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
        try
        {
            if (ES2.Exists("EnviroData?tag=UniDate"))
            {
                DateES2 uniDate = ES2.Load<DateES2>("EnviroData?tag=UniDate");
                GameControllerSecond.unistorm.Hour = uniDate.hour;
                GameControllerSecond.unistorm.Minute = uniDate.minute;
                GameControllerSecond.unistorm.Month = uniDate.month;
                GameControllerSecond.unistorm.Day = uniDate.day;
                GameControllerSecond.unistorm.Year = uniDate.year;
                UniStormSystem.Instance.m_TimeFloat = (GameControllerSecond.unistorm.Hour / 24f) + (GameControllerSecond.unistorm.Minute / 1440f);
                OnChanged_Day();
                OnChanged_Hour();
                // Time flow is left disabled after a load; LoadDateCopy is the code here that
                // enables it again.
                GameControllerSecond.unistorm.TimeFlow = UniStormSystem.EnableFeature.Disabled;
            }
            // The pattern only matches when SaveVersion holds an int. Saves below version 17 that
            // have a helmet equipped get a Basic Space Helmet item added to the helmet container.
            if (DataManager.Instance.SaveFileManager.SaveVersion is int saveVersion &&
                saveVersion < 17 &&
                GameControllerSecond.Instance.PlayerHasHelmet)
            {
                InventoryController.Instance.Database.FindItemByName("Basic Space Helmet", out ItemData removeHelmet);
                PlayerHelmetChacker.HelmetItemContainer.TryAddItem(removeHelmet, 1);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Shows the save icon and writes the current UniStorm date under the UniDate key.
    /// </summary>
    void onSave()
    {
        try
        {
            saveIconTransparencyChanger.Enable();
            ES2.Save(new DateES2(GameControllerSecond.unistorm), "EnviroData?tag=UniDate");
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Writes the start date only if none exists, so the first game date is not overwritten by
    /// later sessions.
    /// </summary>
    void OnStartSave()
    {
        try
        {
            if (!ES2.Exists("EnviroData?tag=UniStartDate"))
            {
                ES2.Save(new DateES2(GameControllerSecond.unistorm), "EnviroData?tag=UniStartDate");
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }
    #endregion
    #region COMPASS ANIMATION

    /// <summary>
    /// Handle of the pending animator shutdown, or null when none is pending.
    /// </summary>
    Coroutine disableAnimatorCoroutine;
    float disableAnimatorDelay = 2f;
    void OnJump()
    {
        PlayCompassAnimation();
    }
    /// <summary>
    /// Restarts the compass animation. Any pending shutdown is cancelled first so an earlier timer
    /// cannot switch the animator off mid-animation, then a new one is scheduled.
    /// </summary>
    public void PlayCompassAnimation()
    {
        if (disableAnimatorCoroutine != null)
        {
            StopCoroutine(disableAnimatorCoroutine);
            disableAnimatorCoroutine = null;
        }
        compassAnimator.enabled = true;
        compassAnimator.SetTrigger("Pullin");
        disableAnimatorCoroutine = StartCoroutine(DisableAnimatorOverTime());
    }

    public void SetActivePartHUDHelmetRemove(bool value)
    {
        foreach (var item in helmetRemoveDisablingParts)
        {
            item.SetActive(value);
        }
    }

    public void SetHelmetBorders(bool value)
    {
        helmetBorders.SetActive(value);
    }

    /// <summary>
    /// Exactly one of the two helmet icons is active at a time.
    /// </summary>
    void ToogleHelmetIcon(bool value)
    {
        helmetIconOn.SetActive(value);
        helmetIconOff.SetActive(!value);
    }

    /// <summary>
    /// Also searches inactive children of the world camera. If no source is found, the images keep
    /// their current one.
    /// </summary>
    public void AssignTranslucentImageSource()
    {
        var source = GameController.WorldCamera.GetComponentInChildren<TranslucentImageSource> (true);
        if (source)
        {
            foreach (var translucentImage in translucentImages)
            {
                translucentImage.InitializeSource(source);
            }
        }
    }

    /// <summary>
    /// Waits disableAnimatorDelay, then a number of seconds equal to the length of the layer-0 clip
    /// info array, then turns the animator off.
    /// </summary>
    IEnumerator DisableAnimatorOverTime()
    {
        yield return new WaitForSeconds(disableAnimatorDelay);
        yield return new WaitForSeconds(compassAnimator.GetCurrentAnimatorClipInfo(0).Length);
        compassAnimator.enabled = false;
        disableAnimatorCoroutine = null;
    }

    #endregion
}
