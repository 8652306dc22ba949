/*
 * Keeps a powered building device in one of three states (activated, deactivated, short of power)
 * and books its day and night power draw on the parent piece's power device. Initialize builds the
 * state objects and wires save, load and device events. After that, ActivateDevice,
 * DeactivateDevice and energy updates go through SwitchState, which exits the old state and enters
 * the new one. Each state subscribes its handlers on entry and drops them on exit, so only the
 * current state reacts. The isUsingPower flag guards every add and remove of usage so the booking
 * stays balanced.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.Events;
namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    /// <summary>
    /// Reports only consumption through IPowerInfo, with generation fixed at zero for day and
    /// night.
    /// </summary>
    public class DevicePowerUsageController : MonoBehaviour, IPowerInfo
    {

        public DevicePowerUsageController()
        {
        }

        /// <summary>
        /// Base for the three state objects. Each holds the owning controller and overrides only
        /// the callbacks it needs; the rest stay no-ops.
        /// </summary>
        abstract class DeviceState
        {
            protected readonly DevicePowerUsageController controller;

            public DeviceState(DevicePowerUsageController controller)
            {
                this.controller = controller;
            }
            public abstract State StateName { get; }

            /// <summary>
            /// Subclasses call this before touching the device, so any event the device raises in
            /// response already reaches this state. The flag is true when the device already
            /// changed by itself; the state then replays its handler instead of driving the device
            /// again.
            /// </summary>
            public virtual void StateEnter(bool stateChangedOutsideController = false)
            {
                controller.currentStateName = StateName;
                controller.parentPiece.powerDevice.valueGainedPer10Min.AddChangeListener(onEnergyUpdate);
                controller.poweredDevice.OnDeviceActivated += onDeviceActivated;
                controller.poweredDevice.OnDeviceDeactivated += onDeviceDeactivated;
            }

            /// <summary>
            /// Must undo exactly what StateEnter subscribed; a missed removal would leave an old
            /// state reacting to energy and device events.
            /// </summary>
            public virtual void StateExit()
            {
                controller.parentPiece.powerDevice.valueGainedPer10Min.RemoveChangeListener(onEnergyUpdate);
                controller.poweredDevice.OnDeviceActivated -= onDeviceActivated;
                controller.poweredDevice.OnDeviceDeactivated -= onDeviceDeactivated;
            }

            public virtual void onEnergyUpdate()
            { }
            public virtual void onDeviceActivated()
            { }

            public virtual void onDeviceDeactivated()
            { }

            /// <summary>
            /// Called from the controller's OnDestroy for the current state only.
            /// </summary>
            public virtual void OnDestroy()
            {
                if (DataManager.Instance.DuringSceneUnloading)
                    return;

                // the controller.parentPiece is sometimes destroyed before this object so we need to check in this if it was not destroyed
                if (controller.parentPiece != null)
                {
                    controller.parentPiece.powerDevice.valueGainedPer10Min.RemoveChangeListener(onEnergyUpdate);
                }

                // in destructor we need to check if poweredDevice is not null because it can be destroyed before this object.
                if (controller.poweredDevice != null)
                {
                    controller.poweredDevice.OnDeviceActivated -= onDeviceActivated;
                    controller.poweredDevice.OnDeviceDeactivated -= onDeviceDeactivated;
                }
            }
        }

        class ActivatedState : DeviceState
        {
            public ActivatedState(DevicePowerUsageController controller) : base(controller)
            {

            }

            public override State StateName { get => State.Activated; }

            /// <summary>
            /// Power use starts in onDeviceActivated. On the normal path that handler is reached
            /// only through the device's activation event after Activate(true).
            /// </summary>
            public override void StateEnter(bool stateChangedOutsideController = false)
            {
                base.StateEnter(stateChangedOutsideController);

                if (stateChangedOutsideController)
                {
                    onDeviceActivated();
                    return;
                }
                controller.poweredDevice.Activate(true);
            }

            /// <summary>
            /// Moves to NotEnoughPowerState as soon as supply is short. The usage stays booked,
            /// because NotEnoughPowerState never calls StopUsingPower.
            /// </summary>
            public override void onEnergyUpdate()
            {
                if (!controller.parentPiece.powerDevice.isEnoughValue())
                {
                    controller.SwitchState(controller.notEnoughPowerState);
                }
            }

            public override void onDeviceActivated()
            {
                controller.StartUsingPower();
                controller.onDeviceActivatedUnityEvent?.Invoke();
            }

            /// <summary>
            /// Releases the booked usage so the parent power device stops counting a destroyed
            /// device.
            /// </summary>
            public override void OnDestroy()
            {
                base.OnDestroy();
                controller.StopUsingPower();
            }
        }

        class DeactivatedState : DeviceState
        {
            public DeactivatedState(DevicePowerUsageController controller) : base(controller)
            {

            }

            public override State StateName { get => State.Deactivated; }

            /// <summary>
            /// As in ActivatedState, the panels and StopUsingPower run in onDeviceDeactivated. It
            /// is reached directly when the device switched off by itself, or otherwise through the
            /// deactivation event after Activate(false).
            /// </summary>
            public override void StateEnter(bool stateChangedOutsideController = false)
            {
                controller.disabledByNotEnoughtEnergy = false;
                base.StateEnter(stateChangedOutsideController);
                if (stateChangedOutsideController)
                {
                    onDeviceDeactivated();
                    return;
                }
                controller.poweredDevice.Activate(false);
            }

            public override void StateExit()
            {
                base.StateExit();
                // Hides the turned-off panel that onDeviceDeactivated showed.
                controller.turnedOffPanel.Setup(false);
            }

            public override void onDeviceDeactivated()
            {
                controller.notEnoughPowerPanel.Setup(false);
                controller.turnedOffPanel.Setup(true);
                // Unlike NotEnoughPowerState, this state really removes the booked usage.
                controller.StopUsingPower();
                controller.onDeviceDeactivatedUnityEvent?.Invoke();
            }
        }

        /// <summary>
        /// The device is switched off here, but its usage stays booked so it still counts as
        /// demand. onEnergyUpdate returns to ActivatedState once isEnoughValue holds again.
        /// </summary>
        class NotEnoughPowerState : DeviceState
        {
            public NotEnoughPowerState(DevicePowerUsageController controller) : base(controller)
            {

            }

            public override State StateName { get => State.NotEnoughPower; }

            public override void StateEnter(bool stateChangedOutsideController = false)
            {
                // Exceptions are logged and not rethrown, so SwitchState still goes on to raise
                // OnStateChanged.
                try
                {
                    controller.disabledByNotEnoughtEnergy = true;
                    base.StateEnter(stateChangedOutsideController);
                    // Set before Activate(false) so the controller's deactivation check,
                    // subscribed earlier in Initialize and therefore run first, does not treat
                    // this switch-off as an outside one and jump to DeactivatedState.
                    // onDeviceDeactivated clears it right after.
                    controller.dontCheckIfDeactivatedFromOutside = true;
                    controller.poweredDevice.Activate(false);

                    // Shows the value from GeHowManyCanGetPerHourNow over GetValuePerHourNow, each
                    // to one decimal, then the translated unit, for example 3.5/8.0.
                    string actualConsumption = controller.parentPiece.powerDevice.getSection().GeHowManyCanGetPerHourNow(out _, out _).ToString("F1") + "/" +
                        controller.parentPiece.powerDevice.getSection().GetValuePerHourNow().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
                    controller.notEnoughPowerPanel.Setup(true, actualConsumption);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception caught: " + e.Message);
                    Debug.LogError("Stack Trace: " + e.StackTrace);
                }
            }

            /// <summary>
            /// Clears the flag and hides the panel whichever state comes next.
            /// </summary>
            public override void StateExit()
            {
                controller.disabledByNotEnoughtEnergy = false;
                base.StateExit();
                controller.notEnoughPowerPanel.Setup(false);}

            public override void onDeviceDeactivated()
            {
                controller.dontCheckIfDeactivatedFromOutside = false;
            }

            /// <summary>
            /// Runs on every change of the power device's value. It returns to ActivatedState when
            /// supply suffices, and otherwise refreshes the panel text in the same format as
            /// StateEnter.
            /// </summary>
            public override void onEnergyUpdate()
            {
                try
                {
                    if (controller.parentPiece.powerDevice.isEnoughValue())
                    {
                        controller.SwitchState(controller.activatedState);
                        return;
                    }
                    string actualConsumption = controller.parentPiece.powerDevice.getSection().GeHowManyCanGetPerHourNow(out _, out _).ToString("F1") + "/" +
                        controller.parentPiece.powerDevice.getSection().GetValuePerHourNow().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
                    controller.notEnoughPowerPanel.Setup(true, actualConsumption);

                }
                catch (Exception e)
                {
                    Debug.LogError("Exception caught: " + e.Message);
                    Debug.LogError("Stack Trace: " + e.StackTrace);
                }
            }

            public override void OnDestroy()
            {
                // This state still has usage booked, so it is released here as in ActivatedState.
                base.OnDestroy();
                controller.StopUsingPower();
            }

        }

        /// <summary>
        /// Consumption per hour reported through IPowerInfo and added to or removed from the parent
        /// power device.
        /// </summary>
        [SerializeField]
        private PowerUsage powerUsage;
        /// <summary>
        /// Starting state for a new piece; onLoad also falls back to it when no saved entry exists.
        /// </summary>
        [SerializeField]
        private bool activatedByDefault = true;
        [Space]
        [SerializeField]
        private InfoPanel turnedOffPanel;
        [SerializeField]
        private InfoPanel notEnoughPowerPanel;
        [Space]
        [SerializeField]
        private UnityEvent onDeviceActivatedUnityEvent;
        [SerializeField]
        private UnityEvent onDeviceDeactivatedUnityEvent;

        /// <summary>
        /// Raised after every completed transition, from SwitchState and from both outside-change
        /// handlers.
        /// </summary>
        public event Action<DevicePowerUsageController,State> OnStateChanged;
        public bool IsActivated { get => poweredDevice != null && poweredDevice.IsActivated; }
        public bool IsUsingPower { get => isUsingPower; }
        public bool ActivatedByDefault { get => activatedByDefault; }
        public bool Initialized { get => initialized; }
        public State CurrentStateName { get => currentStateName; }
        public UltimateSurvival.Building.BuildingPiece Piece { get => piece; }
        public bool DisabledByNotEnoughtEnergy { get => disabledByNotEnoughtEnergy; }

        private DeviceState currentState;
        private ActivatedState activatedState;
        private DeactivatedState deactivatedState;
        private NotEnoughPowerState notEnoughPowerState;
        private BuildStepByStep buildStepByStep;
        private PieceParameters parentPiece;
        private UltimateSurvival.Building.BuildingPiece piece;
        private IPoweredDevice poweredDevice;
        private UltimateSurvival.PieceVitals vitals;
        /// <summary>
        /// Usage that was booked before UpdatePowerUsage changed it, so RecalculateUsedPower can
        /// remove exactly that amount.
        /// </summary>
        private PowerUsage? previousPowerUsage = null;
        private State currentStateName = State.None;
        private State stateOnInitialize = State.None;
        private bool initialized = false;
        /// <summary>
        /// True while powerUsage is added to the parent power device.
        /// </summary>
        private bool isUsingPower = false;
        private bool dontCheckIfActivatedFromOutside = false;
        /// <summary>
        /// True only while NotEnoughPowerState switches the device off itself.
        /// </summary>
        private bool dontCheckIfDeactivatedFromOutside = false;
        private bool disabledByNotEnoughtEnergy = false;


        /// <summary>
        /// Must run before the controller does anything; later calls return early. States are built
        /// first because ActivateDevice and the outside-change handlers need them.
        /// </summary>
        public void Initialize(IPoweredDevice device, UltimateSurvival.PieceVitals pieceVitals)
        {
            if (initialized)
                return;

            activatedState = new ActivatedState(this);
            deactivatedState = new DeactivatedState(this);
            notEnoughPowerState = new NotEnoughPowerState(this);
            previousPowerUsage = null;
            vitals = pieceVitals;
            poweredDevice = device;
            parentPiece = GetComponentInParent<PieceParameters>();
            piece = GetComponent<UltimateSurvival.Building.BuildingPiece>();
            initialized = true;

            DataManager.OnSaveData += onSave;
            // These handlers are subscribed before any state's, so on each device event they run
            // ahead of the current state's handlers.
            poweredDevice.OnDeviceActivated += checkIfDeviceWasActivatedFromOutsideController;
            poweredDevice.OnDeviceDeactivated += checkIfDeviceWasDeactivatedFromOutsideController;
            // While a save is loading, onLoad picks the starting state once buildings are
            // restored, instead of activatedByDefault.
            if (DataManager.isLoadData)
            {
                DataManager.OnLoadDataAfter3xBuildings += onLoad;
            }
            else if (activatedByDefault)
            { // if we are loading a save, we let the stared be handled by onLoad method
                ActivateDevice();
            }
            else
            {
                DeactivateDevice();
            }
        }

        /// <summary>
        /// Syncs the state machine when the device is switched on by something else. Entering with
        /// true makes ActivatedState book power directly instead of calling Activate again. The
        /// state check also skips the event raised by ActivatedState's own Activate(true), because
        /// SwitchState sets currentState before entering.
        /// </summary>
        void checkIfDeviceWasActivatedFromOutsideController()
        {
            if (dontCheckIfActivatedFromOutside)
                return;
            if (currentState == null || currentState.StateName == State.Activated)
                return;

            currentState.StateExit();
            currentState = activatedState;
            currentState.StateEnter(true);
            OnStateChanged?.Invoke(this, currentState.StateName);
        }

        /// <summary>
        /// Mirror of the activation handler. The event from NotEnoughPowerState's own switch-off is
        /// skipped through dontCheckIfDeactivatedFromOutside.
        /// </summary>
        void checkIfDeviceWasDeactivatedFromOutsideController()
        {
            if (dontCheckIfDeactivatedFromOutside)
                return;
            if (currentState == null || currentState.StateName == State.Deactivated)
                return;

            currentState.StateExit();
            currentState = deactivatedState;
            currentState.StateEnter(true);
            OnStateChanged?.Invoke(this, currentState.StateName);
        }

        /// <summary>
        /// Before Initialize with the flag set, only the starting state changes, and Initialize
        /// applies it later. Without the flag, activatedState is still null before Initialize, so
        /// SwitchState does nothing.
        /// </summary>
        public void ActivateDevice(bool overrideDefaultStateIfNotInitialized = false)
        {
            if(!initialized & overrideDefaultStateIfNotInitialized)
            {
                activatedByDefault = true;
                return;
            }
            SwitchState(activatedState);
        }

        public void DeactivateDevice(bool overrideDefaultStateIfNotInitialized = false)
        {
            if (!initialized & overrideDefaultStateIfNotInitialized)
            {
                activatedByDefault = false;
                return;
            }
            SwitchState(deactivatedState);
        }

        /// <summary>
        /// Switching to the current state is ignored, so the exit and enter handlers never run
        /// twice in a row for the same state.
        /// </summary>
        void SwitchState(DeviceState state)
        {
            if (state == null)
                return;

            if (currentState != null)
            {
                if (currentState.StateName == state.StateName)
                    return;
                currentState.StateExit();
            }

            currentState = state;
            currentState.StateEnter(false);
            OnStateChanged?.Invoke(this, currentState.StateName);
        }

        /// <summary>
        /// When nothing is booked (not initialized, no state, or not using power), the values are
        /// only stored and StartUsingPower adds them later. Otherwise old and new values are
        /// swapped on the power device; for example, day usage going from 2 to 3 removes 2 and adds
        /// 3.
        /// </summary>
        public void UpdatePowerUsage(float newDayPowerUsage, float newNightPowerUsage)
        {
            if(!initialized || currentState == null || !isUsingPower)
            {
                powerUsage.Day = newDayPowerUsage;
                powerUsage.Night = newNightPowerUsage;
                return;
            }
            PowerUsage newPowerUsage = new PowerUsage() { Day = newDayPowerUsage, Night = newNightPowerUsage };
            previousPowerUsage = powerUsage;
            powerUsage = newPowerUsage;
            RecalculateUsedPower();
        }



        void RecalculateUsedPower()
        {
            if (previousPowerUsage == null)
                return;
            if(!isUsingPower)
            {
                previousPowerUsage = null;
                return;
            }

            try
            {
                parentPiece.powerDevice.RemovePowerUsedByDevice(previousPowerUsage.Value.Day, previousPowerUsage.Value.Night, false);
                parentPiece.powerDevice.AddPowerUsedByDevice(powerUsage.Day, powerUsage.Night, true);
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
                return;
            }
        }

        /// <summary>
        /// Repeated activations from events and state entries add the usage only once.
        /// </summary>
        void StartUsingPower()
        {
            if (isUsingPower)
                return;
            isUsingPower = true; 
            parentPiece.powerDevice.AddPowerUsedByDevice(powerUsage.Day, powerUsage.Night, true);
        }

        /// <summary>
        /// Removes the current powerUsage, which matches what was added because UpdatePowerUsage
        /// swaps the booking whenever the values change while in use.
        /// </summary>
        void StopUsingPower()
        {
            if (!isUsingPower)
                return;

            isUsingPower = false;

            parentPiece.powerDevice.RemovePowerUsedByDevice(powerUsage.Day, powerUsage.Night, true);
        }

        /// <summary>
        /// Writes one entry per building piece, keyed by its ID, with the state and current usage.
        /// </summary>
        void onSave()
        {
            if (!initialized)
                return;
            ES2.Save(new DevicePowerUsageControllerES2(this, poweredDevice), string.Format("BuildingSpecificData?tag=DevicePowerUsageController{0}", vitals.BuildingPiece.ID));
        }

        /// <summary>
        /// With no saved entry for this piece, saves of version 25 or lower mark power as in use,
        /// and then the default state is applied.
        /// </summary>
        void onLoad()
        {
            if (!ES2.Exists(string.Format("BuildingSpecificData?tag=DevicePowerUsageController{0}", vitals.BuildingPiece.ID)))
            { // save from older version
                int? saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;
                if (saveVersion != null)
                {
                    if (saveVersion <= 25) // patch027
                    {
                        isUsingPower = true;
                    }
                }

                if (activatedByDefault)
                {
                    ActivateDevice();
                }
                else
                {
                    DeactivateDevice();
                }

                return;
            }
            DevicePowerUsageControllerES2 rawData = ES2.Load<DevicePowerUsageControllerES2>(string.Format("BuildingSpecificData?tag=DevicePowerUsageController{0}", vitals.BuildingPiece.ID));

            // The saved usage replaces the serialized values.
            powerUsage = new PowerUsage() { Day = rawData.dayPowerUsage, Night = rawData.nightPowerUsage };

            // Activated and NotEnoughPower both restart through ActivateDevice. A short supply
            // drops back to NotEnoughPowerState on the next energy update. Setting isUsingPower
            // first makes StartUsingPower skip the add, so the restored usage counts as already
            // booked.
            if (rawData.isActivated || rawData.waitsForEnoughPower)
            {
                isUsingPower = true;
                ActivateDevice();
            }
            else
            {
                DeactivateDevice();
            }
        }



        /// <summary>
        /// Both fields are optional. The text changes only when a label and new text are both
        /// given, so Setup(false) keeps the old text.
        /// </summary>
        [System.Serializable]
        private struct InfoPanel
        {
            [SerializeField]
            private GameObject panel;
            [SerializeField]
            private TextMeshProUGUI text;

            public void Setup(bool activate, string panelText = null)
            {
                if (panel != null)
                {
                    panel.gameObject.SetActive(activate);
                }
                if (text != null && panelText != null)
                {
                    text.text = panelText;
                }
            }
        }

        [System.Serializable]
        private struct PowerUsage
        {
            public float Day;
            public float Night;
        }

        public enum State
        {
            /// <summary>
            /// Holds only until the first state is entered.
            /// </summary>
            None,
            Activated,
            Deactivated,
            NotEnoughPower
        }

        #region pripojenie na elektriku
        public float ElectricityUsedPerHourDay => powerUsage.Day;
        public float ElectricityGeneratedPerHourDay => 0;
        public float ElectricityUsedPerHourNight => powerUsage.Night;
        public float ElectricityGeneratedPerHourNight => 0;
        #endregion

        /// <summary>
        /// During scene unload only the static save and load subscriptions are removed, and state
        /// and device cleanup is skipped.
        /// </summary>
        private void OnDestroy()
        {
            if (!initialized)
                return;

            if (!DataManager.Instance.DuringSceneUnloading)
            {
                if (currentState != null)
                {
                    currentState.OnDestroy();
                }

                if (poweredDevice != null)
                {
                    poweredDevice.OnDeviceActivated -= checkIfDeviceWasActivatedFromOutsideController;
                    poweredDevice.OnDeviceDeactivated -= checkIfDeviceWasDeactivatedFromOutsideController;
                }
            }

            DataManager.OnSaveData -= onSave;
            // Removing onLoad does nothing when it was never added, which is the case outside
            // loading.
            DataManager.OnLoadDataAfter3xBuildings -= onLoad;
        }
    }
}
