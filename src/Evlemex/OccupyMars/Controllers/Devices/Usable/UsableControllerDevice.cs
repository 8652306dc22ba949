/*
 * Base class for devices the local player operates remotely through an IHandlerUser. Connect
 * stores the user and saves the user's output texture. It then shows the selected device camera on
 * that texture and subscribes to player state changes. ShouldEndUse decides when the link should
 * break, using distance, remote range neighbours and the animator's ground value. Disconnect and
 * Terminate turn off the device cameras and end the user's usage. OnResetParameters puts the
 * texture back and clears the per-connection state, so it must run while the user is still set.
 */
namespace Evlemex.OccupyMars.Controllers.Devices.Usable
{
	using System.Collections;
	using System.Collections.Generic;

	using UltimateSurvival;

	using UltimateSurvivalMod;
	using Evlemex.OccupyMars.Controllers.Additional.Constants.Animation;

	using Evlemex.OccupyMars.Controllers.Additional.Properties;
	using Evlemex.OccupyMars.Controllers.Devices.Data;
	using Evlemex.OccupyMars.Controllers.Handlers.Data;

	using UnityEngine;

	public abstract class UsableControllerDevice : MonoBehaviour, IUsable, IUsableRestricted, IPivot
	{
		#region Cameras

		/// <summary>
		/// One device camera entry. Its Mode is compared with CameraMode in editor form, and
		/// GetSelectedCamera returns the first matching entry. PlayerMode is the player camera type
		/// that goes with it.
		/// </summary>
		[System.Serializable]
		public class CameraContainer
		{
			public GameObject CameraObject;
			public CameraModesEditor Mode;
			public CameraTypeToggler.CameraType PlayerMode;

			/// <summary>
			/// Read through IdentityStartRotation, HorizontalViewBlocked and VerticalViewBlocked.
			/// Each of these reads false when no entry matches the current mode.
			/// </summary>
			[Header("View-Lock")]
			public bool BlockHorizontalView;
			public bool BlockVerticalView;
			public bool IdentityStartRotation;
		}

		[Header("Cameras")]
		[SerializeField]
		protected bool resetCameraOnConnect = true;
		[SerializeField]
		protected CameraModesEditor defaultCameraMode;
		[SerializeField]
		protected List<CameraContainer> cameraModes;

		/// <summary>
		/// Remote range objects around the device; RefreshNieghbours clears and refills this list
		/// on every ShouldEndUse call.
		/// </summary>
		private List<Evlemex.OccupyMars.RemoteControlling.IRemoteRange> remoteRangeNeighbours = new List<Evlemex.OccupyMars.RemoteControlling.IRemoteRange>();
		/// <summary>
		/// Stays true until the long-range control feature is learned. While true, going beyond the
		/// free-use distance always ends use.
		/// </summary>
		private bool blockRemoteRangeController = true;

		#endregion

		#region Animations

		protected PlayerAnimationController playerAnimation;
		protected Coroutine hvy;

		#endregion

		#region Input

		/// <summary>
		/// Animator GROUND value captured at Connect and used as the ground threshold in
		/// ShouldEndUse.
		/// </summary>
		protected float lastGroundDistance;
		protected float startUseTime;
		/// <summary>
		/// Non-null only between Connect and OnResetParameters; InUse depends on it.
		/// </summary>
		protected IHandlerUser user;

		#endregion

		protected bool disableUsagePossibility;

		private Transform pivotDummy;
		/// <summary>
		/// The user's own output texture, saved by PackData and restored by UnpackData. It is also
		/// shown when the selected camera gives no texture.
		/// </summary>
		private Texture defaultRenderTexture;

		private VehiclesLongRangeControlFeature vehiclesLongRangeControlFeature;

		public abstract UseMethod UsageMethod { get; }

		protected abstract IEnumerator ChangeModeRoutine();

		public abstract void Use();

		public abstract void SaveUseTime();

		/// <summary>
		/// Set to the device on Connect and cleared by OnResetParameters.
		/// </summary>
		public static IUsableRestricted InstanceRestricted { get; private set; }

		public Vector3 Rotation
		{
			get
			{
				return this.pivotDummy.rotation.eulerAngles;
			}
		}

		public Vector3 Position
		{
			get
			{
				return this.pivotDummy.position;
			}
		}

		public float UseTime
		{
			get
			{
				// Seconds since Connect; reads Time.time itself, since startUseTime is reset to 0
				// after use.
				return Time.time - this.startUseTime;
			}
		}

		public CameraModes CameraMode { get; protected set; }

		public bool InUse
		{
			get
			{
				return (this.user != null);
			}
		}

		public bool IdentityStartRotation
		{
			get
			{
				return GetSelectedCamera()?.IdentityStartRotation ?? false;
			}
		}

		public bool HorizontalViewBlocked
		{
			get
			{
				return GetSelectedCamera()?.BlockHorizontalView ?? false;
			}
		}

		public bool VerticalViewBlocked
		{
			get
			{
				return GetSelectedCamera()?.BlockVerticalView ?? false;
			}
		}

		public bool DisableUsagePossibility
		{
			get
			{
				return this.disableUsagePossibility;
			}
			set
			{
				this.disableUsagePossibility = value;
			}
		}

		protected virtual void Awake()
		{
			this.pivotDummy = base.transform;
			this.CameraMode = this.defaultCameraMode.CameraModeFromEditor();

			// If the feature is already learned, the lock is lifted at once. Otherwise it is
			// lifted by the unlock event, which OnDestroy unsubscribes.
			this.vehiclesLongRangeControlFeature = GameControllerSecond.Instance.PossibleFeatures.FindNecessaryFeature<VehiclesLongRangeControlFeature>();
			if (this.vehiclesLongRangeControlFeature.WasLearned)
			{
				this.UnlockRemoteRangeController();
			}
			else
			{
				this.vehiclesLongRangeControlFeature.OnFeatureUnlocked += this.UnlockRemoteRangeController;
			}
		}

		private void OnDestroy()
		{
			GameControllerSecond.OnPlayerStateChange -= this.OnPlayerStateChange;

			if (this.vehiclesLongRangeControlFeature != null)
			{
				this.vehiclesLongRangeControlFeature.OnFeatureUnlocked -= this.UnlockRemoteRangeController;
			}
		}

		private void UnlockRemoteRangeController()
		{
			this.blockRemoteRangeController = false;
		}

		private void OnPlayerStateChange()
		{
			// Any player state other than Outside disconnects the device.
			if(GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside)
			{
				return;
			}

			this.Disconnect();
		}

		protected virtual void PackData()
		{
			// Reads user, so Connect assigns the user before calling this.
			this.defaultRenderTexture = this.user.OutputStream.texture;
		}

		protected virtual void UnpackData()
		{
			this.user.OutputStream.texture = this.defaultRenderTexture;
		}

		protected void ActivateSelectedCamera()
		{
			CameraModesEditor selectedCameraMode = this.CameraMode.EditorFromCameraMode();
			// Every entry whose Mode matches is activated and all others are deactivated, so two
			// entries sharing a mode would both show.
			for (int i = 0; i < this.cameraModes.Count; i++)
			{
				this.cameraModes[i].CameraObject.SetActive(this.cameraModes[i].Mode == selectedCameraMode);
			}
		}

		protected virtual void DisableAllCameras()
		{
			for (int i = 0; i < this.cameraModes.Count; i++)
			{
				this.cameraModes[i].CameraObject.SetActive(false);
			}
		}

		protected CameraContainer GetSelectedCamera()
		{
			CameraModesEditor selectedCameraMode = this.CameraMode.EditorFromCameraMode();
			for (int i = 0; i < this.cameraModes.Count; i++)
			{
				if (this.cameraModes[i].Mode == selectedCameraMode)
				{
					return this.cameraModes[i];
				}
			}

			return null;
		}

		protected virtual void SwitchToSelectedCamera()
		{
			this.ActivateSelectedCamera();
			var camera = GetSelectedCamera()?.CameraObject.GetComponent<Camera>();
			// Falls back to the saved texture when no entry matches or its object has no Camera.
			this.user.OutputStream.texture = camera == null ? this.defaultRenderTexture : camera.targetTexture;
		}

		public virtual bool CanBeUsed()
		{
			if (this.disableUsagePossibility)
			{
				return false;
			}

			if (GameController.LocalPlayer.Jump.Active)
			{
				return false;
			}

			// Two downward casts start 1.25 above the player's feet with fixed layer masks. Use is
			// refused if the first mask hits anything within 2.2, or if the second finds nothing
			// within 1.4.
			if (Physics.Raycast(GameController.LocalPlayer.transform.position + new Vector3(0f, 1.25f, 0f), Vector3.down, out var hit, 2.2f, 100663296, QueryTriggerInteraction.Ignore) ||
				!Physics.Raycast(GameController.LocalPlayer.transform.position + new Vector3(0f, 1.25f, 0f), Vector3.down, 1.4f, 4210689, QueryTriggerInteraction.Ignore))
			{
				return false;
			}

			return true;
		}

		public virtual void Terminate()
		{
			// Unlike Disconnect, this also re-enables the player's controller-disabled things and
			// drops the player state subscription.
			this.DisableAllCameras();
			this.SaveUseTime();
			GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().enableThingsFromController();
			GameControllerSecond.OnPlayerStateChange -= this.OnPlayerStateChange;
			this.user.StopDeviceConnectedness();
			this.user.EndUsageMain();
		}

		public virtual void Disconnect()
		{
			this.DisableAllCameras();
			this.SaveUseTime();
			this.user.StopDeviceConnectedness();
			this.user.EndUsageMain();
		}

		/// <summary>
		/// Returns true when use must stop. The player's remote range object lists are rebuilt only
		/// when the regenerate check reports they are stale. Inside the free-use distance the
		/// answer is always false.
		/// </summary>
		public virtual bool ShouldEndUse()
		{
			if(!GameControllerSecond.Instance.RemoteRangeController.CheckRemoteRangeObjectsIdNotNeedsRegenerate(GameControllerSecond.Instance.playerRemoteRangeConnectionObjects, GameControllerSecond.Instance.playerRemoteRangeConnectionObjectsConditionNotPassed))
			{		
				GameControllerSecond.Instance.playerRemoteRangeObjectsId.Clear();
			
				GameControllerSecond.Instance.RemoteRangeController.GetRemoteRangeObjectConnectionListForPlayer(
					GameController.LocalPlayer.transform.position,
					ref GameControllerSecond.Instance.playerRemoteRangeConnectionObjects,
					ref GameControllerSecond.Instance.playerRemoteRangeConnectionObjectsConditionNotPassed,
					ref GameControllerSecond.Instance.playerRemoteRangeObjectsId);
			}

			this.RefreshNieghbours();

			float distanceSqr = Vector3.SqrMagnitude(this.Position - this.user.Position);
			if (distanceSqr > this.user.UsageMaxDistanceToFreeUseSqr)
			{
				if (this.blockRemoteRangeController)
				{
					return true;
				}

				// Beyond free-use distance with long range unlocked, use ends in three cases: no
				// neighbour is in remote range, the distance exceeds UsageDistanceSqr, or GROUND
				// rises above min(lastGroundDistance, 0.55) + 0.05. For example, a start value of
				// 0.3 allows up to 0.35, while a start value of 0.8 is capped at 0.6.
				if (!GameControllerSecond.Instance.RemoteRangeController.CheckIsInRemoteRange(
						this.remoteRangeNeighbours,
						GameControllerSecond.Instance.playerRemoteRangeObjectsId, out _, true)
						|| distanceSqr > this.user.UsageDistanceSqr
						|| this.playerAnimation.anim.GetFloat(RemoteControllerKeys.GROUND) > Mathf.Min(this.lastGroundDistance, 0.55f)
						+ 0.05f)
				{
					return true;
				}
			}

			return false;
		}

		private void RefreshNieghbours()
		{
			this.remoteRangeNeighbours.Clear();

			GameControllerSecond.Instance.RemoteRangeController.SearchNeighbours(this.transform.position, ref this.remoteRangeNeighbours, true);
		}

		public virtual void OnLostConnection()
		{
			GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().enableThingsFromController();
		}

		public virtual void OnResetParameters()
		{
			// Runs before user is cleared, because UnpackData writes to the user's output stream.
			this.UnpackData();
			GameControllerSecond.OnPlayerStateChange -= this.OnPlayerStateChange;

			if (this.resetCameraOnConnect)
			{
				this.CameraMode = this.defaultCameraMode.CameraModeFromEditor();
			}

			UsableControllerDevice.InstanceRestricted = null;
			this.playerAnimation = null;
			this.user = null;

			this.lastGroundDistance = 0;
			this.startUseTime = 0f;
		}

		public virtual void Connect(IHandlerUser newUser)
		{
			// The order matters: the user is assigned first, then PackData saves the texture, then
			// the camera switch, which may fall back to that texture.
			UsableControllerDevice.InstanceRestricted = this;
			this.user = newUser;

			this.PackData();

			if (this.cameraModes.Count > 0)
			{
				this.SwitchToSelectedCamera();
			}

			this.playerAnimation = GameController.LocalPlayer.GetComponent<PlayerAnimationController>();
			this.lastGroundDistance = this.playerAnimation.anim.GetFloat(RemoteControllerKeys.GROUND);
			this.startUseTime = Time.time;

			// Without an IDistanceLimiter, the usage distance is unlimited and the free-use
			// distance is 0. Any separation then counts as beyond free use and falls to the remote
			// range checks.
			this.user.UsageDistanceSqr = this.GetComponent<IDistanceLimiter>()?.DistanceSqr ?? float.MaxValue;
			this.user.UsageMaxDistanceToFreeUseSqr = this.GetComponent<IDistanceLimiter>()?.MaxDistanceToFreeUseSqr ?? 0;

			GameControllerSecond.OnPlayerStateChange += this.OnPlayerStateChange;
		}
	}
}
