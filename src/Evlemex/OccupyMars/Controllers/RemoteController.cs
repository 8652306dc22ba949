/*
 * Lets the player pick one of the devices offered by the required VehiclesControllerHandler and
 * operate it from a distance while this tool is equipped. While idle, Update turns scroll input
 * into device or mode changes on the handler. Pressing interact resolves the selected device's
 * IUsable and IDrivable components, connects it, swaps the device preview for the output stream
 * and starts a coroutine whose handle doubles as the connected flag. While connected, Update
 * drives the device every frame and mirrors its joysticks onto the animator, and a separate
 * coroutine wears the tool down once a second while it is enabled.
 */
using System.Collections;
using RemoteControllerKeys = Evlemex.OccupyMars.Controllers.Additional.Constants.Animation.RemoteControllerKeys;
using Evlemex.OccupyMars.Controllers.Additional.Properties;
using Evlemex.OccupyMars.Controllers.Devices;
using Evlemex.OccupyMars.Controllers.Devices.Data;
using Evlemex.OccupyMars.Controllers.Handlers;
using Evlemex.OccupyMars.Controllers.Handlers.Data;
using Evlemex.OccupyMars.Player;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Controllers
{
    /// <summary>
    /// Управление RemoteController с характеристиками, которые меняется от игрока.
    /// Позволяет использовать устройство на расстоянии. 
    /// </summary>
    [RequireComponent(typeof(VehiclesControllerHandler))]
    public class RemoteController : FPTool, IPlayerIKAligner, IHandlerUser, IPivot
    {
        #region Constants

        /// <summary>
        /// Seconds between checks of ShouldEndUse in DeviceConnectednessRoutine; with 2, a device
        /// that should end just after a check is noticed up to 2 seconds later.
        /// </summary>
        private static readonly float CONNECTEDNESS_PERIOD = 2f;

        #endregion
        
        /// <summary>
        /// There is no separate flag: the device counts as connected exactly while the
        /// connectedness coroutine handle is set, and that handle is cleared by
        /// StopDeviceConnectedness or by the routine itself before it disconnects.
        /// </summary>
        private bool DeviceConnected => deviceConnectednessCoroutine != null;
        
        [Header("Dependencies")]
        [SerializeField] private VehiclesControllerHandler deviceHandler;
        [SerializeField] private FPManager FPManager;
        [SerializeField] private FPObject FPObject;

        [Header("Activator")]
        [SerializeField] private GameObject model;
        [Header("Belt")]
        [SerializeField] private Animator RCAnimator;
        [SerializeField] private RawImage outputStream;
        public float UsageDistanceSqr { get; set; }
        public float UsageMaxDistanceToFreeUseSqr { get; set; }
        public RawImage OutputStream => outputStream;
        public bool InMove { get; set; }
        public Animator Animator => RCAnimator;
        /// <summary>
        /// Both pivot properties read the transform cached in Awake, so they only hold once Awake
        /// has run.
        /// </summary>
        public Vector3 Position => pivot.position;
        public Vector3 Rotation => pivot.rotation.eulerAngles;
        
        private Coroutine deviceConnectednessCoroutine;
        private IDrivable drivableDevice;
        private IUsable activeDevice;

        private Transform pivot;
        
        private Coroutine durabilityCor;
        
        #region Monobehavior

        protected override void Awake()
        {
            base.Awake();
            pivot = transform;
        }

        protected override void OnEnable()
        {
            // The durability drain starts only for a usable tool and only if none is already
            // running, so enabling again does not stack a second coroutine.
            if (toolDurability != null && !toolDurability.ToolUnusable && durabilityCor == null)
            {
                durabilityCor = StartCoroutine(DurabilityHoldCor(Values.ToolDurabilityValues.REMOTE_CONTROLLER_DURABILITY_MULTIPLIER));
            }
            
            base.OnEnable();

            // The handler's generated remote range connection is reset each time the tool is
            // enabled, before hand IK is attached and the model is shown.
            deviceHandler.ResetGeneratedRemoteRangeDeviceConnection();
            
            Attach();
            
            model.SetActive(true);
            GameController.LocalPlayer.EquippedItem.AddChangeListener(OnChangeEquippedItem);
            // Cancel input reaches OnEndUsage only while the tool is enabled; OnDisable removes
            // both subscriptions again.
            PlayerInputHandler.OnCancel += OnEndUsage;
        }

        protected override void OnDisable()
        {
            // Stopping the drain and clearing its handle here lets OnEnable start a fresh one,
            // since it checks that durabilityCor is null.
            if (toolDurability != null && durabilityCor != null)
            {
                StopCoroutine(durabilityCor);
                durabilityCor = null;
            }

            base.OnDisable();
            
            model.SetActive(false);
            
            Detach();
            
            GameController.LocalPlayer.EquippedItem.RemoveChangeListener(OnChangeEquippedItem);
            PlayerInputHandler.OnCancel -= OnEndUsage;
            GameControllerSecond.cameraTypeToggler.ResetFovLerp();
            
            // A device still connected when the tool is put away is terminated rather than
            // disconnected, and the hotbar cancel event blocked at connect time is released
            // afterwards.
            if (DeviceConnected)
            {
                activeDevice.Terminate();
            }
            
            Hotbar.DisableCancelEvent(false);
        }
        
        private void Update()
        {
            
            // An unusable tool ignores all input, including a connected device, which then
            // receives no Use calls while the tool stays unusable.
            if (toolDurability != null && toolDurability.ToolUnusable)
            {
                return;
            }

            // Idle branch: holding the special modifier while scrolling cycles modes, otherwise
            // scrolling cycles devices; a scroll value of exactly zero changes nothing.
            if (deviceHandler.InteractionAllowed && !DeviceConnected)
            {
                if (GameControllerSecond.RewiredInput.inputVarDefault.special)
                {
                    if (GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll > 0f)
                    {
                        deviceHandler.NextMode();
                    }
                    else if(GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll < 0f)
                    {
                        deviceHandler.PreviousMode();
                    }
                }
                else
                {
                    if (GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll > 0f)
                    {
                        deviceHandler.NextDevice();
                    }
                    else if(GameControllerSecond.RewiredInput.inputVarDefault.mouseScroll < 0f)
                    {
                        deviceHandler.PreviousDevice();
                    }
                }

                // The device is resolved and checked before any view or handler state changes, so
                // a missing or unusable device returns with the preview and interaction left as
                // they were.
                if (GameControllerSecond.RewiredInput.inputVarDefault.interactDown)
                {
                    SelectDevice();

                    if (activeDevice == null || !activeDevice.CanBeUsed())
                    {
                        return;
                    }
                    
                    // From here the tool enters the connected state: hotbar cancel is blocked, the
                    // device preview is replaced by the output stream, handler interaction is
                    // locked and the device is connected with this controller passed in.
                    Hotbar.DisableCancelEvent(true);
                    
                    deviceHandler.RenderObject.SetActive(false);
                    outputStream.gameObject.SetActive(true);

                    deviceHandler.InteractionAllowed = false;
                    
                    activeDevice.Connect(this);

                    InMove = true;
                    // The id list is cleared and the singleton's remote range lists are then
                    // refilled from the player's position at the moment of connecting.
                    MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeObjectsId.Clear();
                    MonoSingleton<GameControllerSecond>.Instance.RemoteRangeController.GetRemoteRangeObjectConnectionList(GameController.LocalPlayer.transform.position, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeConnectionObjects, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeConnectionObjectsConditionNotPassed, ref MonoSingleton<GameControllerSecond>.Instance.playerRemoteRangeObjectsId, true);   
                    // Assigning the handle is what makes DeviceConnected true, so on later frames
                    // Update takes the connected branch.
                    deviceConnectednessCoroutine = StartCoroutine(DeviceConnectednessRoutine());
                }
            }
            else if(DeviceConnected)
            {
                // Connected branch: Use runs once per frame; joystick and button values are copied
                // to the animator only for devices not used in Self mode that also expose
                // IDrivable.
                activeDevice.Use();

                if (activeDevice.UsageMethod != UseMethod.Self && drivableDevice != null)
                {
                    Animator.SetFloat(RemoteControllerKeys.JOY_RIGHT_AXIS_X, drivableDevice.RightJoy.x);
                    Animator.SetFloat(RemoteControllerKeys.JOY_RIGHT_AXIS_Y, drivableDevice.RightJoy.y);
                    Animator.SetFloat(RemoteControllerKeys.JOY_LEFT_AXIS_X, drivableDevice.LeftJoy.x);
                    Animator.SetFloat(RemoteControllerKeys.JOY_LEFT_AXIS_Y, drivableDevice.LeftJoy.y);
                    
                    Animator.SetInteger(RemoteControllerKeys.RIGHT_BUTTON, drivableDevice.RightButton);
                    Animator.SetInteger(RemoteControllerKeys.LEFT_BUTTON, drivableDevice.LeftButton);
                }
            }
        }
        #endregion

        /// <summary>
        /// Applies the given durability damage once per second while the tool is usable, the first
        /// hit landing one second after start; clearing durabilityCor at the end lets OnEnable
        /// start a new drain later.
        /// </summary>
        IEnumerator DurabilityHoldCor(float damage)
        {
            while (!toolDurability.ToolUnusable)
            {
                yield return new WaitForSeconds(1f);
                toolDurability.ManageToolDurability(damage);
            }

            durabilityCor = null;
        }

        /// <summary>
        /// Looks up both interfaces on the handler's selected device; an absent device sets both to
        /// null, and a device lacking one component gets null for that one. The field of view is
        /// set to 60 on every call.
        /// </summary>
        private void SelectDevice()
        {
            ControllerDevice device = deviceHandler.SelectedDevice;
            activeDevice = !device ? null : device.GetComponent<IUsable>();
            drivableDevice = !device ? null : device.GetComponent<IDrivable>();
            GameControllerSecond.cameraTypeToggler.SetFovLerp(60);
        }
        
        /// <summary>
        /// Changing the equipped item hides this tool only when no device is connected; during
        /// remote use the change is ignored.
        /// </summary>
        private void OnChangeEquippedItem()
        {
            if (DeviceConnected)
            {
                return;
            }
            
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// With a player animator, hand IK is forced on and aimed at the configured hand targets
        /// and weights; without one, only the FP manager's disable time is copied from the FP
        /// object.
        /// </summary>
        public void Attach()
        {
            if (PlayerAnimatorController.Instance != null)
            {
                PlayerAnimatorController.Instance.SetForceIK(true);

                PlayerAnimatorController.Instance.StartIK(RH, LH, RHH, LHH, rightWeight, leftWeight);
            }
            else
            {
                if (FPObject != null)
                {
                    FPManager.timeToDisable = FPObject.disableTime;
                    if (PlayerAnimatorController.Instance != null)
                    {
                        PlayerAnimatorController.Instance.animator.SetInteger(RemoteControllerKeys.TOOL, 0);
                    }
                }
            }
        }
        
        /// <summary>
        /// Does nothing without a player animator; otherwise turns forced IK off and stops it,
        /// undoing Attach.
        /// </summary>
        public void Detach()
        {
            if (PlayerAnimatorController.Instance == null)
            {
                return;
            }

            PlayerAnimatorController.Instance.SetForceIK(false);
            PlayerAnimatorController.Instance.StopIK();
        }

        /// <summary>
        /// Cancel handler: when idle it hides the tool, which runs OnDisable; when connected it
        /// asks the device to disconnect and resets the field of view but leaves the tool enabled.
        /// </summary>
        public void OnEndUsage()
        {
            if (!DeviceConnected)
            {
                gameObject.SetActive(false);
                return;
            }
            
            activeDevice.Disconnect();
            GameControllerSecond.cameraTypeToggler.ResetFovLerp();
        }

        /// <summary>
        /// Reverses what the interact branch of Update set up: animator joystick and button
        /// parameters return to zero, the device preview returns, the output stream hides, handler
        /// interaction is allowed again and hotbar cancel is released. It reads activeDevice, so a
        /// device must have been selected first.
        /// </summary>
        public void EndUsageMain()
        {
            RCAnimator.SetFloat(RemoteControllerKeys.JOY_RIGHT_AXIS_X, 0f);
            RCAnimator.SetFloat(RemoteControllerKeys.JOY_RIGHT_AXIS_Y, 0f);
            RCAnimator.SetFloat(RemoteControllerKeys.JOY_LEFT_AXIS_X, 0f);
            RCAnimator.SetFloat(RemoteControllerKeys.JOY_LEFT_AXIS_Y, 0f);
                    
            RCAnimator.SetInteger(RemoteControllerKeys.RIGHT_BUTTON, 0);
            RCAnimator.SetInteger(RemoteControllerKeys.LEFT_BUTTON, 0);
            deviceHandler.RenderObject.SetActive(true);
            outputStream.gameObject.SetActive(false);

            deviceHandler.InteractionAllowed = true;
            activeDevice.OnResetParameters();
            
            Hotbar.DisableCancelEvent(false);
        }

        /// <summary>
        /// Returns early when no routine runs, so repeated calls do nothing; otherwise stopping it
        /// and clearing the handle makes DeviceConnected false without calling the device.
        /// </summary>
        public void StopDeviceConnectedness()
        {
            if (deviceConnectednessCoroutine == null)
            {
                return;
            }

            StopCoroutine(deviceConnectednessCoroutine);
            deviceConnectednessCoroutine = null;
        }
        
        /// <summary>
        /// Polls ShouldEndUse immediately and then every CONNECTEDNESS_PERIOD seconds, giving
        /// checks at 0, 2, 4 seconds and so on. Once it reports true the handle is cleared first,
        /// so DeviceConnected is already false when OnLostConnection and Disconnect run.
        /// </summary>
        private IEnumerator DeviceConnectednessRoutine()
        {
            // One WaitForSeconds instance is reused for every wait in the loop.
            YieldInstruction viewPeriod = new WaitForSeconds(CONNECTEDNESS_PERIOD);

            while (!activeDevice.ShouldEndUse())
            {
                yield return viewPeriod;
            }
            
            deviceConnectednessCoroutine = null;
            
            activeDevice.OnLostConnection();
            activeDevice.Disconnect();
        }
    }
}
