/*
 * Each frame, turns the character controller's world velocity into player-relative forward and
 * sideways values and writes them, with flight, ground, jump and speed values, into the Animator.
 * Start caches the controller and derived speeds and subscribes to the local player's Jump and Fly
 * events, which reset the jump timer and toggle the fly flag. Nothing is updated while the player
 * is in a vehicle.
 */
using static Evlemex.OccupyMars.Utils.Keys.Keys;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvivalMod;
using GameController = UltimateSurvival.GameController;

public class PlayerAnimationController : MonoBehaviour {
	#region variables
	/// <summary>
	/// Growth rate per second of the third-person walk speed, scaled by playerSpeedModifier.
	/// </summary>
	[SerializeField]
	private float maxStepValue = 1.5f;
	private float lastMotionSpeed = 1.0f;
	private float playerSpeedModifier = 1.0f;
	private float largeObjectSpeedMultiplier = 0.7F;
	private float heavySuitSpeedMultiplier = 1.3F;
	private PlayerEventHandler player;
	private CCDrivenController characterCtrl;
	public Animator anim;
	private float forwardSpeed2x;
	private float sidewaysSpeed2x;
	private float timeAfterJump = 0;
	private CameraTypeToggler cameraType;
	/// <summary>
	/// When true, the three walk parameters are left unchanged.
	/// </summary>
	public bool BlockWalkDirectionSet  = false;
	#endregion

	void Start(){
		player = GetComponent<PlayerEventHandler> ();
		characterCtrl = player.GetComponent<CCDrivenController> ();

		// With a forward speed of 4 this gives 2, the base walk speed value.
		playerSpeedModifier = characterCtrl.m_ForwardSpeed / 2;
		lastMotionSpeed = playerSpeedModifier;

		GameController.LocalPlayer.Jump.AddStartListener(afterJump);

		cameraType = GetComponent<CameraTypeToggler>();

		// Velocities are divided by twice the configured speeds, so moving at full forward speed
		// gives a factor of 0.5.
		forwardSpeed2x = characterCtrl.m_ForwardSpeed * 2;
		sidewaysSpeed2x = characterCtrl.m_SidewaysSpeed * 2;


		GameController.LocalPlayer.Fly.AddStartListener (startFly);
		GameController.LocalPlayer.Fly.AddStopListener (stopFly);
	}

	public void startFly(){
		anim.SetBool (PlayerAnimatorKeys.FLY, true);
	}

	public void stopFly(){
		anim.SetBool (PlayerAnimatorKeys.FLY, false);
	}

	public void afterJump(){
		timeAfterJump = 0;
	}

	void Update(){
		if (GameControllerSecond.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle) {
			// Converts the yaw from degrees to radians and rotates the horizontal velocity into
			// the player's facing frame.
			float angle = 0.0174532924f * player.transform.localRotation.eulerAngles.y;
			float cos = Mathf.Cos (angle);
			float sin = Mathf.Sin (angle);
			float forwardVelocity = cos * characterCtrl.m_CurrentVelocity.z + sin * characterCtrl.m_CurrentVelocity.x;
			float sidewaysVelocity = cos * characterCtrl.m_CurrentVelocity.x - sin * characterCtrl.m_CurrentVelocity.z;

			float forwardFactor = forwardVelocity / forwardSpeed2x;
			float sidewaysFactor = sidewaysVelocity / sidewaysSpeed2x;

			if (player.Fly.Active) {
				// Vertical speed is clamped to plus or minus 7.2 and mapped onto 0 to 1: rising at
				// 7.2 or faster gives 1, falling gives 0, and hovering at 0 gives 7.2 / 14.4 =
				// 0.5.
				if (characterCtrl.m_CurrentVelocity.y >= 7.2f) {
					anim.SetFloat (PlayerAnimatorKeys.FLY_H, 1f) ;
				} else if (characterCtrl.m_CurrentVelocity.y <= -7.2f) {
					anim.SetFloat (PlayerAnimatorKeys.FLY_H, 0);
				} else {
					anim.SetFloat (PlayerAnimatorKeys.FLY_H, (characterCtrl.m_CurrentVelocity.y + 7.2f)/14.4f);
				}
				anim.SetFloat (PlayerAnimatorKeys.FLY_DIRECTION, forwardVelocity/20);
			} else if (cameraType.cameraType == CameraTypeToggler.CameraType.TPP) {
				float targWalkMovementSpeed = playerSpeedModifier; // значение скорости движения персонажа в игре (которое затем воспроизводится с помощью blend spaces)
				// Only forward movement within the window around a sideways factor of 0.35 and a
				// forward factor of 0.31 raises the speed above the base, and never below it.
				if (forwardFactor > 0.0f) {
					float dX = Mathf.Abs(Mathf.Abs(sidewaysFactor) - 0.35f);
					float dY = Mathf.Abs(forwardFactor - 0.31f);
					if (dX < 0.35f && dY < 0.31f) {
						targWalkMovementSpeed = 1.0f + Mathfx.Lerp (1.2f, 0.0f, dX / 0.25f) * Mathfx.Lerp (1.2f, 0.0f, dY / (0.2f));
						targWalkMovementSpeed *= playerSpeedModifier;
						targWalkMovementSpeed = Mathf.Max (playerSpeedModifier, targWalkMovementSpeed);
					}
				}

				// Speed rises gradually but drops at once: with a modifier of 1 and a frame of
				// 0.02 s it grows by 0.03 per frame until it reaches the target.
				lastMotionSpeed = (targWalkMovementSpeed > lastMotionSpeed) ? Mathf.Clamp (lastMotionSpeed + maxStepValue * Time.deltaTime * playerSpeedModifier, lastMotionSpeed, targWalkMovementSpeed) : targWalkMovementSpeed;
			} else {
				lastMotionSpeed = 0.7f;
			}
			anim.SetFloat(PlayerAnimatorKeys.LMOTION_STATE_SPEED, Mathf.Min(lastMotionSpeed, 1.25f));

			RaycastHit info;
			// If the ray hits nothing, the ground distance keeps its last value. The distance
			// includes the 0.1 upward offset of the origin.
			if (Physics.Raycast
				(new Ray ((GameController.LocalPlayer.transform.position + new Vector3 (0, 0.1f, 0)), -Vector3.up), out info )) {

				float distToGround = info.distance;

				anim.SetFloat (PlayerAnimatorKeys.GRD_DST, distToGround);
			}
			/**
		 * 	 SETTING ANIMATIONS PARAMS
		 **/
			anim.SetBool (PlayerAnimatorKeys.GROUNDED, GameController.LocalPlayer.IsGrounded.Get());
			// Grows every frame and is reset to zero by afterJump whenever a jump starts.
			timeAfterJump += Time.deltaTime;
			anim.SetFloat (PlayerAnimatorKeys.TIME_AFTER_JUMP, timeAfterJump);

			if (characterCtrl.enabled && !BlockWalkDirectionSet) {
				float walkDirectionMultiplier;
				// The heavy suit factor of 1.3 takes precedence over the 0.7 factor for carrying a
				// large object.
				if (GameController.Instance.getHeavySuitWorn ()) {
					walkDirectionMultiplier = heavySuitSpeedMultiplier;
				} else {
					walkDirectionMultiplier = GameController.CarryLargeObject ? largeObjectSpeedMultiplier : 1F;
				}
				anim.SetFloat (PlayerAnimatorKeys.WALK_DIRECTION, (forwardFactor) * walkDirectionMultiplier);
				anim.SetFloat (PlayerAnimatorKeys.WALK_DIRECTION_X, sidewaysFactor* walkDirectionMultiplier);

				anim.SetFloat (PlayerAnimatorKeys.SPEED,
					(Mathf.Abs (sidewaysFactor) + Mathf.Abs (forwardFactor))* walkDirectionMultiplier);
			} else if (!BlockWalkDirectionSet) {
				anim.SetFloat (PlayerAnimatorKeys.WALK_DIRECTION, 0);
				anim.SetFloat (PlayerAnimatorKeys.WALK_DIRECTION_X, 0);

				anim.SetFloat (PlayerAnimatorKeys.SPEED,
					(Mathf.Abs (sidewaysFactor) + Mathf.Abs (forwardFactor)));
			}
				
			anim.SetFloat (PlayerAnimatorKeys.Y_VELOCITY_GET, GameController.LocalPlayer.Velocity.Get().y);
		}
	}
}
