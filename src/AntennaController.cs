using Cinematics.Cutscene;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.QuestSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// The AntennaController class is responsible for managing the antenna and its related functionalities.
/// </summary>
public class AntennaController : InteractableObject
{
    /// <summary>
    /// Reference to the board controller for the antenna.
    /// </summary>
    public Evlemex.OccupyMars.CircuitBoardController.AntenneBordController boardController;

    /// <summary>
    /// The rect transform for the rockets panel.
    /// </summary>
    public RectTransform rocketsPanel;

    /// <summary>
    /// The rect transform for the campaign end panel.
    /// </summary>
    public RectTransform campaingEndPanel;

    /// <summary>
    /// The rect transform for the default panel.
    /// </summary>
    public RectTransform defaultPanel;

    /// <summary>
    /// The mission for going to the transmitter.
    /// </summary>
    public Mission GoToTransmitter;

    /// <summary>
    /// The mission for taking the board.
    /// </summary>
    public Mission TakeBoard;

    /// <summary>
    /// The mission for repairing the board.
    /// </summary>
    public Mission RepairBoard;

    /// <summary>
    /// The mission for putting on the board.
    /// </summary>
    public Mission PutOnBoard;

    /// <summary>
    /// The mission for sending a notification.
    /// </summary>
    public Mission SendNotify;

    /// <summary>
    /// The mission for landing.
    /// </summary>
    [Space(10f)]
    public Mission MissionLanding;

    /// <summary>
    /// The image for flight progress.
    /// </summary>
    public Image flightProgress;

    /// <summary>
    /// The button for ordering a new rocket.
    /// </summary>
    public Button orderNew;

    /// <summary>
    /// The button for agreeing landing.
    /// </summary>
    public Button agreeLanding;

    /// <summary>
    /// The text for progress value.
    /// </summary>
    public TMPro.TextMeshProUGUI progressValue;

    /// <summary>
    /// The active color.
    /// </summary>
    public Color activeCol;

    /// <summary>
    /// The inactive color.
    /// </summary>
    public Color inActiveCol;

    #region Timers
    [Header("Time value (In minuts)")]
    [SerializeField] private int TravelTime;//Provide an interval that is a multiple of 10!
    private int currentTravelTime;

    /// <summary>
    /// Also counted in 10-minute ticks after travel ends. Example: 30 keeps the landing window open
    /// for three ticks, and the fourth tick loses the colonists. With 0, the window is never
    /// opened.
    /// </summary>
    [SerializeField] private int WaitingForLandingTime;
    #endregion

    #region Game objects
    /// <summary>
    /// The game object for the antenna canvas.
    /// </summary>
    public GameObject CanvasAntenna;

    /// <summary>
    /// The game object for the second antenna canvas.
    /// </summary>
    public GameObject CanvasAntenna2;

    /// <summary>
    /// The particle system for the smoke effect.
    /// </summary>
    public ParticleSystem _smokeFX;

    /// <summary>
    /// The particle system for the smoke effect in LOD 2.
    /// </summary>
    public ParticleSystem _smokeFXLod2;

    /// <summary>
    /// The particle system for the sparks effect.
    /// </summary>
    public ParticleSystem SparksFX;
    #endregion

    /// <summary>
    /// Both counters are 0 while no rocket is in flight. Start and OrderNewRocket depend on that.
    /// </summary>
    private int currentWaitingTime;
    private BoxCollider blocker;                   
    private QuestController questController;

    /// <summary>
    /// Unity's Start method. Called when the script instance is enabled.
    /// </summary>
    private void Start()
    {
        // This collider is disabled once the PutOnBoard mission has ended, in OnRaycastStart.
        blocker = GetComponent<BoxCollider>();
        MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.Transmitter = this;
        boardController.SetSender(this);
        // Paired with the removal in OnDestroy.
        CutsceneRocketLanding.instance.DoAfterLanding += RocketLanded;
        flightProgress.fillAmount = 0f;
        progressValue.transform.parent.gameObject.SetActive(false);
        progressValue.text = "0";

        // orderNew stays locked while a flight is counting, and agreeLanding is only usable during
        // the waiting window.
        if (currentTravelTime != 0) { SetButton(orderNew, false); }
        if (currentWaitingTime == 0) SetButton(agreeLanding, false);
    }

    /// <summary>
    /// Unity's OnDestroy method. Called when the MonoBehaviour will be destroyed.
    /// </summary>
    private void OnDestroy()
    {
        CutsceneRocketLanding.instance.DoAfterLanding -= RocketLanded;
        // The timer handlers are removed here too, because the object can be destroyed mid-flight.
        MainTimeControler.after10MinuteUpdateEvent -= FlightProgress;
        MainTimeControler.forceAfter10MinuteEvent -= FlightProgress;
    }

    /// <summary>
    /// This method is called to initialize our component.
    /// </summary>
    public void Init()
    {
        questController = MonoSingleton<QuestController>.Instance;
        // Until PutOnBoard has ended, both canvases stay hidden and the smoke effects play.
        if (!questController.CheckIsEnd(PutOnBoard))
        {
            CanvasAntenna.SetActive(false);
            CanvasAntenna2.SetActive(false);
            _smokeFX.gameObject.SetActive(true);
            _smokeFX.Play();
            _smokeFXLod2.gameObject.SetActive(true);
            _smokeFXLod2.Play();

        }
        if (questController)
        {
            questController.SetTargetMission(GoToTransmitter, transform);
            questController.SetTargetMission(TakeBoard, boardController.BoardProp.transform);
            questController.SetTargetMission(PutOnBoard, CanvasAntenna2.transform);
            questController.SetTargetMission(SendNotify, CanvasAntenna2.transform);
            questController.SetTargetMission(MissionLanding, CanvasAntenna2.transform);
        }
    }

    /// <summary>
    /// This method is called when the raycast starts.
    /// </summary>
    /// <param name="player"></param>
    /// <param name="allowInteraction"></param>
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        // Interaction is ignored while the player is dragging an object.
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        // The base call always gets true, whatever allowInteraction says.
        base.OnRaycastStart(player, true);
        // One-way switch: after the board is placed the blocker is turned off for good.
        if (blocker.enabled && questController && questController.CheckIsEnd(PutOnBoard))
        {
            blocker.enabled = false;
        }
    }

    /// <summary>
    /// This method is called when the raycast updates.
    /// </summary>
    /// <param name="player"></param>
    /// <param name="allowInteraction"></param>
    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        // The prompt only shows while SendNotify can be completed.
        if (questController && questController.CheckCanSetEnd(SendNotify))
        {
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText("SEND NOTIFICATION FOR EARTH");
        }
        else
        {
            GameController.Crossair.listOfMessages[0].Toggle(false, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(" ");
        }
    }

    /// <summary>
    /// This method is called at the end of raycast
    /// </summary>
    /// <param name="player"></param>
    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        GameController.Crossair.listOfMessages[0].SetText(" ");
    }

    /// <summary>
    /// Method to select the panel to be displayed.
    /// </summary>
    public void SelectPanel()
    {
        if (!questController)
        {
            defaultPanel.gameObject.SetActive(true);
        }
        else
        {
            if (questController.CheckCampaignIsEnd())
            {
                campaingEndPanel.gameObject.SetActive(true);
            }
            else
            {
                defaultPanel.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Method to handle interactions with the panel.
    /// </summary>
    public void Interaction()
    {
        // Ending SendNotify here also ends the campaign and swaps to the end panel.
        if (questController && questController.CheckCanSetEnd(SendNotify))
        {
            questController.QuestEnd(SendNotify);
            questController.SetEndCampaign();

            campaingEndPanel.gameObject.SetActive(true);
            defaultPanel.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Method to hide the panel.
    /// </summary>
    public void HidePanel()
    {
        rocketsPanel.gameObject.SetActive(false);
        campaingEndPanel.gameObject.SetActive(false);
        defaultPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Method to order a new rocket.
    /// </summary>
    public void OrderNewRocket()
    {
        MonoSingleton<NotificationController>.Instance.ShowMessage("Rocket starting from Earth", Values.NotificationValue.LOW_PRIORITY, false, InfoPanelManager.MType.Info);
        // The button is made non-interactive before the handlers are added, so they are added once
        // per flight.
        SetButton(orderNew,false);
        // Ordering a rocket also completes a pending SendNotify.
        if (questController && questController.CheckCanSetEnd(SendNotify))
        {
            questController.QuestEnd(SendNotify);
        }
        MainTimeControler.after10MinuteUpdateEvent += FlightProgress;
        MainTimeControler.forceAfter10MinuteEvent += FlightProgress;

        currentTravelTime = 0;
        currentWaitingTime = 0;
        progressValue.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Method to handle the progress of the flight.
    /// </summary>
    private void FlightProgress()
    {
        // Exceptions are logged and swallowed, so a failing tick does not propagate into the time
        // controller's event call.
        try { 
        if (currentTravelTime < TravelTime)
        {
            currentTravelTime += 10;
            // Example: TravelTime 60 after three ticks gives fill 30/60 = 0.5 and text "50".
            flightProgress.fillAmount = currentTravelTime / (float)TravelTime;
            progressValue.text = (currentTravelTime * 100 / (float)TravelTime).ToString("0.");
        }
        else if (currentWaitingTime < WaitingForLandingTime)
        {
            // Runs only on the first waiting tick: it notifies the player, unlocks agreeLanding
            // and starts MissionLanding.
            if (currentWaitingTime == 0)
            {
                MonoSingleton<NotificationController>.Instance.ShowMessage("Rocket with colonists waiting for agree to landing",Values.NotificationValue.LOW_PRIORITY, false, InfoPanelManager.MType.Info);
                SetButton(agreeLanding, true);
                Mission landingMission = questController.GetMission(MissionLanding.name);
                // MissionLanding may have ended on an earlier flight. The flag is cleared so the
                // mission can be started again.
                if (landingMission.MissionIsEnded)
                {
                    landingMission.MissionIsEnded = false;
                }
                questController.StartMission(MissionLanding);

            }
            currentWaitingTime += 10;
        }
        else
        {
              // The waiting window is used up: ticking stops and Refresh ends MissionLanding.
              MonoSingleton<NotificationController>.Instance.ShowMessage("Waiting for landing colonists dead", Values.NotificationValue.LOW_PRIORITY, false, InfoPanelManager.MType.Info);

               MainTimeControler.after10MinuteUpdateEvent -= FlightProgress;
               MainTimeControler.forceAfter10MinuteEvent -= FlightProgress;

               SetButton(agreeLanding, false);
               Refresh();
        }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Method to agree to the landing of the rocket.
    /// </summary>
    public void AcceptRocketLanding()
    {
            // Ticking stops first so the waiting window cannot expire while the landing cutscene
            // plays.
            MainTimeControler.after10MinuteUpdateEvent -= FlightProgress;
            MainTimeControler.forceAfter10MinuteEvent -= FlightProgress;
        
            SetButton(agreeLanding, false);

            boardController.panel.ChangeState();
            // Invoked by name after 0.33 s, so renaming ExitFromPanel breaks this without a
            // compile error.
            Invoke("ExitFromPanel", 0.33f);
    }

    /// <summary>
    /// Method to exit from the panel.
    /// </summary>
    private void ExitFromPanel()
    {
        CutsceneRocketLanding.instance.Init();
    }

    /// <summary>
    /// Method to handle the event when the rocket has landed.
    /// </summary>
    private void RocketLanded()
    {
        UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.ACHIEVEMENT_LIFEONMARS);
        Refresh();
    }

    /// <summary>
    /// Method to refresh the state of the antenna controller.
    /// </summary>
    private void Refresh()
    {
        // Shared reset for both a landing and a lost rocket: it unlocks ordering, clears the
        // counters and ends MissionLanding.
        SetButton(orderNew, true);
        flightProgress.fillAmount = 0f;
        progressValue.transform.parent.gameObject.SetActive(false);

        currentTravelTime = 0;
        currentWaitingTime = 0;
        progressValue.text = "0";
        questController.QuestEnd(MissionLanding);
    }
    /// <summary>
    /// Method to set button state.
    /// </summary>
    /// <param name="btn"></param>
    /// <param name="value"></param>
    private void SetButton(Button btn, bool value)
    {
        if (value)
        {
            btn.GetComponent<Image>().color = activeCol;
            // Expects a legacy UI Text child on the button. The colour and the interactable state
            // always change together.
            btn.GetComponentInChildren<Text>().color = activeCol;
        }
        else
        {
            btn.GetComponent<Image>().color = inActiveCol;
            btn.GetComponentInChildren<Text>().color = inActiveCol;
        }
        btn.interactable = value;
    }

    /// <summary>
    /// Context menu method to activate the quest.
    /// </summary>
    [ContextMenu("Aktywuj zadanie")]
    private void Setter()
    {
        questController.StartMission(GoToTransmitter);
    }

    /// <summary>
    /// Context menu method to repair the board.
    /// </summary>
    [ContextMenu("Repair board")]
    private void Repair()
    {
        questController.QuestEnd(RepairBoard);
    }
}
