/*
 * Runs the rover from a handheld remote. Each Use call reads input and writes joystick and button
 * parameters to the user's Animator. The CrainManipulation singleton's CanUse picks crane mode or
 * drive mode in every method. In drive mode, Use switches the feed of user.OutputStream between
 * the front camera and the back camera as the vertical input changes sign. Connect turns on the
 * front camera, starts the rover and registers this object as remoteController, and
 * OnResetParameters turns off the current mode's camera and clears that registration. ChangeMode
 * stores its coroutine in hvy, and while hvy is set, Use skips its left-button logic.
 */
using Evlemex.OccupyMars.Controllers.Additional;
using Evlemex.OccupyMars.Controllers.Additional.Constants.Animation;
using Evlemex.OccupyMars.Controllers.Devices.Data;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Devices.Usable
{
    public class UsableRover : UsableControllerDevice, IRoverController
    {
        /// <summary>
        /// Records whether the back camera, or in ChangeModeRoutine the crane camera, was already
        /// active before this class switched it on. When it was, the forward switch in Use leaves
        /// the back camera on.
        /// </summary>
        private bool cameraWasActive = false;
        public bool DeviceConnected => user != null;
        public bool LockedCamera { get; set; } = false;

        public override UseMethod UsageMethod => UseMethod.Self;

        /// <summary>
        /// While moving, the front camera is the live view and is the one turned off. Otherwise
        /// only the first Camera found in the back-camera list is turned off, and the other objects
        /// in that list are left alone.
        /// </summary>
        private void DisableMoveCamera()
        {
            if (user.InMove)
            {
                MonoSingleton<CrainManipulation>.Instance.RPC.frontCamera.gameObject.SetActive(false);
            }
            else
            {
                Camera camera = GetCameraFromObjects(MonoSingleton<CrainManipulation>.Instance.RPC.enableInBackCameraMode);

                if (camera != null)
                {
                    camera.gameObject.SetActive(false);
                }
            }
        }

        private void DisableCrainCamera()
        {
            Camera camera = GetCameraFromObjects(MonoSingleton<CrainManipulation>.Instance.RPC.enableInCraneCameraMode);

            if (camera != null)
            {
                camera.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the Camera on the first listed object that has one. TryGetComponent checks only
        /// that object and not its children. An empty list or a list with no Camera gives null.
        /// </summary>
        private Camera GetCameraFromObjects(List<GameObject> items)
        {
            foreach (GameObject item in items)
            {
                if (item.TryGetComponent(out Camera camera))
                {
                    return camera;
                }
            }

            return null;
        }

        public override void Use()
        {
            if (MonoSingleton<CrainManipulation>.Instance.CanUse)
            {
                // Both values stay 0 while manual camera input is active, so the right-stick
                // parameters are zeroed.
                float hori = 0;
                float vert = 0;

                if (!GameControllerSecond.RewiredInput.inputVarRoverCrain.manualCamera)
                {
                    // Outside third-person with the camera unlocked, the raw input passes through.
                    // Otherwise the no-keyboard axis is added at a third of its weight and the sum
                    // is clamped, for example 0.8 + 0.9 / 3 = 1.1, which clamps to 1.
                    hori = GameControllerSecond.cameraTypeToggler.cameraType != CameraTypeToggler.CameraType.TPP && !LockedCamera
                     ? GameControllerSecond.RewiredInput.inputVarRoverCrain.moveHorizontal : Mathf.Clamp(
                         GameControllerSecond.RewiredInput.inputVarRoverCrain.moveHorizontal + GameControllerSecond.RewiredInput.inputVarRoverCrain.noKeyboardMoveHorizontal / 3, -1, 1
                         );

                    vert = GameControllerSecond.cameraTypeToggler.cameraType != CameraTypeToggler.CameraType.TPP && !LockedCamera
                     ? GameControllerSecond.RewiredInput.inputVarRoverCrain.moveVertical : Mathf.Clamp(
                         GameControllerSecond.RewiredInput.inputVarRoverCrain.moveVertical + GameControllerSecond.RewiredInput.inputVarRoverCrain.noKeyboardMoveVertical / 3, -1, 1
                         );
                }

                user.Animator.SetFloat(RemoteControllerKeys.JOY_RIGHT_AXIS_X, hori);
                user.Animator.SetFloat(RemoteControllerKeys.JOY_RIGHT_AXIS_Y, vert);

                // While the mode-change coroutine runs, it owns LEFT_BUTTON, so the updates below
                // must not overwrite it.
                if (hvy != null) return;

                if (GameControllerSecond.RewiredInput.inputVarRoverCrain.sizeModifier)
                {
                    // The value 2 stands for the modifier being held, and the sound request
                    // repeats on every Use call while it stays held.
                    user.Animator.SetInteger(RemoteControllerKeys.LEFT_BUTTON, 2);

                    MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.vehicleClips, 11, false);
                }
                else
                {
                    user.Animator.SetInteger(RemoteControllerKeys.LEFT_BUTTON, 1);
                }
            }
            else
            {
                // In drive mode the left stick mirrors the rover's input directly.
                user.Animator.SetFloat(RemoteControllerKeys.JOY_LEFT_AXIS_X, GameControllerSecond.RewiredInput.inputVarRover.moveHorizontal);
                user.Animator.SetFloat(RemoteControllerKeys.JOY_LEFT_AXIS_Y, GameControllerSecond.RewiredInput.inputVarRover.moveVertical);

                // The InMove check makes the switch happen once for each change of direction
                // rather than on every call. Forward input feeds the front camera to the output,
                // and it turns the back camera off unless that camera was already on before the
                // last reverse.
                if (GameControllerSecond.RewiredInput.inputVarRover.moveVertical > 0 && !user.InMove)
                {
                    user.InMove = true;

                    MonoSingleton<CrainManipulation>.Instance.RPC.frontCamera.gameObject.SetActive(true);

                    Camera backCamera = GetCameraFromObjects(MonoSingleton<CrainManipulation>.Instance.RPC.enableInBackCameraMode);

                    user.OutputStream.texture = MonoSingleton<CrainManipulation>.Instance.RPC.frontCamera.targetTexture;

                    if (!cameraWasActive)
                    {
                        backCamera.gameObject.SetActive(false);
                    }
                }
                else if (GameControllerSecond.RewiredInput.inputVarRover.moveVertical < 0 && user.InMove)
                {
                    user.InMove = false;

                    MonoSingleton<CrainManipulation>.Instance.RPC.frontCamera.gameObject.SetActive(false);

                    Camera backCamera = GetCameraFromObjects(MonoSingleton<CrainManipulation>.Instance.RPC.enableInBackCameraMode);

                    user.OutputStream.texture = backCamera.targetTexture;

                    if (!backCamera.gameObject.activeInHierarchy)
                    {
                        cameraWasActive = false;

                        backCamera.gameObject.SetActive(true);
                    }
                    else
                    {
                        cameraWasActive = true;
                    }
                }
            }
        }

        public override bool CanBeUsed()
        {
            // Any single blocking condition gives false. Indexing activateCollider[0] requires
            // that list to hold at least one element.
            if (MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload ||
               MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() ||
               MonoSingleton<CrainManipulation>.Instance._roverEnabler.isDestroyed || !MonoSingleton<CrainManipulation>.Instance._roverEnabler.activateCollider[0].enabled ||
               MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != global::UltimateSurvivalMod.GameControllerSecond.PlayerState.Outside || !base.CanBeUsed())
            {
                return false;
            }

            return true;
        }

        public override void Terminate()
        {
            MonoSingleton<CrainManipulation>.Instance._roverEnabler.disableRoverFromController();
            LockedCamera = false;
            base.Terminate();
        }

        /// <summary>
        /// In crane mode the connection is kept, and only drive mode disconnects through the base
        /// class.
        /// </summary>
        public override void Disconnect()
        {
            if (MonoSingleton<CrainManipulation>.Instance.CanUse)
            {
                return;
            }

            base.Disconnect();
        }

        public override void SaveUseTime()
        {
            MonoSingleton<GameEvents>.Instance.CallOnRoverControllerEnd((int)UseTime);
        }

        /// <summary>
        /// Crane mode uses the crane-specific disable and skips the base handling. Drive mode
        /// disables the rover and then runs the base handling.
        /// </summary>
        public override void OnLostConnection()
        {
            if (MonoSingleton<CrainManipulation>.Instance.CanUse)
            {
                MonoSingleton<CrainManipulation>.Instance._roverEnabler.disableRoverFromControllerCrane();
            }
            else
            {
                MonoSingleton<CrainManipulation>.Instance._roverEnabler.disableRoverFromController();

                base.OnLostConnection();
            }
        }

        /// <summary>
        /// Turns off the camera of the current mode before clearing the remoteController
        /// registration made in Connect.
        /// </summary>
        public override void OnResetParameters()
        {
            if (MonoSingleton<CrainManipulation>.Instance.CanUse)
            {
                DisableCrainCamera();
            }
            else
            {
                DisableMoveCamera();
            }

            MonoSingleton<CrainManipulation>.Instance.remoteController = null;

            base.OnResetParameters();
        }

        public override void Connect(Handlers.Data.IHandlerUser newUser)
        {
            // The base Connect runs first so that user is set before its OutputStream is used
            // below.
            base.Connect(newUser);

            user.OutputStream.texture = MonoSingleton<CrainManipulation>.Instance.RPC.frontCamera.targetTexture;

            MonoSingleton<CrainManipulation>.Instance._roverEnabler.startFromController(GameController.LocalPlayer);

            MonoSingleton<CrainManipulation>.Instance.RPC.frontCamera.gameObject.SetActive(true);

            MonoSingleton<CrainManipulation>.Instance.remoteController = this;
        }

        /// <summary>
        /// Presses the right button and waits 0.35 s. It then picks the camera by LEFT_BUTTON: 0
        /// switches to the crane camera, and any other value returns to the front camera. Next it
        /// releases the button and waits again. Finally it flips LEFT_BUTTON between 0 and 1 and
        /// zeroes the joystick pair of the mode being left. Setting hvy to null at the end turns
        /// Use's button logic back on.
        /// </summary>
        protected override IEnumerator ChangeModeRoutine()
        {
            user.Animator.SetInteger(RemoteControllerKeys.RIGHT_BUTTON, 2);

            // One WaitForSeconds instance serves both waits.
            WaitForSeconds waitTime = new WaitForSeconds(0.350f);

            yield return waitTime;

            DisableMoveCamera();
            user.InMove = true;

            if (user.Animator.GetInteger(RemoteControllerKeys.LEFT_BUTTON) == 0)
            {
                Camera cameraCrain = GetCameraFromObjects(MonoSingleton<CrainManipulation>.Instance.RPC.enableInCraneCameraMode);

                // The crane camera's earlier active state is saved before it is forced on, in the
                // same way as the back camera in Use.
                if (cameraCrain.gameObject.activeInHierarchy)
                {
                    cameraWasActive = true;
                }
                else
                {
                    cameraWasActive = false;

                    cameraCrain.gameObject.SetActive(true);
                }

                user.OutputStream.texture = cameraCrain.targetTexture;
            }
            else
            {
                DisableCrainCamera();
                user.InMove = true;

                MonoSingleton<CrainManipulation>.Instance.RPC.frontCamera.gameObject.SetActive(true);

                user.OutputStream.texture = MonoSingleton<CrainManipulation>.Instance.RPC.frontCamera.targetTexture;
            }

            user.Animator.SetInteger(RemoteControllerKeys.RIGHT_BUTTON, 0);

            yield return waitTime;

            if (user.Animator.GetInteger(RemoteControllerKeys.LEFT_BUTTON) == 0)
            {
                user.Animator.SetInteger(RemoteControllerKeys.LEFT_BUTTON, 1);

                user.Animator.SetFloat(RemoteControllerKeys.JOY_LEFT_AXIS_X, 0);
                user.Animator.SetFloat(RemoteControllerKeys.JOY_LEFT_AXIS_Y, 0);
            }
            else
            {
                user.Animator.SetInteger(RemoteControllerKeys.LEFT_BUTTON, 0);

                user.Animator.SetFloat(RemoteControllerKeys.JOY_RIGHT_AXIS_X, 0);
                user.Animator.SetFloat(RemoteControllerKeys.JOY_RIGHT_AXIS_Y, 0);
            }

            hvy = null;
        }

        void IRoverController.ChangeMode()
        {
            hvy = StartCoroutine(ChangeModeRoutine());
        }

        void IRoverController.OnEndUsage()
        {
            user.OnEndUsage();
        }
    }
}
