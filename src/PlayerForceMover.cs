/*
 * Walks the player toward a target in short async steps while input is reset to defaults and mouse
 * input is off, then restores both. On arrival it runs the callback and unblocks walk-direction
 * updates once the player is back in locomotion. On timeout it unblocks them at once and pushes a
 * red blocked-path message.
 */
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Evlemex.OccupyMars.Utils.Implementations;
using Evlemex.OccupyMars.Utils.Keys;
using UltimateSurvival;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;

[RequireComponent(typeof(CharacterController), typeof(CCDrivenController), typeof(PlayerAnimationController))]
public class PlayerForceMover : MonoBehaviour
{
    private CharacterController characterController;
    private PlayerAnimationController animationController;
    /// <summary>
    /// Milliseconds awaited before each movement step.
    /// </summary>
    private int delay = 10;
    /// <summary>
    /// Total measured milliseconds of waiting before the move gives up.
    /// </summary>
    private int timerLimit = 1500;
    private const float MOVEMENT_SPEED_MULTIPLIER = 1.2f;
    private Vector3 previousPosition;

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        animationController = GetComponent<PlayerAnimationController>();
    }

    /// <summary>
    /// Measures the distance after passing both positions through FlatVector.Get; offset is the
    /// arrival radius, 1.2 by default.
    /// </summary>
    private bool ReachedDestination(Vector3 destination, float offset)
        => Vector3.Distance(FlatVector.Get(destination), FlatVector.Get(transform.position)) <= offset;

    public async void ForceMoveTo(Vector3 target, Action OnDestinationReached, float offset = 1.2f)
    {
        ToggleComponents(false);
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setDefaultInput();
        GameController.LocalPlayer.GetComponent<PlayerData>().ChangeMouseInput(false);

        // Walk direction is written here directly, while ToggleComponents(false) has set
        // BlockWalkDirectionSet.
        PlayerAnimatorController.Instance.animator.SetFloat(Keys.PlayerAnimatorKeys.WALK_DIRECTION, 0.3f);
        long timer = 0;
        bool reachedDestination = false;

        // The timer adds the real elapsed time of each delay, so with a delay of 10 ms the loop
        // runs at most about 150 steps before reaching 1500 ms.
        while (!reachedDestination && timer < timerLimit)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            await Task.Delay(delay);
            timer += stopwatch.ElapsedMilliseconds;
            var directionToMove = (target - transform.position).normalized;
            // Y is zeroed after normalizing, so motion stays horizontal but slows when the target
            // is higher or lower than the player.
            directionToMove.y = 0;
            characterController.Move(directionToMove * MOVEMENT_SPEED_MULTIPLIER * Time.deltaTime);
            reachedDestination = ReachedDestination(target, offset);
        }

        PlayerAnimatorController.Instance.animator.SetFloat(Keys.PlayerAnimatorKeys.WALK_DIRECTION, 0);
        
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setPlayerMovementInput();
        GameController.LocalPlayer.GetComponent<PlayerData>().ChangeMouseInput(true);

        if (!reachedDestination)
        {
            ToggleComponents(true);
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(string.Format(Language.Get(KeyTranslation.BlockedPath)), Values.NotificationValue.LOW_PRIORITY, false, Color.red);
            return;
        }

        OnDestinationReached?.Invoke();
        ExecuteAfter.BackToLocomotionState(() => ToggleComponents(true));
    }

    private void ToggleComponents(bool active)
    {
        animationController.BlockWalkDirectionSet = !active;
    }
}
