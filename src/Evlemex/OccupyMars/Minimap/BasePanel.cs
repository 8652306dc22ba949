/*
 * Shows the base map on the tablet and chooses which base status layer the building info panel
 * displays: energy, oxygen, pressure, radiation, structure or water. It also opens a building's
 * remote-control panel. Enable and Disable raise the map events, switch the map object on or off
 * and restore the highlighted status button. Selecting a building in setMapDetailedInfo opens the
 * info panel. Once the radio base control feature is learned and the building lies within the
 * player's remote range, it also sets up the fuse panel and the remote button. Range results are
 * cached on the GameControllerSecond singleton and rebuilt only when its flags ask for it.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.RemoteControlling;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Minimap
{
    public class BasePanel : ChangePanel
    {
        [SerializeField]
        protected BaseMap baseMap;
        public BaseMap BaseMap { get { return baseMap; } }

        [SerializeField]
        private ButtonKeepSelectedStatus buttonKeepSelectedStatus;

        [SerializeField]
        private BuildingInfoPanel buildingInfoPanel;
        [SerializeField]
        private BuildingFusePanel buildingFusePanel;

        [SerializeField]
        private List<BaseStatusButtonPair> baseStatusButtonPair = new List<BaseStatusButtonPair>();

        [SerializeField]
        private ChangePanelGroup tabletChangePanelGroup;

        public delegate void MapEvent();
        public event MapEvent OnMapLoaded;
        public event MapEvent OnMapUnloaded;
        public delegate void OnMapStatusChange(bool status);
        public event OnMapStatusChange OnStatusChange;
        public delegate void OnOpen(PieceVitals vitals);
        /// <summary>
        /// Static, so every BasePanel instance shares it: subscribers receive the vitals each time
        /// any panel opens building info.
        /// </summary>
        public static event OnOpen OnOpenEvent;

        [SerializeField]
        private RectTransform remotePanelsParent;
        /// <summary>
        /// Written by StartRemotePanel and read by StopUseRemotePanel, so a stop only makes sense
        /// after a start.
        /// </summary>
        private ChangePanelGroup.GroupElement lastGroupBeforeRemotePanel;

        [SerializeField]
        private GameObject reconnectText;

        private RadioBaseControllFeature radioBaseControllFeature;
        /// <summary>
        /// Passed by ref to CheckIsInRemoteRange and reused from one check to the next.
        /// </summary>
        private List<IRemoteRange> targetVitalsNeighbors = new List<IRemoteRange>();
        /// <summary>
        /// Stays true until the radio base control feature is learned. While it is true,
        /// setMapDetailedInfo skips the range check, the fuse panel and the remote button.
        /// </summary>
        private bool blockRemoteUse = true;

        public List<BaseStatusButtonPair> mapSection
        {
            get
            {
                return baseStatusButtonPair;
            }
        }

        public BuildingInfoPanel BuildingInfoPanel
        {
            get 
            { 
                return buildingInfoPanel; 
            }
        }

        public Coroutine GetInfoPanelCor()
        {
            return infoPanelCor;
        }

        public BuildingFusePanel BuildingFusePanel
        {
            get
            {
                return buildingFusePanel;
            }
        }

        public void Start()
        {
            // If the feature is already learned, remote use is unlocked at once and no handler is
            // attached. Otherwise the unlock waits for the feature's unlock event, which OnDestroy
            // detaches.
            radioBaseControllFeature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<RadioBaseControllFeature>();
            if (radioBaseControllFeature.WasLearned)
            {
                UnlockRemoteUse();
                return;
            }

            radioBaseControllFeature.OnFeatureUnlocked += UnlockRemoteUse;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // The field is only set in Start, so it can still be null if the object is destroyed
            // before Start runs.
            if (radioBaseControllFeature != null)
            {
                radioBaseControllFeature.OnFeatureUnlocked -= UnlockRemoteUse;
            }
        }

        private void UnlockRemoteUse()
        {
            blockRemoteUse = false;
        }

        /// <summary>
        /// Handed to RemoteUse as a callback for panels under a PowerContainer. It marks the cached
        /// range data as stale, so the next range check re-validates it.
        /// </summary>
        private void SetTruePlayerRemoteRangeObjectsIdCheckIsNeedRegenerate()
        {
            MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdCheckIsNeedRegenerate = true;
        }

        /// <summary>
        /// Handles three cases before testing the building's position. On the first use, the id
        /// list is built from the local player's position and both flags are settled. When the
        /// regenerate flag is set, the controller is asked whether the cached connection lists are
        /// still valid; the list is rebuilt only if they are not, and the flag is cleared either
        /// way. Otherwise the cached ids are reused as they are.
        /// </summary>
        private bool CheckIsVitalsInRemoteRange(PieceVitals vitals)
        {
            if (!MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdGenerated)
            {
                MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeObjectsId.Clear();
                MonoSingleton<GameControllerSecond>.Instance.RemoteRangeController.GetRemoteRangeObjectConnectionList(GameController.LocalPlayer.transform.position, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeConnectionObjects, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeConnectionObjectsConditionNotPassed, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeObjectsId, true);

                MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdGenerated = true;
                MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdCheckIsNeedRegenerate = false;
            }
            else if (MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdCheckIsNeedRegenerate)
            {
                if (!MonoSingleton<GameControllerSecond>.Instance.RemoteRangeController.CheckRemoteRangeObjectsIdNotNeedsRegenerate(MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeConnectionObjects, MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeConnectionObjectsConditionNotPassed))
                {
                    MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeObjectsId.Clear();
                    MonoSingleton<GameControllerSecond>.Instance.RemoteRangeController.GetRemoteRangeObjectConnectionList(GameController.LocalPlayer.transform.position, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeConnectionObjects, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeConnectionObjectsConditionNotPassed, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeObjectsId, true);

                    MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdGenerated = true;
                }

                MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdCheckIsNeedRegenerate = false;
            }

            IRemoteRange _vitalsInRange;
            // The neighbour found in range is discarded; only the yes/no answer is returned.
            return MonoSingleton<GameControllerSecond>.Instance.RemoteRangeController.CheckIsInRemoteRange(vitals.transform.position, ref targetVitalsNeighbors, MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeObjectsId, out _vitalsInRange, true);
        }

        public void hideDetailedInfo()
        {
            buildingInfoPanel.HidePanel();
            buildingFusePanel.HidePanel();
        }

        /// <summary>
        /// Nothing happens unless the vitals accept this panel. The steps then run in order: open
        /// the info panel, set the name and icon, raise OnOpenEvent, and finally handle the remote
        /// parts. When remote use is blocked or the building is out of range, neither
        /// ShowRemoteButton nor HideRemoteButton is called, so the button keeps its previous state.
        /// </summary>
        public void setMapDetailedInfo(PieceVitals vitals)
        {
            if (vitals.setMapDetailedInfo(this))
            {
                buildingInfoPanel.Open();
                buildingInfoPanel.SetBuildingNameIcon(vitals);

                if (OnOpenEvent != null)
                {
                    OnOpenEvent(vitals);
                }

                if (!blockRemoteUse && CheckIsVitalsInRemoteRange(vitals))
                {
                    if (buildingFusePanel.Init(vitals, this))
                    {
                        buildingFusePanel.Open();
                    }
                    else if (IsSelectableQueueElementExist(this.BuildingFusePanel))
                    {
                        hideDetailedInfo();
                    }

                    // The Monitor2 is tested through Unity's object-to-bool conversion. The button
                    // appears only when such a panel exists and the building piece is fully built.
                    if (vitals.GetRemotePanel() && (vitals.BuildingPiece.State == UltimateSurvival.Building.PieceState.Builded))
                    {
                        buildingInfoPanel.ShowRemoteButton();
                    }
                    else
                    {
                        buildingInfoPanel.HideRemoteButton();
                    }
                }
            }
        }

        public void StartRemotePanelFromBtn()
        {
            // Acts on the building the map is currently inspecting, and goes through the delayed
            // coroutine rather than opening the panel directly.
            StartUseRemotePanel(baseMap.AcutalVitalsToInspect.GetRemotePanel());
        }

        /// <summary>
        /// Finds the list position of the current status. If no entry matches, the position stays
        /// 0, so the next one picked is 1. Example: with 4 entries and the current status at 3, the
        /// result wraps to 0.
        /// </summary>
        public void ChangeActualBaseStatusRight()
        {
            int _actualIndex = 0;
            for (int i = 0; i < baseStatusButtonPair.Count; i++)
            {
                if (baseStatusButtonPair[i].BaseStatus == MonoSingleton<GameControllerSecond>.Instance.ActualBaseStatus1)
                {
                    _actualIndex = i;
                    break;
                }
            }

            if (_actualIndex == baseStatusButtonPair.Count - 1)
            {
                _actualIndex = 0;
            }
            else
            {
                _actualIndex++;
            }

            // The pair's button must carry a BasePanelButton component, because its status field
            // drives the change.
            changeActualBaseStatus(baseStatusButtonPair[_actualIndex].Button.GetComponent<BasePanelButton>());
        }

        /// <summary>
        /// Mirror of the right step: from position 0, or when no entry matches, it wraps to the
        /// last entry. Example: with 4 entries, 0 becomes 3.
        /// </summary>
        public void ChangeActualBaseStatusLeft()
        {
            int _actualIndex = 0;
            for (int i = 0; i < baseStatusButtonPair.Count; i++)
            {
                if (baseStatusButtonPair[i].BaseStatus == MonoSingleton<GameControllerSecond>.Instance.ActualBaseStatus1)
                {
                    _actualIndex = i;
                    break;
                }
            }

            if (_actualIndex == 0)
            {
                _actualIndex = baseStatusButtonPair.Count - 1;
            }
            else
            {
                _actualIndex--;
            }

            changeActualBaseStatus(baseStatusButtonPair[_actualIndex].Button.GetComponent<BasePanelButton>());
        }

        /// <summary>
        /// Sends the status to the singleton, switches off all six info sub-panels, then switches
        /// on the one that matches. A status outside the six cases leaves all of them off.
        /// </summary>
        public void changeActualBaseStatus(BasePanelButton button)
        {
            GameControllerSecond.ActualBaseStatus _actualBaseStatus = button.status;
            MonoSingleton<GameControllerSecond>.Instance.chagneActualBaseStatus(_actualBaseStatus);

            buildingInfoPanel.SetActiveElectricityPanel(false);
            buildingInfoPanel.SetActiveHPPanel(false);
            buildingInfoPanel.SetActiveOxygenPanel(false);
            buildingInfoPanel.SetActivePressurePanel(false);
            buildingInfoPanel.SetActiveRadiationPanel(false);
            buildingInfoPanel.SetActiveWaterMethanePanel(false);

            switch (_actualBaseStatus)
            {
                case GameControllerSecond.ActualBaseStatus.Energy:
                    buildingInfoPanel.SetActiveElectricityPanel(true);
                    break;
                case GameControllerSecond.ActualBaseStatus.Oxygen:
                    buildingInfoPanel.SetActiveOxygenPanel(true);
                    break;
                case GameControllerSecond.ActualBaseStatus.Pressure:
                    buildingInfoPanel.SetActivePressurePanel(true);
                    break;
                case GameControllerSecond.ActualBaseStatus.Radiation:
                    buildingInfoPanel.SetActiveRadiationPanel(true);
                    break;
                case GameControllerSecond.ActualBaseStatus.Structure:
                    buildingInfoPanel.SetActiveHPPanel(true);
                    break;
                case GameControllerSecond.ActualBaseStatus.Water:
                    buildingInfoPanel.SetActiveWaterMethanePanel(true);
                    break;
            }

            buttonKeepSelectedStatus.ChangeToSelected(button.GetComponent<Button>());
        }

        /// <summary>
        /// The map events fire before the map object is activated and before base.Enable. The
        /// stored status is sent to the singleton again, and the first button whose status matches
        /// is highlighted. The info sub-panels are not touched here.
        /// </summary>
        public override void Enable(bool asMaster)
        {
            if (OnMapLoaded != null) { OnMapLoaded(); } 
            if (OnStatusChange != null) { OnStatusChange(true); }

            buttonKeepSelectedStatus.DeselectAll();

            baseMap.gameObject.SetActive(true);
            base.Enable(asMaster);

            MonoSingleton<GameControllerSecond>.Instance.chagneActualBaseStatus(MonoSingleton<GameControllerSecond>.Instance.ActualBaseStatus1);

            foreach (BaseStatusButtonPair item in baseStatusButtonPair)
            {
                if (item.BaseStatus == MonoSingleton<GameControllerSecond>.Instance.ActualBaseStatus1)
                {
                    buttonKeepSelectedStatus.ChangeToSelected(item.Button);
                    break;
                }
            }
        }

        /// <summary>
        /// Stops a pending remote-open delay, so the remote panel cannot open after this panel is
        /// disabled. It also hides the reconnect text that the coroutine may have left showing.
        /// </summary>
        public override void Disable(bool asMaster)
        {
            if (OnMapUnloaded != null) { OnMapUnloaded(); }
            if (OnStatusChange != null) { OnStatusChange(false); }

            base.Disable(asMaster);
            baseMap.gameObject.SetActive(false);

            if (startuseRemote != null)
            {
                StopCoroutine(startuseRemote);
                reconnectText.SetActive(false);
                startuseRemote = null;
            }
        }

        /// <summary>
        /// Load errors are logged and swallowed, so a failing map does not stop the caller.
        /// </summary>
        public void OnLoad()
        {
            try
            {
                baseMap.OnLoad();
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Exception caught: {ex.Message}");
                Debug.LogError($"Stack Trace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Same handling as OnLoad: save errors are logged rather than thrown.
        /// </summary>
        public void OnSave()
        {
            try
            {
                baseMap.OnSave();
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Exception caught: {ex.Message}");
                Debug.LogError($"Stack Trace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Offers the scroll to the selectable queue from its last element backwards. The first
        /// element that returns true consumes it; only if none does, the map receives it.
        /// </summary>
        public override void OnScrollVertical(float value)
        {
            if (!InputEnabled) { return; }

            for (int i = selectableQueue.Count - 1; i >= 0; i--)
            {
                if (selectableQueue[i].OnScrollVertical(value))
                {
                    return;
                }
            }

            baseMap.OnScrollVertical(value);
        }

        private Coroutine startuseRemote;
        public void StartUseRemotePanel(Monitor2 remotePanel)
        {
            // Only the latest coroutine handle is kept, and that handle is what Disable stops.
            startuseRemote = StartCoroutine(startUseRemotePanelCoroutine(remotePanel));
        }

        private IEnumerator startUseRemotePanelCoroutine(Monitor2 remotePanel)
        {
            reconnectText.SetActive(true);

            // Real-time wait, so the one-second delay ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(1f);

            reconnectText.SetActive(false);

            StartRemotePanel(remotePanel);
        }

        /// <summary>
        /// The current tablet group is recorded before the remote group is enabled, so
        /// StopUseRemotePanel can return to it.
        /// </summary>
        public void StartRemotePanel(Monitor2 remotePanel)
        {
            lastGroupBeforeRemotePanel = tabletChangePanelGroup.GetLastGroup();

            if (remotePanel.GetComponentInParent<PowerContainer>())
            {
                remotePanel.RemoteUse(remotePanelsParent, this, SetTruePlayerRemoteRangeObjectsIdCheckIsNeedRegenerate);
            }
            else
            {
                remotePanel.RemoteUse(remotePanelsParent, this, null);
            }
            ChangePanelGroup.GroupElement remotePanelGroup = remotePanel.GetRemoteGroup();
            tabletChangePanelGroup.EnableGroupNotInList(remotePanelGroup);
        }

        public void StopUseRemotePanel()
        {
            tabletChangePanelGroup.EnableGroup(lastGroupBeforeRemotePanel.Name);
            // Re-applies the detail view for the inspected building, so the fuse panel and remote
            // button reflect its current state.
            setMapDetailedInfo(baseMap.AcutalVitalsToInspect);
        }

        private bool isFromVehiclePanel = false;
        public bool IsFromVehiclePanel { get => isFromVehiclePanel; set => isFromVehiclePanel = value; }
        /// <summary>
        /// Returns to the Vehicles group when the map was opened from the vehicle panel, and to
        /// Idle otherwise. The flag is then reset, so it applies to one cancel only.
        /// </summary>
        public void OnCancelMapPanel()
        {
            if (isFromVehiclePanel)
            {
                tabletChangePanelGroup.EnableGroup("Vehicles");
            }
            else
            {
                tabletChangePanelGroup.EnableGroup("Idle");
            }

            isFromVehiclePanel = false;
        }

        /// <summary>
        /// Inspector-set pairing of a status and its button. It is used to find the button that
        /// matches a status and to define the order for cycling.
        /// </summary>
        [System.Serializable]
        public class BaseStatusButtonPair
        {
            [SerializeField]
            private GameControllerSecond.ActualBaseStatus baseStatus;
            [SerializeField]
            private Button button;

            public GameControllerSecond.ActualBaseStatus BaseStatus
            {
                get
                {
                    return baseStatus;
                }
            }

            public Button Button
            {
                get
                {
                    return button;
                }
            }
        }
    }
}
