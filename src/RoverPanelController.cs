/*
 * Runs a rover's dashboard: speed and fill gauges, exterior and interior lights with their energy
 * cost, trailer display, camera modes, differential lock, sonar scanning and board-state panels.
 * Messages to the driver go through notificationQueue, a list kept in rising priority whose last
 * entry is the only one on screen. addNotification places entries, showNotification and
 * hideNotification switch between the error, unload/load and progress panels, and coroutines or
 * trigger callbacks update progress values in place. update10Min drains the battery by
 * energyPerHour, which the light methods keep summed. Awake subscribes to outside events, Start
 * finishes UI setup over two frames, and OnDestroy unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PELLANOR;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules;
using PELLANOR.VehiclePhysics2.Modules.SpeedLimiter;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvivalMod;
using UltimateSurvival;
using Evlemex.OccupyMars.QuestSystem;
using VLB;
using Evlemex.OccupyMars.Utils;
using static UltimateSurvival.GameController;
using Evlemex.OccupyMars.Rover;
using TechTree.Features;
using Evlemex.OccupyMars.SemiTrailer;
using Evlemex.OccupyMars.Utils.Keys;

public class RoverPanelController : MonoBehaviour, IVehiclePanelController
{
    public RoverData roverData;
    public VehicleController vController;
    public RoverEnabler roverEnabler;
    public VehicleReset VehicleReset
    {
        get
        {
            return roverEnabler.VehicleReset;
        }
    }
    public TMPro.TextMeshProUGUI speedText;
    public Image speedImage;
    public Image[] batteryBars;
    /// <summary>
    /// setOxygenLevel gives every entry the same fill, the ratio of the oxygen device's actual
    /// store to its maximum.
    /// </summary>
    public Image[] oxygenBars;
    public Image[] methaneBars;

    /// <summary>
    /// enableBatteryExt shows these as a prefix: the first howMany entries are active and the rest
    /// are inactive.
    /// </summary>
    public GameObject[] batteryExtensions;

    /// <summary>
    /// enableOxygenExt activates the first howMany minus two entries, so the count it receives
    /// includes two units that have no object in this array.
    /// </summary>
    public GameObject[] oxygenExtensions;

    /// <summary>
    /// calculateLightBars uses three entries per side and lights them as a bar graph of how many of
    /// that side's three lights are on.
    /// </summary>
    public GameObject[] lightEnergyBarsLeft;

    public GameObject[] lightEnergyBarsRight;


    /// <summary>
    /// Index positions matter: calculateLightBars treats even indices 0, 2 and 4 as the left side
    /// and odd 1, 3 and 5 as the right, and the beam methods change only entries 0 and 1, so the
    /// list needs at least six entries.
    /// </summary>
    public List<RoverLight> lights = new List<RoverLight>();
    /// <summary>
    /// One switchable light. Its enabled flag is what toogleLight reads, and its energyPerHour is
    /// added to or taken from the controller's total each time it changes state. When material is
    /// set, its _Emission float is driven to 0 when off and 10 when on.
    /// </summary>
    [System.Serializable]
    public class RoverLight
    {
        public TMPro.TextMeshProUGUI lightText;
        public GameObject lightObj;
        public GameObject[] lightButtonsEmis;
        public float energyPerHour;
        public bool enabled;
        public Material material;
    }

    /// <summary>
    /// Objects hidden while the crane camera is on and shown again when it turns off; the matching
    /// enable list is driven by toogleCameraObject with the opposite value.
    /// </summary>
    public List<GameObject> disableInCraneCameraMode = new List<GameObject>();
    public List<GameObject> enableInCraneCameraMode = new List<GameObject>();

    /// <summary>
    /// Same pattern for the back camera: ActivateBackCamera hides the disable list and shows the
    /// enable list, and DeactivateBackCamera and ChangeBackCameraState reverse both.
    /// </summary>
    public List<GameObject> disableInBackCameraMode = new List<GameObject>();
    public List<GameObject> enableInBackCameraMode = new List<GameObject>();
    
    public Image semiTruckImage;
    public Image semiTruckImageFill;
    public Image semiTruckBar;
    public TMPro.TextMeshProUGUI multiTankText;
    public TMPro.TextMeshProUGUI[] semiTruckAttachedText;
    public GameObject LightsParent;

    private SpeedLimiterModule _speedLimiterModule;
    /// <summary>
    /// Looked up from the vehicle's module manager on first use and cached. Update reads its
    /// speedLimit every frame, so the lookup runs once unless it returned null.
    /// </summary>
    private SpeedLimiterModule SpeedLimiterModule
    {
        get
        {
            if(_speedLimiterModule == null)
            {
                _speedLimiterModule = vController.moduleManager.GetModule<SpeedLimiterModule>();
            }
            return _speedLimiterModule;
        }
    }
    /// <summary>
    /// Running sum of energyPerHour over the lights that are on, kept by enableLight and
    /// disableLight; update10Min drains one sixth of it per ten-minute tick.
    /// </summary>
    public float energyPerHour = 0;

    public GameObject craneCameraPanel;
    public GameObject rSidePanel;

    public GameObject backCameraPanel;
    public GameObject frontSidePanel;

    public GameObject[] transportModeEmis;
    protected Evlemex.OccupyMars.SemiTrailer.ISemiTrailerHandler semiTrailerHandler;
    public Evlemex.OccupyMars.SemiTrailer.ISemiTrailerHandler SemiTrailerHandler
    {
        get
        {
            return semiTrailerHandler;
        }
        set
        {
            semiTrailerHandler = value;
        }
    }
    /// <summary>
    /// Mirrors the transport mode indicators: enableTransportModeEmis sets it and
    /// disableTransportModeEmis clears it.
    /// </summary>
    public bool transprtModeActived = false;

    public GameObject attachHookEmis;

    public GameObject lockDifferential;
    public GameObject sonarRadarButton;
    public DoOnInteract lockDifferentialDoOnInteract;
    public DoOnInteract sonarRadarDoOnInteract;
    public TMPro.TextMeshProUGUI powerSafeModeText;

    /// <summary>
    /// The interior objects are switched together, and interiorLightMaterial's _EMISSION keyword
    /// follows them so the lamp surfaces glow only while they are on.
    /// </summary>
    public GameObject[] iteriorLights;
    public Material interiorLightMaterial;

    public RoverInteriorLightEnabler inLightEnabler;
    public ChangeRoverBit _ChangeRoverBit;
    public GameObject turnOffScreen;
    public GameObject turnOffScreenLight;
    public Camera frontCamera;
    public DoOnInteract AttachHookButton;
    //BasePanel Info
    [Header("Error Panel")]
    public GameObject mainErrorPanel;
    public TMPro.TextMeshProUGUI ErrorTextHeader;
    public TMPro.TextMeshProUGUI ErrorText;
    public Button buttonConfirm, buttonClose, buttonCancel;
    //Unload panel Info
    [Header("Unload Panel")]
    public GameObject unloadPanel;
    [SerializeField]
    protected Image buttonUnload;
    [SerializeField]
    protected TMPro.TextMeshProUGUI unloadPanelHeader;
    //LoadPanel
    [SerializeField]
    protected Image buttonLoad;

    /// <summary>
    /// Trailer passed to the most recent ShowUnloadPanel call. The unload part of showNotification
    /// reads it, as do the unload and load buttons, which do nothing while it is null.
    /// </summary>
    Trailer mTrailer;

    //progress Panel
    [Header("Progress panel")]
    public Transform panelProgress;
    public Image progressIMG;
    public Button CloseProgressPanel;
    public TMPro.TextMeshProUGUI progressText;
    public Translate progressTitle;
    /// <summary>
    /// True while RefreshUnloadProgressPanel reports a value below one, and false once it reports
    /// one.
    /// </summary>
    public bool isDuringUnload = false;

    public GameObject[] mainPanels;
    public GameObject missingBoardPanel;
    public GameObject brokenBoardPanel;

    /// <summary>
    /// GetUIObjects fills this list in the editor. The two layer methods switch every non-null
    /// entry between the UI layer and the wheel-collider-ignore layer.
    /// </summary>
    [SerializeField]
    protected List<GameObject> UIObjects = new List<GameObject>();

    /// <summary>
    /// Set when the crane camera is switched off and reset at the end of this component's next
    /// Update, so other code can tell that the switch-off happened in the current frame.
    /// </summary>
    [HideInInspector]
    public bool disableCrainCameraFrame = false;
    /// <summary>
    /// True while the crane camera view is on; the crane camera methods read it to pick their
    /// branch, and disableCraneCameraForce does nothing while it is false.
    /// </summary>
    [HideInInspector]
    public bool craneCameraEnabled = false;

    [Header("RSide Error Panel")]
    [SerializeField]
    GameObject rSideErrorPanel;
    [SerializeField]
    GameObject rSideMissingContainerPanel;

    [Header("Tutorial Rover Refrences")]
    public GameObject craneCameraButton;

    /// <summary>
    /// The driver's own back camera choice. Only ActivateBackCamera and DeactivateBackCamera set
    /// it, and ChangeBackCameraState reads it so that re-enabling the rover brings the back view
    /// back only if it was on.
    /// </summary>
    private bool lastBackCameraState = false;

    /// <summary>
    /// ScanEnumerator resets it once and then calls Scan on it every five seconds.
    /// </summary>
    [SerializeField]
    private MinerSonarOperator minerSonarOperator;
    [SerializeField]
    private GameObject MinerSonarOperatorStencil;
    [SerializeField]
    private GameObject blockedRadarButton;
    /// <summary>
    /// Controls the sonar radar button: assigned in Start, used to unlock the button at once or on
    /// unlock, and unsubscribed in OnDestroy.
    /// </summary>
    private Feature detectorInRoverFeature;


    /// <summary>
    /// Base of the queue entries. getPriority orders them, and higher values sit nearer the shown
    /// end. The base value 0 also applies to UnloadRoverNotification, since it does not override
    /// it.
    /// </summary>
    public class RoverNotification
    {
        public virtual int getPriority()
        {
            return 0;
        }
    }

    public class ErrorRoverNotification : RoverNotification
    {
        public enum RoverErrorMsg
        {
            none, wrongWay, craneCollision, wrongPlace, lowEnergy, detachDuringRide, lowOxygen, connectDetected, shraderInventoryIsFull, attachTrailer, CrusherNoEnergy, WaitForReloadTrailer, loadCanceled, cantDetachTrailer
        }

        public RoverErrorMsg errorType;

        /// <summary>
        /// Only cantDetachTrailer is raised, to 11. That puts it above every progress type,
        /// including LOAD and UNLOAD at 10, so it always takes the screen. Every other error stays
        /// at 0, level with unload prompts.
        /// </summary>
        public override int getPriority()
        {
            switch (errorType)
            {
                case RoverErrorMsg.cantDetachTrailer:
                    return 11;
            }
            return 0;
        }

        public ErrorRoverNotification(RoverErrorMsg errorType)
        {
            this.errorType = errorType;
        }
    }

    public class UnloadRoverNotification : RoverNotification
    {
        public enum UnloadType
        {
            UNLOAD, LOAD
        }
        public UnloadType unloadType;

        public UnloadRoverNotification(UnloadType unloadType)
        {
            this.unloadType = unloadType;
        }
    }

    public class ProgressRoverNotification : RoverNotification
    {
        public enum ProgressType
        {
            UNLOAD, CHARGING, SEMI_TRAILER_CONNECTING, SEMI_TRAILER_DISCONNECTING, CRAIN_END_CHANGING, TRANSPORT_MODE, AUTOMATIC_GRAB, LOAD
        }

        public ProgressType progressType;
        /// <summary>
        /// Fill fraction from 0 to 1 for the progress bar. It lives on the queued instance, so
        /// updates must find that instance through checkNotification rather than set it on a new
        /// one.
        /// </summary>
        public float value;

        public ProgressRoverNotification(ProgressType progressType)
        {
            this.progressType = progressType;
        }

        /// <summary>
        /// LOAD and UNLOAD outrank everything else here. Charging is 5 and the trailer, crane-end,
        /// transport and grab operations are 6. A trailer connection started during charging
        /// therefore covers the charging bar, while charging started during a connection is queued
        /// beneath it.
        /// </summary>
        public override int getPriority()
        {
            switch (progressType)
            {
                case ProgressType.LOAD:
                    return 10;
                case ProgressType.UNLOAD:
                    return 10;
                case ProgressType.CHARGING:
                    return 5;
                case ProgressType.SEMI_TRAILER_CONNECTING:
                    return 6;
                case ProgressType.SEMI_TRAILER_DISCONNECTING:
                    return 6;
                case ProgressType.CRAIN_END_CHANGING:
                    return 6;
                case ProgressType.TRANSPORT_MODE:
                    return 6;
                case ProgressType.AUTOMATIC_GRAB:
                    return 6;
            }
            return 0;
        }
    }

    /// <summary>
    /// Kept in ascending priority, with the last entry the one on screen; the others wait hidden
    /// and surface as entries above them are removed. addNotification reuses a matching entry
    /// through checkNotification instead of adding a second one of the same type and kind.
    /// </summary>
    public List<RoverNotification> notificationQueue = new List<RoverNotification>();

    /// <summary>
    /// Places a notification by priority against the current top. Only when it ends up on top does
    /// the screen change: the old top is hidden and the new one shown. A lower-priority entry is
    /// slotted beneath without any panel change.
    /// </summary>
    public void addNotification(RoverNotification newNotification)
    {
        // With an empty queue there is nothing to order against, so the entry is appended and
        // shown at once.
        if (notificationQueue.Count >= 1)
        {
            // Lower priority than the shown entry: it goes somewhere below the top and the screen
            // is left as it is.
            if (newNotification.getPriority() < notificationQueue[notificationQueue.Count - 1].getPriority())
            {
                // If an equal entry is already queued, the loop scans down from just below the top
                // to just above the old position for the first entry the new priority is not
                // below, and swaps the old entry there. The queued instance is kept, so its
                // progress value survives.
                int index = checkNotification(newNotification);

                if (index >= 0)
                {
                    int newIndex = notificationQueue.Count - 2;
                    for (; newIndex > index; newIndex--)
                    {
                        if (newNotification.getPriority() >= notificationQueue[newIndex].getPriority())
                        {
                            break;
                        }
                    }

                    if (newIndex != index)
                    {
                        RoverNotification temp = notificationQueue[newIndex];
                        notificationQueue[newIndex] = notificationQueue[index];
                        notificationQueue[index] = temp;
                    }
                }
                else
                {
                    // For a new entry, walk down from just below the top to the first entry at or
                    // below the new priority and insert right after it, or at index 0 if there is
                    // none. Example: [error 0, charging 5, unload 10] plus a connecting entry at 6
                    // stops on charging at index 1 and inserts at 2. That gives [error, charging,
                    // connecting, unload], with unload still shown.
                    int newIndex = notificationQueue.Count - 2;
                    for (; newIndex >= 0; newIndex--)
                    {
                        if (newNotification.getPriority() >= notificationQueue[newIndex].getPriority())
                        {
                            break;
                        }
                    }
                    newIndex++;
                    if (newIndex < 0)
                    {
                        newIndex = 0;
                    }
                    notificationQueue.Insert(newIndex, newNotification);
                }
            }
            else
            {
                // Equal or higher priority takes the screen, so ties go to the newest arrival. The
                // current top is hidden first because each class has its own panel and they would
                // otherwise stay up together. Example: a wrongWay error at 0 arriving over an
                // unload prompt at 0 hides the unload panel and shows the error.
                hideNotification(notificationQueue.Count - 1);

                int index = checkNotification(newNotification);

                // An entry already queued is swapped with the top rather than added twice. When it
                // already is the top, the branch simply hides and re-shows it, which redraws it.
                if (index >= 0)
                {
                    if (index != notificationQueue.Count - 1)
                    {
                        RoverNotification temp = notificationQueue[notificationQueue.Count - 1];
                        notificationQueue[notificationQueue.Count - 1] = notificationQueue[index];
                        notificationQueue[index] = temp;
                    }
                }
                else
                {
                    notificationQueue.Add(newNotification);
                }

                showNotification(notificationQueue.Count - 1);
            }
        }
        else
        {
            notificationQueue.Add(newNotification);
            showNotification(notificationQueue.Count - 1);
        }
    }

    /// <summary>
    /// Finds a queued entry equal to the argument by runtime class plus its error, progress or
    /// unload kind, and returns its index or -1. A bare RoverNotification never matches, since only
    /// the three subclasses are compared. Callers build a throwaway instance purely to search with.
    /// </summary>
    public int checkNotification(RoverNotification newNotification)
    {
        for (int i = 0; i < notificationQueue.Count; i++)
        {
            if (notificationQueue[i].GetType() == newNotification.GetType())
            {
                if (newNotification is ErrorRoverNotification)
                {
                    if ((notificationQueue[i] as ErrorRoverNotification).errorType == (newNotification as ErrorRoverNotification).errorType)
                    {
                        return i;
                    }
                }
                else if (newNotification is ProgressRoverNotification)
                {
                    if ((notificationQueue[i] as ProgressRoverNotification).progressType == (newNotification as ProgressRoverNotification).progressType)
                    {
                        return i;
                    }
                }
                else if (newNotification is UnloadRoverNotification)
                {
                    if ((notificationQueue[i] as UnloadRoverNotification).unloadType == (newNotification as UnloadRoverNotification).unloadType)
                    {
                        return i;
                    }
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Removes the queued entry matching the argument and returns true, or false if none matches.
    /// Only removing the top changes the screen: it is hidden first, and the new top, if any, is
    /// shown. Entries below the top are already hidden and are dropped silently.
    /// </summary>
    public bool removeNotification(RoverNotification newNotification)
    {
        int index = checkNotification(newNotification);

        if (index >= 0)
        {
            if (index == notificationQueue.Count - 1)
            {
                hideNotification(notificationQueue.Count - 1);
                notificationQueue.RemoveAt(index);
                if (notificationQueue.Count >= 1)
                {
                    showNotification(notificationQueue.Count - 1);
                }
            }
            else
            {
                notificationQueue.RemoveAt(index);
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Pops whatever is on screen, which is how every dialog button dismisses its message, and then
    /// reveals the next entry down.
    /// </summary>
    public void removeLastNotification()
    {
        if (notificationQueue.Count >= 1)
        {
            hideNotification(notificationQueue.Count - 1);
            notificationQueue.RemoveAt(notificationQueue.Count - 1);
            if (notificationQueue.Count >= 1)
            {
                showNotification(notificationQueue.Count - 1);
            }
        }
    }

    /// <summary>
    /// Only the top needs hiding, because every other entry was hidden when it was covered or
    /// queued.
    /// </summary>
    public void removeAllNotification()
    {
        if (notificationQueue.Count >= 1)
        {
            hideNotification(notificationQueue.Count - 1);
            notificationQueue.Clear();
        }
    }

    /// <summary>
    /// Runs backward so RemoveAt does not shift entries not yet visited. The next top is shown only
    /// if an error was on screen at the start; otherwise the shown entry was never touched.
    /// </summary>
    public void removeAllErrorNotification()
    {
        bool topRemoved = notificationQueue.Count >= 1 && notificationQueue[notificationQueue.Count - 1] is ErrorRoverNotification;
        for (int i = notificationQueue.Count - 1; i >= 0; i--)
        {
            if (notificationQueue[i] is ErrorRoverNotification)
            {
                hideNotification(i);
                notificationQueue.RemoveAt(i);
            }
        }
        if (topRemoved && notificationQueue.Count >= 1)
        {
            showNotification(notificationQueue.Count - 1);
        }
    }

    /// <summary>
    /// Turns on the panel for the entry's class and fills it. Every caller passes the top index,
    /// which keeps the panel on screen in step with the last queue entry.
    /// </summary>
    void showNotification(int index)
    {
        if (notificationQueue[index] is ErrorRoverNotification)
        {
            // Each error kind sets header and body text, font sizes, and which of confirm, close
            // and cancel appear. attachTrailer shows none of the three buttons, so it stays until
            // other code removes or covers it.
            mainErrorPanel.SetActive(true);
            switch ((notificationQueue[index] as ErrorRoverNotification).errorType)
            {
                case ErrorRoverNotification.RoverErrorMsg.wrongWay:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead1);
                    ErrorText.text = Language.Get(KeyTranslation.RoverErrorMsgDescription1);

                    ErrorTextHeader.fontSize = 120f;
                    ErrorText.fontSize = 60f;
                    buttonConfirm.gameObject.SetActive(false);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.craneCollision:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead2);
                    ErrorText.text = Language.Get(KeyTranslation.RoverErrorMsgDescription2);

                    ErrorTextHeader.fontSize = 60f;
                    ErrorText.fontSize = 50f;
                    buttonConfirm.gameObject.SetActive(false);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.wrongPlace:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead3);
                    ErrorText.text = Language.Get(KeyTranslation.WrongPlace);

                    ErrorTextHeader.fontSize = 60f;
                    ErrorText.fontSize = 60f;
                    buttonConfirm.gameObject.SetActive(true);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.loadCanceled:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.LoadCanceled);
                    ErrorText.text = Language.Get(KeyTranslation.WrongPlace);
                    ErrorTextHeader.fontSize = 60f;
                    ErrorText.fontSize = 60f;
                    buttonConfirm.gameObject.SetActive(true);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.lowEnergy:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead4);
                    ErrorText.text = Language.Get(KeyTranslation.RoverErrorMsgDescription4);

                    ErrorTextHeader.fontSize = 60f;
                    ErrorText.fontSize = 50f;
                    buttonConfirm.gameObject.SetActive(false);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.detachDuringRide:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead5);
                    ErrorText.text = Language.Get(KeyTranslation.RoverErrorMsgDescription5);

                    ErrorTextHeader.fontSize = 60f;
                    ErrorText.fontSize = 40f;
                    buttonConfirm.gameObject.SetActive(true);
                    buttonClose.gameObject.SetActive(false);
                    buttonCancel.gameObject.SetActive(true);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.lowOxygen:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead6);
                    ErrorText.text = Language.Get(KeyTranslation.RoverErrorMsgDescription6);

                    ErrorTextHeader.fontSize = 60f;
                    ErrorText.fontSize = 50f;
                    buttonConfirm.gameObject.SetActive(false);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.connectDetected:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead7);
                    ErrorText.text = Language.Get(KeyTranslation.RoverErrorMsgDescription7);

                    ErrorTextHeader.fontSize = 60f;
                    ErrorText.fontSize = 50f;
                    buttonConfirm.gameObject.SetActive(true);
                    buttonClose.gameObject.SetActive(false);
                    buttonCancel.gameObject.SetActive(true);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.shraderInventoryIsFull:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead8);
                    ErrorText.text = Language.Get(KeyTranslation.RoverErrorMsgDescription8);

                    ErrorTextHeader.fontSize = 65f;
                    ErrorText.fontSize = 70f;
                    buttonConfirm.gameObject.SetActive(false);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.attachTrailer:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.RoverErrorMsgHead9);
                    ErrorText.text = Language.Get(KeyTranslation.RoverErrorMsgDescription9);

                    ErrorTextHeader.fontSize = 65f;
                    ErrorText.fontSize = 70f;
                    buttonConfirm.gameObject.SetActive(false);
                    buttonClose.gameObject.SetActive(false);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.CrusherNoEnergy:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.CrusherNeeds).ToUpper();
                    ErrorText.text = Language.Get(KeyTranslation.PowerToWork).ToUpper();

                    ErrorTextHeader.fontSize = 65f;
                    ErrorText.fontSize = 70f;
                    buttonConfirm.gameObject.SetActive(false);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
                case ErrorRoverNotification.RoverErrorMsg.cantDetachTrailer:
                    ErrorTextHeader.text = Language.Get(KeyTranslation.Error).ToUpper();
                    ErrorText.text = Language.Get(KeyTranslation.YouCantDoThat).ToUpper();

                    ErrorTextHeader.fontSize = 65f;
                    ErrorText.fontSize = 70f;
                    buttonConfirm.gameObject.SetActive(false);
                    buttonClose.gameObject.SetActive(true);
                    buttonCancel.gameObject.SetActive(false);
                    break;
            }
        }
        else if (notificationQueue[index] is UnloadRoverNotification)
        {
            // Without a trailer the panel opens with its buttons as last left. With one, UNLOAD
            // shows the unload button and LOAD the load button, and each branch flips enabled
            // states only when they disagree with the trailer's cargo state. For example, an
            // enabled unload button with an empty keeper gets its image and its parent's collider
            // turned off.
            if (mTrailer != null)
            {
                if ((notificationQueue[index] as UnloadRoverNotification).unloadType == UnloadRoverNotification.UnloadType.UNLOAD)
                {
                    unloadPanelHeader.text = Language.Get(KeyTranslation.UnloadingZone);

                    buttonLoad.transform.parent.gameObject.SetActive(false);
                    buttonUnload.transform.parent.gameObject.SetActive(true);
                    if (buttonUnload.enabled && !mTrailer.KeeperHasCargo())
                    {
                        buttonUnload.enabled = false;
                        buttonUnload.transform.parent.GetComponent<BoxCollider>().enabled = false;
                    }
                    else if (!buttonUnload.enabled && mTrailer.KeeperHasCargo())
                    {
                        buttonUnload.enabled = true;
                        buttonLoad.enabled = false;
                        buttonUnload.transform.parent.GetComponent<BoxCollider>().enabled = true;
                    }
                }
                else if ((notificationQueue[index] as UnloadRoverNotification).unloadType == UnloadRoverNotification.UnloadType.LOAD)
                {
                    unloadPanelHeader.text = Language.Get(KeyTranslation.LoadingZone);

                    buttonUnload.transform.parent.gameObject.SetActive(false);
                    buttonLoad.transform.parent.gameObject.SetActive(true);
                    if (buttonLoad.enabled && !mTrailer.KeeperHasCargoNotFull())
                    {
                        buttonUnload.enabled = false;
                        buttonLoad.enabled = false;
                        buttonUnload.transform.parent.GetComponent<BoxCollider>().enabled = false;
                    }
                    else if (!buttonLoad.enabled && mTrailer.KeeperHasCargoNotFull())
                    {
                        buttonUnload.enabled = false;
                        buttonLoad.enabled = true;
                        buttonUnload.transform.parent.GetComponent<BoxCollider>().enabled = true;
                    }
                }
            }

            unloadPanel.SetActive(true);
        }
        else if (notificationQueue[index] is ProgressRoverNotification)
        {
            // The kind sets the title and the close button: LOAD and UNLOAD hide the close button
            // and the others show it. AUTOMATIC_GRAB has no case and keeps the title and button
            // from the previous display.
            panelProgress.gameObject.SetActive(true);
            switch ((notificationQueue[index] as ProgressRoverNotification).progressType)
            {
                case ProgressRoverNotification.ProgressType.CHARGING:
                    progressTitle.translation = KeyTranslation.ChargeInProgress;
                    CloseProgressPanel.transform.parent.gameObject.SetActive(true);
                    break;
                case ProgressRoverNotification.ProgressType.UNLOAD:
                    progressTitle.translation = KeyTranslation.UnloadInProgress;
                    CloseProgressPanel.transform.parent.gameObject.SetActive(false);
                    break;
                case ProgressRoverNotification.ProgressType.LOAD:
                    progressTitle.translation = KeyTranslation.LoadInProgress;
                    CloseProgressPanel.transform.parent.gameObject.SetActive(false);
                    break;
                case ProgressRoverNotification.ProgressType.SEMI_TRAILER_CONNECTING:
                    progressTitle.translation = KeyTranslation.ConnectingSemiTrailer;
                    CloseProgressPanel.transform.parent.gameObject.SetActive(true);
                    break;
                case ProgressRoverNotification.ProgressType.SEMI_TRAILER_DISCONNECTING:
                    progressTitle.translation = KeyTranslation.DisconnectingSemiTrailer;
                    CloseProgressPanel.transform.parent.gameObject.SetActive(true);
                    break;
                case ProgressRoverNotification.ProgressType.TRANSPORT_MODE:
                    progressTitle.translation = KeyTranslation.ChangeInProgress;
                    CloseProgressPanel.transform.parent.gameObject.SetActive(true);
                    break;
                case ProgressRoverNotification.ProgressType.CRAIN_END_CHANGING:
                    progressTitle.translation = KeyTranslation.ChangeCrainEndInProgress;
                    CloseProgressPanel.transform.parent.gameObject.SetActive(true);
                    break;
            }
            // Refresh is called after the translation key changes so the title text is updated to
            // the new key.
            progressTitle.Refresh();
            // The percentage is truncated, not rounded: a value of 0.456 fills 45.6% of the bar
            // and reads 45%.
            progressIMG.fillAmount = (notificationQueue[index] as ProgressRoverNotification).value;
            progressText.text = ((int)((notificationQueue[index] as ProgressRoverNotification).value * 100)).ToString() + "%";
        }
    }

    /// <summary>
    /// Turns off the panel matching the entry's class. Callers hide before removing or reordering,
    /// while the index still points at the entry being hidden.
    /// </summary>
    void hideNotification(int index)
    {
        if (notificationQueue[index] is ErrorRoverNotification)
        {
            mainErrorPanel.SetActive(false);
        }
        else if (notificationQueue[index] is UnloadRoverNotification)
        {
            unloadPanel.SetActive(false);
        }
        else if (notificationQueue[index] is ProgressRoverNotification)
        {
            panelProgress.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the entry currently on screen, or null when the queue is empty.
    /// </summary>
    public RoverNotification getActualNotification()
    {
        if (notificationQueue.Count >= 1)
        {
            return notificationQueue[notificationQueue.Count - 1];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Starts a timed progress entry that fills from 0 to 1 over allTime seconds and then removes
    /// itself. A zero or negative duration does nothing, which also keeps progressCoroutine from
    /// dividing by zero.
    /// </summary>
    public void startProgressCoroutine(ProgressRoverNotification.ProgressType type, float allTime)
    {
        if (allTime > 0)
        {
            addNotification(new ProgressRoverNotification(type));
            StartCoroutine(progressCoroutine(type, allTime));
        }
    }

    /// <summary>
    /// Steps every 0.1 s by 0.1 / allTime, so allTime = 2 adds 0.05 per step and takes 20 steps.
    /// Clamping holds the last step at exactly 1, and the loop ends once the value is approximately
    /// 1.
    /// </summary>
    IEnumerator progressCoroutine(ProgressRoverNotification.ProgressType type, float allTime)
    {
        float value = 0f;
        do
        {
            yield return new WaitForSeconds(0.1f);
            value += 0.1f / allTime;
            value = Mathf.Clamp(value, 0, 1);

            // The entry is searched again at each step because adds and removes shift indices. If
            // it is gone, the timer still runs to the end, and the final removeNotification finds
            // nothing.
            int index = checkNotification(new ProgressRoverNotification(type));

            if (index >= 0)
            {
                (notificationQueue[index] as ProgressRoverNotification).value = value;

                // Only the top is redrawn; an entry below it just stores its value for when it
                // surfaces.
                if (index == notificationQueue.Count - 1)
                {
                    showNotification(index);
                }
            }
        }
        while (!Mathf.Approximately(value, 1));
        removeNotification(new ProgressRoverNotification(type));
    }

    /// <summary>
    /// Puts the lights into their off look before any toggling. Then it wires this panel to the
    /// oxygen store, the ten-minute time events, player state changes and the rover enabler's
    /// disable and click events.
    /// </summary>
    void Awake()
    {
        foreach (RoverLight light in lights)
        {
            if (light.material)
            {
                light.material.SetFloat("_Emission", 0f);
            }
        }

        interiorLightMaterial.DisableKeyword("_EMISSION");
        // GetComponentInChildren with true also finds an inactive controller. The bits are then
        // fetched without that flag, so only active ones receive Init.
        RoverChangeBitController.Instance = GetComponentInChildren<RoverChangeBitController>(true);
        foreach (ChangeRoverBit bit in RoverChangeBitController.Instance.GetComponentsInChildren<ChangeRoverBit>())
        {
            bit.Init();
        }

        roverData.OxygenDevice.storeValue.AddChangeListener(setOxygenLevel);

        // Both the regular and the forced ten-minute events charge the light drain. OnDestroy
        // removes these subscriptions because the events are static and would otherwise keep
        // calling this object.
        MainTimeControler.after10MinuteUpdateEvent += update10Min;
        MainTimeControler.forceAfter10MinuteEvent += update10Min;

        GameControllerSecond.OnPlayerStateChange += playerStateChange;


        // Turning the rover off hides the back camera view without forgetting the driver's choice.
        // A click on the rover restores the view only if lastBackCameraState says it was on.
        roverEnabler.OnDisable.AddListener(() => ChangeBackCameraState(false));
        roverEnabler.OnClick.AddListener(() => ChangeBackCameraState(true));
    }

    /// <summary>
    /// The exterior lights under LightsParent are hidden while the player is inside and shown in
    /// any other state.
    /// </summary>
    void playerStateChange()
    {
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
        {
            LightsParent.SetActive(false);
        }
        else
        {
            LightsParent.SetActive(true);
        }
    }

    /// <summary>
    /// Each of the three notification panels is shown for one frame and hidden in the next. This
    /// gives their components their first activation before any notification uses them.
    /// </summary>
    IEnumerator Start()
    {
        mainErrorPanel.SetActive(true);
        unloadPanel.SetActive(true);
        panelProgress.gameObject.SetActive(true);
        yield return null;
        mainErrorPanel.SetActive(false);
        unloadPanel.SetActive(false);
        panelProgress.gameObject.SetActive(false);
        yield return null;
        // If the quest step can be finished, the driver gets the attachTrailer message, which has
        // no buttons; enableAttachHookEmis ends that quest step.
        if (MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.CheckCanSetEnd("5 ConnectKeeper"))
        {
            ShowErrorPanel(ErrorRoverNotification.RoverErrorMsg.attachTrailer);
        }

        // Radar interaction starts disabled and covered by the blocked button. It unlocks now if
        // the feature is learned, or later through OnFeatureUnlocked. The result of
        // FindNecessaryFeature is used without a null check.
        detectorInRoverFeature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<DetectorInRoverFeature>();
        sonarRadarDoOnInteract.enabled = false;
        blockedRadarButton.SetActive(true);
        
        if (detectorInRoverFeature.WasLearned)
        {
            UnlockSonarButton();
        }
        else
        {
            detectorInRoverFeature.OnFeatureUnlocked += UnlockSonarButton;
        }
    }

    /// <summary>
    /// Recounts the side that light id belongs to, chosen by parity, and lights that side's three
    /// bars as a graph. Example: id 3 is odd, so lights 1, 3 and 5 are checked. With 1 and 5 on,
    /// right bars 0 and 1 are active and bar 2 is off.
    /// </summary>
    void calculateLightBars(int id)
    {
        int enabledLights = 0;

        if (id % 2 == 0)
        {
            for (int i = 0; i < 6; i += 2)
            {
                if(lights[i].enabled)
                {
                    enabledLights++;
                }
            }

            if (enabledLights == 3)
            {
                lightEnergyBarsLeft[0].SetActive(true);
                lightEnergyBarsLeft[1].SetActive(true);
                lightEnergyBarsLeft[2].SetActive(true);
            }
            else if (enabledLights == 2)
            {
                lightEnergyBarsLeft[0].SetActive(true);
                lightEnergyBarsLeft[1].SetActive(true);
                lightEnergyBarsLeft[2].SetActive(false);
            }
            else if (enabledLights == 1)
            {
                lightEnergyBarsLeft[0].SetActive(true);
                lightEnergyBarsLeft[1].SetActive(false);
                lightEnergyBarsLeft[2].SetActive(false);
            }
            else
            {
                lightEnergyBarsLeft[0].SetActive(false);
                lightEnergyBarsLeft[1].SetActive(false);
                lightEnergyBarsLeft[2].SetActive(false);
            }
        }
        else
        {
            for (int i = 1; i < 6; i += 2)
            {
                if (lights[i].enabled)
                {
                    enabledLights++;
                }
            }

            if (enabledLights == 3)
            {
                lightEnergyBarsRight[0].SetActive(true);
                lightEnergyBarsRight[1].SetActive(true);
                lightEnergyBarsRight[2].SetActive(true);
            }
            else if (enabledLights == 2)
            {
                lightEnergyBarsRight[0].SetActive(true);
                lightEnergyBarsRight[1].SetActive(true);
                lightEnergyBarsRight[2].SetActive(false);
            }
            else if (enabledLights == 1)
            {
                lightEnergyBarsRight[0].SetActive(true);
                lightEnergyBarsRight[1].SetActive(false);
                lightEnergyBarsRight[2].SetActive(false);
            }
            else
            {
                lightEnergyBarsRight[0].SetActive(false);
                lightEnergyBarsRight[1].SetActive(false);
                lightEnergyBarsRight[2].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Does nothing if the light is already off, so the energy total changes only once per switch.
    /// </summary>
    public void disableLight(int id)
    {
        if (lights[id].enabled)
        {
            lights[id].enabled = false;
            lights[id].lightObj.SetActive(false);
            foreach (GameObject buttonEmis in lights[id].lightButtonsEmis)
            {
                buttonEmis.SetActive(false);
            }
            energyPerHour -= lights[id].energyPerHour;
            // Snaps the total to zero when it is within 0.01 of it. Float remainders from adding
            // and subtracting many rates would otherwise leave a small drain after every light is
            // off.
            if (Mathf.Abs(energyPerHour) <= 0.01f)
            {
                energyPerHour = 0f;
            }
            lights[id].lightText.text = Language.Get(KeyTranslation.Off).ToUpper();
            if (lights[id].material)
            {
                lights[id].material.SetFloat("_Emission", 0f);
            }
            calculateLightBars(id);
        }

    }
    /// <summary>
    /// Refuses while the battery is at or below zero. Otherwise it mirrors disableLight: it turns
    /// the objects and emission on and adds the light's rate to energyPerHour.
    /// </summary>
    public void enableLight(int id)
    {
        if (roverEnabler.batteryController.CurrentBatteryLevel <= 0)
        {
            return;
        }
        if (!lights[id].enabled)
        {
            lights[id].enabled = true;
            lights[id].lightObj.SetActive(true);
            foreach (GameObject buttonEmis in lights[id].lightButtonsEmis)
            {
                buttonEmis.SetActive(true);
            }
            energyPerHour += lights[id].energyPerHour;
            lights[id].lightText.text = Language.Get(KeyTranslation.On).ToUpper();
            if (lights[id].material)
            {
                lights[id].material.SetFloat("_Emission", 10f);
            }
            calculateLightBars(id);
        }

    }

    /// <summary>
    /// With the battery empty, toggling an off light leaves it off, because enableLight returns
    /// early.
    /// </summary>
    public void toogleLight(int id)
    {
        if (lights[id].enabled)
        {
            disableLight(id);
        }
        else
        {
            enableLight(id);
        }
    }

    /// <summary>
    /// The driver's interior light choice, kept apart from whether the objects are lit. Power-save
    /// mode or an empty battery can keep them dark, and disablePowerSafeMode can restore them from
    /// this flag.
    /// </summary>
    bool interiorLightEnabled = false;

    void enableInteriorLightsSub()
    {
        foreach (GameObject obj in iteriorLights)
        {
            obj.SetActive(true);
        }
        interiorLightMaterial.EnableKeyword("_EMISSION");
    }
    void disableInteriorLightsSub()
    {
        foreach (GameObject obj in iteriorLights)
        {
            obj.SetActive(false);
        }
        interiorLightMaterial.DisableKeyword("_EMISSION");
    }

    /// <summary>
    /// Records the choice even when the battery is empty; the objects only come on when charge is
    /// above zero.
    /// </summary>
    public void enableInteriorLights()
    {
        interiorLightEnabled = true;
        if (roverEnabler.batteryController.CurrentBatteryLevel > 0)
        {
            enableInteriorLightsSub();
        }
    }

    public void disableInteriorLights()
    {
        interiorLightEnabled = false;
        disableInteriorLightsSub();
    }

    /// <summary>
    /// Example: howMany 2 with four extensions activates 0 and 1 and deactivates 2 and 3; zero or a
    /// negative count turns all of them off. howMany must not exceed the array length, or the first
    /// loop indexes past it.
    /// </summary>
    public void enableBatteryExt(int howMany)
    {
        int i = 0;
        for (; i < howMany; i++)
        {
            batteryExtensions[i].SetActive(true);
        }
        for (; i < batteryExtensions.Length; i++)
        {
            batteryExtensions[i].SetActive(false);
        }
    }


    /// <summary>
    /// Offset by two: howMany 4 activates entries 0 and 1, and a count of 2 or less activates none.
    /// </summary>
    public void enableOxygenExt(int howMany)
    {
        int i = 0;
        for (; i < howMany - 2; i++)
        {
            oxygenExtensions[i].SetActive(true);
        }
        for (; i < oxygenExtensions.Length; i++)
        {
            oxygenExtensions[i].SetActive(false);
        }
    }
    /// <summary>
    /// Switches every exterior light off through disableLight, which also takes their rates out of
    /// the total, and darkens the interior without clearing interiorLightEnabled. Leaving the mode
    /// restores only the interior; exterior lights stay off until toggled.
    /// </summary>
    public void enablePowerSafeMode()
    {
        powerSafeModeText.text = Language.Get(KeyTranslation.On).ToUpper();
        for (int i = 0; i < lights.Count; i++)
        {
            disableLight(i);
        }
        disableInteriorLightsSub();
    }

    public void disablePowerSafeMode()
    {
        powerSafeModeText.text = Language.Get(KeyTranslation.Off).ToUpper();
        if (interiorLightEnabled)
        {
            enableInteriorLightsSub();
        }
    }

    /// <summary>
    /// Converts hourly rates to a ten-minute share by dividing by six. An energyPerHour of 3 drains
    /// 0.5 per tick, plus one sixth of the crane's hourly use while the crane can be used.
    /// </summary>
    public void update10Min()
    {
        // Exceptions are logged rather than thrown, since an exception from one handler of a
        // multicast event stops the handlers after it from running.
        try
        {
            roverData.CM._roverEnabler.batteryController.UnChargeBattery(energyPerHour / 6 + (CrainManipulation.Instance.CanUse ? Values.ElecSubsValue.ROVER_CRAIN_ENERGY_USE_PER_HOUR / 6f : 0f));
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    /// <summary>
    /// Builds one line with a percentage per substance: water at 30 of 120 shows the translated
    /// name followed by ": 25.0%". The text starts with "|" and each entry appends " | ". Undef and
    /// Power add no text but still add a separator. Any other type throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void ShowStoredValues(Trailer.SemiTruckType tankType, TanksPanel.SubstanceDataToSend[] substances)
    {
        string newText = "|";
        for (int i = 0; i < substances.Length; i++)
        {
            newText += substances[i].substanceType switch
            {
                SubstanceType.Water => $"{Language.Get(KeyTranslation.Water)}: {substances[i].ActualValue / substances[i].MaxValue * 100:F1}%",
                SubstanceType.Oxygen => $"{Language.Get(KeyTranslation.Oxygen)}: {substances[i].ActualValue / substances[i].MaxValue * 100:F1}%",
                SubstanceType.Methane => $"{Language.Get(KeyTranslation.Methane)}: {substances[i].ActualValue / substances[i].MaxValue * 100:F1}%",
                SubstanceType.Undef => "",
                SubstanceType.Power => "",
                _ => throw new ArgumentOutOfRangeException()
            };
            newText += " | ";
        }

        multiTankText.text = newText;
        multiTankText.gameObject.SetActive(true);
    }

    public void HideStoredValues()
    {
        multiTankText.text = "";
        multiTankText.gameObject.SetActive(false);
    }

    /// <summary>
    /// The bar shows the raw fraction, while the trailer image maps it into a band starting at 0.05
    /// whose width depends on the type. Example: Container at 0.5 gives 0.05 + 0.46 = 0.51. Full,
    /// Container reaches 0.97, Tank 1.0, Tank3in1 0.72 and Tipper 0.70. Other types zero the bar
    /// and leave the image fill as it was.
    /// </summary>
    public void fillStorage(Trailer.SemiTruckType type, float procentage)
    {
        semiTruckBar.fillAmount = procentage;
        switch (type)
        {
            case Trailer.SemiTruckType.Container:
                semiTruckImageFill.fillAmount = 0.05f + (procentage * 0.92f);
                break;
            case Trailer.SemiTruckType.Tank:
                semiTruckImageFill.fillAmount = 0.05f + (procentage * 0.95f);
                break;
            case Trailer.SemiTruckType.Tank3in1:
                semiTruckImageFill.fillAmount = 0.05f + (procentage * 0.67f);
                break;
            case Trailer.SemiTruckType.Tipper:
                semiTruckImageFill.fillAmount = 0.05f + (procentage * 0.65f);
                break;
            default:
                semiTruckBar.fillAmount = 0f;
                break;
        }
    }

    public void SetUnloadQuestionPanelActive(bool active)
    {

    }
    public void SetEmergencyUnloadQuestionPanelActive(bool active)
    {

    }

    public void SetUnloadProgressPanelActive(bool active)
    {

    }

    /// <summary>
    /// Picks the trailer picture by shifting both images' texture offsets together, so outline and
    /// fill stay aligned, and relabels every attached-text field. Tank3in1 leaves the multi-tank
    /// text alone, since ShowStoredValues fills it for that type; every other case hides it. Any
    /// type without a case hides both images and zeroes the bar.
    /// </summary>
    public void changeSemiTruck(Trailer.SemiTruckType type)
    {

        switch (type)
        {
            case Trailer.SemiTruckType.Container:
                semiTruckImage.gameObject.SetActive(true);
                semiTruckImageFill.gameObject.SetActive(true);
                HideStoredValues();
                // Offsets are set only when the material has _MainTex; the visibility and label
                // changes apply either way.
                if (semiTruckImage.material.HasProperty("_MainTex"))
                {
                    semiTruckImage.material.SetTextureOffset("_MainTex", new Vector2(0f, 0.68f));
                    semiTruckImageFill.material.SetTextureOffset("_MainTex", new Vector2(0f, 0.68f));
                }
                foreach (var text in semiTruckAttachedText)
                {
                    text.text = Language.Get(KeyTranslation.RVRSemiTruckContainer).ToUpper();
                }
                break;
            case Trailer.SemiTruckType.Tank:
                semiTruckImage.gameObject.SetActive(true);
                semiTruckImageFill.gameObject.SetActive(true);
                HideStoredValues();
                if (semiTruckImage.material.HasProperty("_MainTex"))
                {
                    semiTruckImage.material.SetTextureOffset("_MainTex", new Vector2(0.53f, 0.68f));
                    semiTruckImageFill.material.SetTextureOffset("_MainTex", new Vector2(0.53f, 0.68f));
                }
                foreach (var text in semiTruckAttachedText)
                {
                    text.text = Language.Get(KeyTranslation.RVRSemiTruckTank).ToUpper();
                }
                break;
            case Trailer.SemiTruckType.Tank3in1:
                semiTruckImage.gameObject.SetActive(true);
                semiTruckImageFill.gameObject.SetActive(true);
                if (semiTruckImage.material.HasProperty("_MainTex"))
                {
                    semiTruckImage.material.SetTextureOffset("_MainTex", new Vector2(0.53f, 0.86f));
                    semiTruckImageFill.material.SetTextureOffset("_MainTex", new Vector2(0.53f, 0.86f));
                }
                foreach (var text in semiTruckAttachedText)
                {
                    text.text = Language.Get(KeyTranslation.RVRSemiTruckTank3in1).ToUpper();
                }
                break;
            case Trailer.SemiTruckType.Tipper:
                semiTruckImage.gameObject.SetActive(true);
                semiTruckImageFill.gameObject.SetActive(true);
                HideStoredValues();
                if (semiTruckImage.material.HasProperty("_MainTex"))
                {
                    semiTruckImage.material.SetTextureOffset("_MainTex", new Vector2(0f, 0.86f));
                    semiTruckImageFill.material.SetTextureOffset("_MainTex", new Vector2(0f, 0.86f));
                }
                foreach (var text in semiTruckAttachedText)
                {
                    text.text = Language.Get(KeyTranslation.RVRSemiTruckTipper).ToUpper();
                }
                break;
            default:
                semiTruckBar.fillAmount = 0f;
                semiTruckImage.gameObject.SetActive(false);
                semiTruckImageFill.gameObject.SetActive(false);
                HideStoredValues();
                foreach (var text in semiTruckAttachedText)
                {
                    text.text = Language.Get(KeyTranslation.RVRSemiTruckNone).ToUpper();
                }
                break;
        }
    }

    /// <summary>
    /// The quest step is ended only while it is active, so attaching again later leaves the quest
    /// alone.
    /// </summary>
    public void enableAttachHookEmis()
    {
        attachHookEmis.SetActive(true);
        if (MonoSingleton<QuestController>.Instance && MonoSingleton<QuestController>.Instance.CheckIsActive("5 ConnectKeeper"))
        {
            MonoSingleton<QuestController>.Instance.QuestEnd("5 ConnectKeeper");
        }
    }

    public void disableAttachHookEmis()
    {
        Debug.Log("DISABLE");
        attachHookEmis.SetActive(false);
    }

    /// <summary>
    /// Entering transport mode clears a crane collision error. disableTransportModeEmis raises it
    /// again if the trailer handler reports staying in its enter collider or block-dropping
    /// trigger.
    /// </summary>
    public void enableTransportModeEmis()
    {
        foreach (GameObject obj in transportModeEmis)
        {
            obj.SetActive(true);
        }
        transprtModeActived = true;
        removeNotification(new ErrorRoverNotification(ErrorRoverNotification.RoverErrorMsg.craneCollision));
    }

    public void disableTransportModeEmis()
    {
        foreach (GameObject obj in transportModeEmis)
        {
            obj.SetActive(false);
        }
        transprtModeActived = false;
        if (SemiTrailerHandler != null)
        {
            if (SemiTrailerHandler.StayInEnterCollider || SemiTrailerHandler.StayInBlockDropingTrigger)
            {
                addNotification(new ErrorRoverNotification(ErrorRoverNotification.RoverErrorMsg.craneCollision));
            }
        }
    }

    /// <summary>
    /// Cancel handler added while the crane camera is on. It acts only in third-person camera mode
    /// and while the crane can be used.
    /// </summary>
    public void toogleCraneCameraOnCancel()
    {
        if (GameControllerSecond.cameraTypeToggler.cameraType != CameraTypeToggler.CameraType.TPP) return;
        if (!CrainManipulation.Instance.CanUse)
        {
            return;
        }
        disableCraneCameraForce();
    }

    /// <summary>
    /// Same teardown as the off branch of toogleCraneCamera, but it skips the player state check
    /// and also shows the crosshair again. It does nothing when the crane camera is already off.
    /// </summary>
    public void disableCraneCameraForce()
    {
        if (craneCameraEnabled)
        {
            craneCameraPanel.SetActive(false);
            craneCameraEnabled = false;
            foreach (GameObject obj in disableInCraneCameraMode)
            {
                obj.SetActive(true);
            }
            toogleCameraObject(false);
            rSidePanel.SetActive(true);
            CrainManipulation.Instance.noKeyboardInputEnabled = false;
            MouseLook.Instance.locked = false;
            // Removing the handler matches the add made in addToogleCameraEvent when the view was
            // turned on.
            PlayerInputHandler.OnCancel -= toogleCraneCameraOnCancel;
            disableCrainCameraFrame = true;
            GameControllerSecond.cameraTypeToggler.canScroll = true;
            GameControllerSecond.cameraTypeToggler.ResetFovLerp();
            GameController.Crossair.m_CurrentCrosshair.SetActive(true);

        }
    }

    /// <summary>
    /// Acts only while the player is in the vehicle state, and switches between the crane view and
    /// the normal cab view based on craneCameraEnabled.
    /// </summary>
    public void toogleCraneCamera()
    {
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle)
        {
            return;
        }
        if (craneCameraEnabled)
        {
            craneCameraPanel.SetActive(false);
            craneCameraEnabled = false;
            foreach (GameObject obj in disableInCraneCameraMode)
            {
                obj.SetActive(true);
            }
            toogleCameraObject(false);
            rSidePanel.SetActive(true);
            CrainManipulation.Instance.noKeyboardInputEnabled = false;
            MouseLook.Instance.locked = false;
            PlayerInputHandler.OnCancel -= toogleCraneCameraOnCancel;
            disableCrainCameraFrame = true;
            GameControllerSecond.cameraTypeToggler.canScroll = true;
            GameControllerSecond.cameraTypeToggler.ResetFovLerp();
        }
        else
        {
            // Turning the crane view on locks mouse look, sets the crane's noKeyboardInputEnabled
            // flag, and zeroes the player rotation with a fixed small camera tilt. It also narrows
            // the field of view to 40, blocks scroll zoom, hides the crosshair and subscribes the
            // cancel handler.
            craneCameraPanel.SetActive(true);
            craneCameraEnabled = true;
            foreach (GameObject obj in disableInCraneCameraMode)
            {
                obj.SetActive(false);
            }
            toogleCameraObject(true);
            rSidePanel.SetActive(false);
            CrainManipulation.Instance.noKeyboardInputEnabled = true;
            MouseLook.Instance.locked = true;
            addToogleCameraEvent();
            GameController.LocalPlayer.transform.localRotation = Quaternion.identity;
            MouseLook.Instance.transform.localEulerAngles = new Vector3(-5, -5, 0);
            GameControllerSecond.cameraTypeToggler.canScroll = false;
            GameControllerSecond.cameraTypeToggler.SetFovLerp(40);
            GameController.Crossair.m_CurrentCrosshair.SetActive(false);
        }
    }


    public void addToogleCameraEvent()
    {
        PlayerInputHandler.OnCancel += toogleCraneCameraOnCancel;
    }

    /// <summary>
    /// The back camera panel's active state is the toggle state; the two helpers also record it in
    /// lastBackCameraState.
    /// </summary>
    public void toogleBackCamera()
    {
        if (backCameraPanel.activeSelf)
        {
            DeactivateBackCamera();
        }
        else
        {
            ActivateBackCamera();
        }
    }

    void ActivateBackCamera()
    {
        backCameraPanel.SetActive(true);
        foreach (GameObject go in disableInBackCameraMode)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in enableInBackCameraMode)
        {
            go.SetActive(true);
        }
        frontSidePanel.SetActive(false);
        lastBackCameraState = true;
    }

    public void DeactivateBackCamera()
    {
        backCameraPanel.SetActive(false);
        foreach (GameObject go in disableInBackCameraMode)
        {
            go.SetActive(true);
        }
        foreach (GameObject go in enableInBackCameraMode)
        {
            go.SetActive(false);
        }
        frontSidePanel.SetActive(true);
        lastBackCameraState = false;

    }

    public void toogleCameraObject(bool value)
    {
        foreach (GameObject go in enableInCraneCameraMode)
        {
            go.SetActive(value);
        }
    }

    /// <summary>
    /// The indicator's active state doubles as the lock state. Locking sets every differential to
    /// Locked, and unlocking returns them all to ViscousLSD.
    /// </summary>
    public void toogleDifferntial()
    {
        if (lockDifferential.activeSelf)
        {
            lockDifferential.SetActive(false);
            foreach (var item in vController.powertrain.differentials)
            {
                item.differentialType = PELLANOR.VehiclePhysics2.Powertrain.DifferentialComponent.Type.ViscousLSD;
            }
        }
        else
        {
            lockDifferential.SetActive(true);
            foreach (var item in vController.powertrain.differentials)
            {
                item.differentialType = PELLANOR.VehiclePhysics2.Powertrain.DifferentialComponent.Type.Locked;
            }
        }
    }

    /// <summary>
    /// The button's active state is the toggle state. ToggleScan starts scanning only in the
    /// vehicle state and when no scan is running.
    /// </summary>
    public void ToogleSonarRadar()
    {
        if (sonarRadarButton.activeSelf)
        {
            sonarRadarButton.SetActive(false);
            ToggleScan(false);
        }
        else
        {
            sonarRadarButton.SetActive(true);
            ToggleScan(true);
        }
    }

    /// <summary>
    /// Shows the radar button and lets it be interacted with. Start calls it directly or registers
    /// it for the feature's unlock event.
    /// </summary>
    public void UnlockSonarButton()
    {
        blockedRadarButton.SetActive(false);
        sonarRadarDoOnInteract.enabled = true;
    }

    /// <summary>
    /// Sets the charging entry to current charge over maximum working time, e.g. 30 of 120 gives
    /// 0.25, read as 25%. Does nothing when no charging entry is queued, and redraws only if it is
    /// on top.
    /// </summary>
    public void setChargingPanelValue()
    {
        int index = checkNotification(new ProgressRoverNotification(ProgressRoverNotification.ProgressType.CHARGING));

        if (index >= 0)
        {
            (notificationQueue[index] as ProgressRoverNotification).value = (roverEnabler.batteryController.CurrentBatteryLevel / roverEnabler.batteryController.MaxBatteryWorkingTime);

            if (index == notificationQueue.Count - 1)
            {
                showNotification(index);
            }
        }
    }

    //Funkcje wykorzystywane w trigerach
    public void ShowChargingPanel(bool actived)
    {
        // addNotification shows the new entry with value 0 when it lands on top, so the real value
        // is set and redrawn right after.
        if (actived)
        {
            addNotification(new ProgressRoverNotification(ProgressRoverNotification.ProgressType.CHARGING));
            setChargingPanelValue();

        }
        else
        {
            removeNotification(new ProgressRoverNotification(ProgressRoverNotification.ProgressType.CHARGING));
        }
    }

    public void ShowErrorPanel(ErrorRoverNotification.RoverErrorMsg error)
    {
        addNotification(new ErrorRoverNotification(error));
    }

    /// <summary>
    /// The trailer is stored before the add because showNotification reads it when the prompt lands
    /// on top. Passing null clears it, and the panel then opens without touching the buttons.
    /// </summary>
    public void ShowUnloadPanel(bool isVisible, UnloadRoverNotification.UnloadType unloadType, Trailer _trailer = null)
    {
        mTrailer = _trailer;

        addNotification(new UnloadRoverNotification(unloadType));
    }

    /// <summary>
    /// Example: 1.2 clamps to 1 and removes the entry. 0.4 adds or reuses the entry, stores 0.4 and
    /// redraws it if on top. isDuringUnload follows this call whatever progress type is passed.
    /// </summary>
    public void RefreshUnloadProgressPanel(float percentUnload, ProgressRoverNotification.ProgressType progressType)
    {
        percentUnload = Mathf.Clamp(percentUnload, 0f, 1f);
        if (Mathf.Approximately(percentUnload, 1f))
        {
            removeNotification(new ProgressRoverNotification(progressType));
            isDuringUnload = false;
        }
        else
        {
            isDuringUnload = true;

            addNotification(new ProgressRoverNotification(progressType));

            int index = checkNotification(new ProgressRoverNotification(progressType));

            if (index >= 0)
            {
                (notificationQueue[index] as ProgressRoverNotification).value = percentUnload;

                if (index == notificationQueue.Count - 1)
                {
                    showNotification(index);
                }
            }
        }
    }

    //Funkcje w Unloadzie

    public void ClickButtonConfirm()
    {
        // Confirm, cancel and close all do the same thing: dismiss whatever message is on screen
        // and reveal the next one.
        removeLastNotification();
    }

    public void ClickButtonCancel()
    {
        removeLastNotification();
    }

    public void ClickButtonClose()
    {
        removeLastNotification();
    }

    /// <summary>
    /// A progress entry is added only when the trailer reports that dropping started. Its value
    /// stays 0 until RefreshUnloadProgressPanel updates it.
    /// </summary>
    public void ClickButtonUnload()
    {
        if (mTrailer != null)
        {
            if (mTrailer.DropRocksFromKeeper())
            {
                addNotification(new ProgressRoverNotification(ProgressRoverNotification.ProgressType.UNLOAD));
            }
        }
    }

    public void ClickButtonLoad()
    {
        // The semi-trailer handler is told only after a load started, so SemiTrailerHandler must
        // be set by the time that happens.
        if (OnButtonLoadClicked())
            SemiTrailerHandler.OnLoadButtonClickedFromVehicle();
    }


    /// <summary>
    /// Asks the trailer to start loading and queues a LOAD progress entry on success. It returns
    /// false without a trailer or when the trailer declines.
    /// </summary>
    public bool OnButtonLoadClicked()
    {
        if (mTrailer != null)
        {
            if (mTrailer.DropRocksToKeeper())
            {
                addNotification(new ProgressRoverNotification(ProgressRoverNotification.ProgressType.LOAD));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The gauge fill is speed over limit, with the display multiplier on both sides, so it
    /// cancels: speed 5 under a limit of 20 fills a quarter. The number shown is truncated to an
    /// integer. A vehicle that is not awake shows zero.
    /// </summary>
    void Update()
    {
        if (vController.IsAwake)
        {
            float speed = vController.Speed * PELLANOR.VehiclePhysics2.Vehicle.displaySpeedMultiplier;
            speedText.text = ((int)speed).ToString();
            speedImage.fillAmount = speed / (SpeedLimiterModule.speedLimit * PELLANOR.VehiclePhysics2.Vehicle.displaySpeedMultiplier);
        }
        else
        {
            speedText.text = "0";
            speedImage.fillAmount = 0;
        }
        // Clearing the flag here limits disableCrainCameraFrame to the frame in which the crane
        // view was closed.
        disableCrainCameraFrame = false;
    }

    /// <summary>
    /// Divides the inside and outside alpha of every beam under lights 0 and 1 by three, and
    /// makeBeamBigger multiplies by three. Calls are meant to pair, since two smaller calls leave a
    /// ninth. Every child of those light objects must carry a VolumetricLightBeam.
    /// </summary>
    public void makeBeamSmaller()
    {
        for (int i = 0; i < lights[0].lightObj.transform.childCount; i++)
        {
            VolumetricLightBeam lightBeam = lights[0].lightObj.transform.GetChild(i).GetComponent<VolumetricLightBeam>();
            lightBeam.alphaInside /= 3;
            lightBeam.alphaOutside /= 3;
            lightBeam.UpdateAfterManualPropertyChange();
        }

        for (int i = 0; i < lights[1].lightObj.transform.childCount; i++)
        {
            VolumetricLightBeam lightBeam = lights[1].lightObj.transform.GetChild(i).GetComponent<VolumetricLightBeam>();
            lightBeam.alphaInside /= 3;
            lightBeam.alphaOutside /= 3;
            lightBeam.UpdateAfterManualPropertyChange();
        }
    }
    public void makeBeamBigger()
    {
        for (int i = 0; i < lights[0].lightObj.transform.childCount; i++)
        {
            VolumetricLightBeam lightBeam = lights[0].lightObj.transform.GetChild(i).GetComponent<VolumetricLightBeam>();
            lightBeam.alphaInside *= 3;
            lightBeam.alphaOutside *= 3;
            lightBeam.UpdateAfterManualPropertyChange();
        }

        for (int i = 0; i < lights[1].lightObj.transform.childCount; i++)
        {
            VolumetricLightBeam lightBeam = lights[1].lightObj.transform.GetChild(i).GetComponent<VolumetricLightBeam>();
            lightBeam.alphaInside *= 3;
            lightBeam.alphaOutside *= 3;
            lightBeam.UpdateAfterManualPropertyChange();
        }
    }

    /// <summary>
    /// Chooses one of three screens. A missing board shows the missing panel, an installed broken
    /// board shows the broken panel, and a working board shows the main panels. The screen-off
    /// light is on only for a missing board.
    /// </summary>
    public void OnBoardInitialized(bool isInstaled, bool isBroken)
    {
        turnOffScreenLight.SetActive(!isInstaled && !isBroken);
        if (isInstaled)
        {
            if (isBroken)
            {
                foreach (var item in mainPanels)
                {
                    item.SetActive(false);
                }
                missingBoardPanel.SetActive(false);
                // missingBoardPanel's parent holds both the missing and broken panels, so it is
                // shown whenever either one is and hidden for a working board.
                missingBoardPanel.transform.parent.gameObject.SetActive(true);
                brokenBoardPanel.SetActive(true);
            }
            else
            {
                foreach (var item in mainPanels)
                {
                    item.SetActive(true);
                }
                missingBoardPanel.SetActive(false);
                missingBoardPanel.transform.parent.gameObject.SetActive(false);
                brokenBoardPanel.SetActive(false);
            }
        }
        else
        {
            foreach (var item in mainPanels)
            {
                item.SetActive(false);
            }
            missingBoardPanel.SetActive(true);
            missingBoardPanel.transform.parent.gameObject.SetActive(true);
            brokenBoardPanel.SetActive(false);
        }
    }

    public void setOxygenLevel()
    {
        for (int i = 0; i < oxygenBars.Length; i++)
        {
            oxygenBars[i].fillAmount = roverData.OxygenDevice.getActualStore() / roverData.OxygenDevice.getMaxStore();
        }
    }

    public void toogleRSideErrorPanel(bool value)
    {
        rSideErrorPanel.SetActive(value);
    }
    public void toogleRSideMissingContainerPanel(bool value)
    {
        rSideMissingContainerPanel.SetActive(value);
    }

    /// <summary>
    /// Unlike ActivateBackCamera and DeactivateBackCamera, this leaves lastBackCameraState alone.
    /// Activation returns early unless the driver last had the back view on, while deactivation
    /// always applies.
    /// </summary>
    public void ChangeBackCameraState(bool activate)
    {
        if (activate && !lastBackCameraState)
        {
            return;
        }
        backCameraPanel.SetActive(activate);
        foreach (GameObject go in disableInBackCameraMode)
        {
            go.SetActive(!activate);
        }
        foreach (GameObject go in enableInBackCameraMode)
        {
            go.SetActive(activate);
        }
        frontSidePanel.SetActive(!activate);
    }

    /// <summary>
    /// Undoes Awake's subscriptions to static events and the cancel handler, so none of them keep
    /// calling a destroyed component, and runs DeInit on the active bits.
    /// </summary>
    void OnDestroy()
    {
        roverData.OxygenDevice.storeValue.RemoveChangeListener(setOxygenLevel);
        MainTimeControler.after10MinuteUpdateEvent -= update10Min;
        MainTimeControler.forceAfter10MinuteEvent -= update10Min;

        GameControllerSecond.OnPlayerStateChange -= playerStateChange;


        PlayerInputHandler.OnCancel -= toogleCraneCameraOnCancel;

        roverEnabler.OnDisable.RemoveListener(() => ChangeBackCameraState(false));
        roverEnabler.OnClick.RemoveListener(() => ChangeBackCameraState(true));
        RoverChangeBitController.Instance = GetComponentInChildren<RoverChangeBitController>(true);
        foreach (ChangeRoverBit bit in RoverChangeBitController.Instance.GetComponentsInChildren<ChangeRoverBit>())
        {
            bit.DeInit();
        }

        if (detectorInRoverFeature != null) detectorInRoverFeature.OnFeatureUnlocked -= UnlockSonarButton;
    }


    /// <summary>
    /// Moves every non-null collected object onto the UI layer;
    /// SetWheelColliderIgnoreLayerForUIObjects moves the same objects onto the
    /// wheel-collider-ignore layer.
    /// </summary>
    public void SetUILayerForUIObjects()
    {
        foreach (var item in UIObjects)
        {
            if (item != null)
            {
                item.layer = Values.LayerValue.UI; //UI
            }
        }
    }

    public void SetWheelColliderIgnoreLayerForUIObjects()
    {
        foreach (var item in UIObjects)
        {
            if (item != null)
            {
                item.layer = Values.LayerValue.WHEELS_COLIDER_IGNORE; //WheelColliderIgnore
            }
        }
    }

    /// <summary>
    /// Editor context-menu helper that refills UIObjects with every descendant whose transform
    /// carries no Collider. It includes inactive ones and this object itself.
    /// </summary>
    [ContextMenu("GetUIObjects")]
    public void GetUIObjects()
    {
        List<Transform> colliderTransforms = new List<Transform>();
        foreach (var item in GetComponentsInChildren<Collider>(true))
        {
            colliderTransforms.Add(item.transform);
        }
        UIObjects.Clear();
        foreach (var item in GetComponentsInChildren<Transform>(true))
        {
            if (!colliderTransforms.Contains(item))
            {
                UIObjects.Add(item.gameObject);
            }
        }
    }

    public void ToggleMinerSonarOperatorStencil(bool value)
    {
        MinerSonarOperatorStencil.SetActive(value);
    }

    /// <summary>
    /// Handle of the running scan loop. Non-null means scanning is on, and ToggleScan checks it so
    /// that a second loop is never started.
    /// </summary>
    Coroutine scanCor;
    public void ToggleScan(bool value)
    {
        if (value)
        {
            if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && scanCor == null) scanCor = StartCoroutine(ScanEnumerator());
        }
        else
        {
            if (scanCor != null)
            {
                StopCoroutine(scanCor);
                scanCor = null;
            }
        }
    }

    /// <summary>
    /// Resets the operator once, then scans immediately and every five seconds until ToggleScan
    /// stops the coroutine. The check inside the loop skips scanning once the operator has been
    /// destroyed.
    /// </summary>
    IEnumerator ScanEnumerator()
    {
        minerSonarOperator.ResetAll();
        while (true)
        {
            if (minerSonarOperator) minerSonarOperator.Scan();
            yield return new WaitForSeconds(5);
        }
    }
}
