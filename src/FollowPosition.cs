/*
 * Each LateUpdate moves the camera rig toward the player's follow point by a lerp factor, or
 * toward a vehicle follow point while the player is in a vehicle. While running at high animator
 * speed and not jumping, it sways the local position in a head-bob pattern instead. Run and
 * neutral calls move the follow point and tween the lerp factor between a slow and a fast value
 * with DOTween. An optional limiter pulls the rig back to within maxDistance of an offset point.
 */
using Values = Evlemex.OccupyMars.GameSettings.Values;
using DG.Tweening;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.Utils.Keys;
using System.Collections;
using UltimateSurvival;
using UltimateSurvivalMod;
using UMA.CharacterSystem;
using UnityEngine;

/// <summary>
/// Follow a gameobject's position but not its rotation.
/// Usage: player cam updating
/// </summary>
public class FollowPosition : MonoBehaviour
{
    public Transform followed;
    public Transform vehiclefollowed;
    /// <summary>
    /// Chosen each frame in LateUpdate from the player state; every later step uses it.
    /// </summary>
    private Transform target; // which target player chase (normal or vehicle)


    [SerializeField]
    private Transform lookAtTarget; // target to simulate lookAt for game object

    private Coroutine revertLerpSpeedCor;


    /// <summary>
    /// Bob amplitude per unit of animator speed; for example, speed 1 gives 0.02 units of sway.
    /// </summary>
    private float amplitudeMultiplier = 0.02f;
    [SerializeField]
    private float frequency = 21f;
    [SerializeField]
    private float lerpSpeed = 0.125f;

    [SerializeField]
    private float lerpSpeedFast = 1f;
    [SerializeField]
    private float LerpSpeedSlow = 0.125f;
    [SerializeField]
    private float RunningCamZOffset = 0.33f;

    [SerializeField]
    private Vector3 crouchingRunningCameraPos;
    [SerializeField]
    private Vector3 neutralCameraPos;

    [SerializeField]
    private float maxDistance = 1f;
    [SerializeField]
    private bool useLimitDistance;
    [SerializeField, Tooltip("Limit offset of maxDistance limiter relative to followed game object.")]
    private Vector3 limitOffset;

    private bool headBoobingActive = true;
    private bool running = false;
    public bool UseLimitDistance
    {
        get { return useLimitDistance; }
        set { useLimitDistance = value; }
    }

    private void Awake()
    {
        lerpSpeed = LerpSpeedSlow;
        // Captured once so that UpdateCameraNeutral can restore the follow point after running has
        // moved it.
        neutralCameraPos = this.followed.transform.localPosition;
        SetHeadBoobing(Evlemex.OccupyMars.GameSettings.Values.Game.HEAD_BOBBING);
    }

    private void LateUpdate()
    {
        // The target != followed test resets rotation only on the frame the target switches back
        // from the vehicle.
        if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Vehicle && target != followed)
        {
            target = followed;
            transform.localEulerAngles = Vector3.zero;
        }
        else if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && vehiclefollowed)
        {
            target = vehiclefollowed;
            // In a vehicle the rig aims at lookAtTarget every frame instead of holding zero
            // rotation.
            transform.LookAt(lookAtTarget);
        }
        
        
        // head boobing
        if (headBoobingActive && running && 
            PlayerAnimatorController.Instance.animator.GetFloat(Keys.PlayerAnimatorKeys.SPEED) >= 0.68f && !GameController.LocalPlayer.Jump.Active)
        {
            
            float multiplier = PlayerAnimatorController.Instance.animator.GetFloat(Keys.PlayerAnimatorKeys.SPEED) * amplitudeMultiplier;

            // Cosine at half frequency on x and sine at full frequency on y trace a figure-eight.
            // With frequency 21, the side sway repeats about every 0.6 s and the vertical one
            // about every 0.3 s.
            Vector3 difference = new Vector3(Mathf.Cos(Time.time * frequency / 2f) * multiplier, -(Mathf.Sin(Time.time * frequency) * multiplier), 0f);
            // y is clamped to 0.2..1 and z is set outright to RunningCamZOffset, so bobbing cannot
            // drift far.
            Vector3 curPosition = new Vector3(transform.localPosition.x + difference.x, Mathf.Clamp(transform.localPosition.y + difference.y, 0.2f, 1f), RunningCamZOffset);

            // This branch lerps in local space and does not chase the target; the else branch
            // lerps toward the target in world space.
            transform.localPosition = Vector3.Lerp(transform.localPosition, curPosition, lerpSpeed);

            if (useLimitDistance)
            {
                // The limit point is pushed by the same z offset, so the limiter agrees with the
                // bobbing position.
                limitDistance(target.position + target.TransformDirection(limitOffset + new Vector3(0,0, RunningCamZOffset)));
            }

        }
        else
        {
            // lerpSpeed is a per-frame fraction, so catch-up depends on frame rate; at 0.125 the
            // gap shrinks by 12.5% each frame.
            transform.position = Vector3.Lerp(transform.position, target.position, lerpSpeed);

            if (useLimitDistance)
            {
                limitDistance(target.position + target.TransformDirection(limitOffset));
            }
        }
    }

    public void SetHeadBoobing(bool active)
    {
        headBoobingActive = active;
    }

    /// <summary>
    /// Moves the rig toward target just far enough to sit exactly maxDistance away; at distance 1.5
    /// with maxDistance 1 it moves 0.5 along the line.
    /// </summary>
    private void limitDistance(Vector3 target)
    {
        float dis = Vector3.Distance(target, transform.position);
        if (dis > maxDistance)
        {
            Vector3 dif = target - transform.position;
            dif.Normalize();
            dif *= dis - maxDistance;
            transform.position += dif;
        }
    }

    /// <summary>
    /// Increases lerp speed for 1 second from now.
    /// </summary>
    public void IncreaseLerpSpeed()
    {
        lerpSpeed = 0.5f;

        // stop coroutine if it already exists
        if (revertLerpSpeedCor != null)
            StopCoroutine(revertLerpSpeedCor);

        // Restarting the coroutine makes the one-second window count from the latest call.
        revertLerpSpeedCor = StartCoroutine(RevertLerpSpeed());
    }

    public void UpdateCameraRunning()
    {
        running = true;

        // SetTarget(this) tags the tween so that DOTween.Kill(this) in UpdateCameraNeutral can
        // stop it.
        DOTween.To(() => lerpSpeed, x => lerpSpeed = x, lerpSpeedFast, 3).SetTarget(this);
        followed.transform.localPosition = crouchingRunningCameraPos;
    }
    public void UpdateCameraNeutral()
    {
        running = false;

        // The tween is killed first; otherwise it would overwrite the slow value set next.
        DOTween.Kill(this);
        lerpSpeed = LerpSpeedSlow;
        followed.transform.localPosition = neutralCameraPos;
    }


    private IEnumerator RevertLerpSpeed()
    {
        yield return new WaitForSeconds(1);

        // Eases back over 3 seconds; this tween is not tagged with this, so UpdateCameraNeutral's
        // Kill does not stop it.
        DOTween.To(() => lerpSpeed, x => lerpSpeed = x, LerpSpeedSlow, 3);
        revertLerpSpeedCor = null;
    }
}
