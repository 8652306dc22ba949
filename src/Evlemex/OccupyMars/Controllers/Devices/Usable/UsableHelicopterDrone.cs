/*
 * Drives a helicopter drone from the player's input while connected. Use copies stick axes into
 * the joystick fields that the drone reads through Throttle, Cyclic and Pedals, and on a
 * change-view press toggles the Screen and Window camera flags. The player's own camera toggle
 * flips the First and Second flags instead. Both paths revert when no container matches, then run
 * ChangeModeRoutine and retarget the third-person camera. Connect and the two disconnect paths
 * switch the input map, event subscriptions and drone activation in and out.
 */
namespace Evlemex.OccupyMars.Controllers.Devices.Usable
{
	using System.Collections;

	using cakeslice;

	using Evlemex.OccupyMars.DroneHelicopter;
	using Evlemex.OccupyMars.DroneHelicopter.Additionals;
	using Evlemex.OccupyMars.Controllers.Devices.Data;

	using TngNearFarObjectOutline;

	using UltimateSurvival;
	using UltimateSurvivalMod;

	using UnityEngine;

	public class UsableHelicopterDrone : UsableControllerDevice, IDroneInput, IDrivable
	{
		#region Drone-related

		[Header("Drone-related")]
		[SerializeField]
		private HelicopterDrone drone;

		#endregion

		#region Additional

		[Header("Additional")]
		[SerializeField]
		private ItemPickup pickable;

		#endregion

		#region Private

		/// <summary>
		/// Non-null while ChangeModeRoutine runs. Use ignores change-view presses until the routine
		/// clears it.
		/// </summary>
		private Coroutine changeModeCoroutine;

		private Vector2 rightJoy;
		private Vector2 leftJoy;

		private int rightButton;
		private int leftButton;

		#endregion

		public override UseMethod UsageMethod
		{
			get
			{
				return UseMethod.Controller;
			}
		}

		public bool RotationAllowed
		{
			get
			{
				// Rotation is refused while the pickup is held.
				return !this.pickable.IsPicked;
			}
		}

		public float Throttle
		{
			get
			{
				// Throttle is the engine power axis, Pedals the rotate axis, and Cyclic the two
				// tilt axes.
				return this.rightJoy.y;
			}
		}

		public Vector2 Cyclic
		{
			get
			{
				return this.leftJoy;
			}
		}

		public float Pedals
		{
			get
			{
				return this.rightJoy.x;
			}
		}

		public bool Active { get; private set; }

		public bool Land { get; }

		public Vector2 RightJoy
		{
			get
			{
				return this.rightJoy;
			}
		}

		public Vector2 LeftJoy
		{
			get
			{
				return this.leftJoy;
			}
		}

		public int RightButton
		{
			get
			{
				return this.rightButton;
			}
		}

		public int LeftButton
		{
			get
			{
				return this.leftButton;
			}
		}

		private void OnDisable()
		{
			CameraTypeToggler.OnCameraChange -= this.OnCameraChange;
			// Drops the same subscriptions SwitchFromDrone removes, in case the object is disabled
			// while connected.
			DataManager.OnSaveData -= this.pickable.initSave;
		}

		private void SwitchToDrone()
		{
			GameControllerSecond.RewiredInput.setHelicopterDroneInput();
			CameraTypeToggler.OnCameraChange += this.OnCameraChange;
			DataManager.OnSaveData += this.pickable.initSave;

			this.drone.Activate();
			this.ActivateRigidbody();
		}

		private void SwitchFromDrone()
		{
			GameControllerSecond.RewiredInput.setPlayerMovementInput();
			CameraTypeToggler.OnCameraChange -= this.OnCameraChange;
			DataManager.OnSaveData -= this.pickable.initSave;

			this.drone.Deactivate();
			this.StopCameraSwapping();
		}

		private void OnCameraModeChange()
		{
			// Clears whichever of Screen or Window is set and sets the other. Only the current
			// mode's camera type is kept.
			CameraModes add = this.CameraMode.HasFlag(CameraModes.Screen) ? CameraModes.Window : CameraModes.Screen;
			CameraModes remove = this.CameraMode.HasFlag(CameraModes.Screen) ? CameraModes.Screen : CameraModes.Window;
			var oldCamera = this.GetSelectedCamera();

			this.CameraMode = (CameraModes)((byte)this.CameraMode & ~(byte)remove | (byte)add);

			var newCamera = this.GetSelectedCamera();
			// If no container has the toggled mode, CameraMode goes back to the old entry's mode
			// and nothing else changes.
			if (newCamera == null)
			{
				this.CameraMode = oldCamera.Mode.CameraModeFromEditor();
				return;
			}

			this.changeModeCoroutine = StartCoroutine(this.ChangeModeRoutine());
			this.SwitchToCameraMode(this.CameraMode);

			// Changing between screen and window can change the camera type the player needs, so
			// the player camera is flipped to match.
			if (oldCamera.PlayerMode != newCamera.PlayerMode)
			{
				this.EmulateCameraSwitch();
			}
		}

		private void StopCameraSwapping()
		{
			if (this.changeModeCoroutine == null)
			{
				return;
			}

			StopCoroutine(this.changeModeCoroutine);
			this.changeModeCoroutine = null;
		}

		private void EmulateCameraSwitch()
		{
			// Unsubscribes around changeCamera, so that any OnCameraChange event raised by the
			// toggle doesn't re-enter OnCameraChange.
			CameraTypeToggler.OnCameraChange -= this.OnCameraChange;
			GameControllerSecond.cameraTypeToggler.changeCamera();
			CameraTypeToggler.OnCameraChange += this.OnCameraChange;
		}

		protected override IEnumerator ChangeModeRoutine()
		{
			// While the cameras are switching, RightButton reads 2. All device cameras stay off
			// for 0.35 s before the selected one is shown.
			this.rightButton = 2;
			WaitForSeconds delay = new WaitForSeconds(0.35f);

			this.DisableAllCameras();
			yield return delay;
			this.SwitchToSelectedCamera();

			rightButton = 0;
			this.changeModeCoroutine = null;
		}

		private void SwitchToCameraMode(CameraModes cameraMode)
		{
			var oldTPPPivot = GameControllerSecond.cameraTypeToggler.TPPCameraScript;
			// Screen modes return the orbit camera to the player. Window modes re-aim it at the
			// selected camera's object, or at the drone if none matches. SecondWindow uses a
			// higher, pulled-back offset (0, 7, -5) and a vehicle height of 1.
			if (cameraMode == CameraModes.FirstScreen || cameraMode == CameraModes.SecondScreen)
			{
				oldTPPPivot.ResetToPlayerCameraMode();
			}
			else if (cameraMode == CameraModes.FirstWindow)
			{
				var newTSScamera = this.GetSelectedCamera();
				this.UpdateTPPParameters(oldTPPPivot, newTSScamera == null ? this.transform : newTSScamera.CameraObject.transform, new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, -1f), 0f);
			}
			else if (cameraMode == CameraModes.SecondWindow)
			{
				var newTSScamera = this.GetSelectedCamera();
				this.UpdateTPPParameters(oldTPPPivot, newTSScamera == null ? this.transform : newTSScamera.CameraObject.transform, new Vector3(0f, 7f, -5f), new Vector3(0f, 0f, -1f), 1f);
			}

			// Calling OnEnable on an already enabled orbit script applies the new pivot at once.
			if (oldTPPPivot.enabled)
			{
				oldTPPPivot.OnEnable();
			}
		}

		private void OnCameraChange(CameraTypeToggler.CameraType desiredType)
		{
			// Flips between First and Second in response to the player's camera toggle; Screen or
			// Window stays as it is.
			CameraModes add = this.CameraMode.HasFlag(CameraModes.First) ? CameraModes.Second : CameraModes.First;
			CameraModes remove = this.CameraMode.HasFlag(CameraModes.First) ? CameraModes.First : CameraModes.Second;
			var oldCamera = this.GetSelectedCamera();

			this.CameraMode = (CameraModes)((byte)this.CameraMode & ~(byte)remove | (byte)add);

			var newCamera = this.GetSelectedCamera();

			// Stopped before the new switch starts, so an unfinished routine cannot show a stale
			// camera later.
			this.StopCameraSwapping();

			if (newCamera == null)
			{
				// The mode is reverted and the toggle is undone, so the player camera keeps
				// matching the device camera.
				this.CameraMode = oldCamera.Mode.CameraModeFromEditor();
				this.EmulateCameraSwitch();
				return;
			}

			this.changeModeCoroutine = StartCoroutine(this.ChangeModeRoutine());
			this.SwitchToCameraMode(this.CameraMode);

			// If the requested type differs from the new entry's PlayerMode, the toggle is undone.
			if (desiredType != newCamera.PlayerMode)
			{
				this.EmulateCameraSwitch();
			}
		}

		private void UpdateTPPParameters(ThirdPersonOrbitCamMod tpp, Transform cameraPivot, Vector3 pivotOffset, Vector3 changeOffset, float vehicleHeight)
		{
			tpp.player = cameraPivot;
			tpp.pivotOffsetToChange = pivotOffset;
			tpp.camOffsetToChange = changeOffset;
			tpp.vechivleHeightOff = vehicleHeight;
		}

		public void ActivateRigidbody()
		{
			this.pickable.enableRigid();
			this.pickable.rigidbodyPlay = false;
		}

		public void DeactivateRigidbody()
		{
			this.pickable.rigidbodyPlay = true;
			this.pickable.disableRigid();
		}

		public override void Use()
		{
			this.leftJoy = new Vector2(
				GameControllerSecond.RewiredInput.inputVarHelicopterDrone.tiltHorizontal,
				GameControllerSecond.RewiredInput.inputVarHelicopterDrone.tiltVertical);

			this.rightJoy = new Vector2(
				GameControllerSecond.RewiredInput.inputVarHelicopterDrone.rotate,
				GameControllerSecond.RewiredInput.inputVarHelicopterDrone.enginePower);

			if (this.changeModeCoroutine == null && GameControllerSecond.RewiredInput.inputVarHelicopterDrone.changeView)
			{
				this.OnCameraModeChange();
			}
		}

		public override bool CanBeUsed()
		{
			// Requires an assigned drone that has power and a board, then the base posture and
			// ground checks.
			if (this.drone != null && this.drone.HasPower && this.drone.HasBoard && base.CanBeUsed())
			{
				return true;
			}

			return false;
		}

		public override void Terminate()
		{
			// Base shutdown runs first. Then the orbit camera returns to the player and input goes
			// back to player movement.
			base.Terminate();

			GameControllerSecond.cameraTypeToggler.TPPCameraScript.ResetToPlayerCameraMode();

			this.SwitchFromDrone();
			this.Active = false;
		}

		public override void Disconnect()
		{
			base.Disconnect();

			GameControllerSecond.cameraTypeToggler.TPPCameraScript.ResetToPlayerCameraMode();

			this.SwitchFromDrone();
			this.Active = false;
		}

		public override void SaveUseTime()
		{
		}

		public override void OnResetParameters()
		{
			base.OnResetParameters();

			this.rightJoy = Vector2.zero;
			this.leftJoy = Vector2.zero;

			this.rightButton = 0;
			this.leftButton = 0;
		}

		public override void Connect(Handlers.Data.IHandlerUser newUser)
		{
			// The orbit camera and player camera type are set before base.Connect. The drone input
			// and drone itself are switched on only after base.Connect.
			CameraTypeToggler playerCameraToggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();

			this.SwitchToCameraMode(this.CameraMode);
			if(this.GetSelectedCamera().PlayerMode != playerCameraToggler.cameraType)
			{
				GameControllerSecond.cameraTypeToggler.changeCamera();
			}

			base.Connect(newUser);

			this.SwitchToDrone();
			this.Active = true;
		}
	}
}
