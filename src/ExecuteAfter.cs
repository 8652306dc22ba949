/*
 * Static helpers that run an action after a delay or once a condition holds, started as
 * fire-and-forget async void calls. Delay advances by frames through Task.Yield. The other helpers
 * poll through WaitUntil every WAIT_UNTIL_DELAY milliseconds. The cancellation token is checked
 * only after waiting, apart from Delay's loop, so a cancelled wait still polls until its condition
 * is true.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using static Evlemex.OccupyMars.Utils.Keys.Keys;

public class ExecuteAfter
{
    /// <summary>
    /// Polling interval of WaitUntil, in milliseconds.
    /// </summary>
    const int WAIT_UNTIL_DELAY = 20;

    public static async void Delay(float delay, Action action, CancellationToken cancellationToken = default)
    {
        float startTime = Time.time;
        float currentTime = startTime;

        try
        {
            while (currentTime - startTime < delay)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // Elapsed time is the sum of deltaTime across yielded frames, e.g. a delay of 1 at
                // 60 fps takes about 60 iterations.
                currentTime += Time.deltaTime;
                await Task.Yield();
            }
        }
        catch (TaskCanceledException)
        {
        }
      

        // Cancellation during the wait skips the action instead of running it early.
        if (!cancellationToken.IsCancellationRequested)
        { 
            action.Invoke();
        }
     }

    public static async void Condition(Func<bool> condition, Action action, CancellationToken cancellationToken = default)
    {
        await WaitUntil(condition);

        if (!cancellationToken.IsCancellationRequested)
        {
            action.Invoke();
        }
    }

    public static async void HoldObjectState(Action action, CancellationToken cancellationToken = default)
    {
        await WaitUntil(() => PlayerAnimatorController.Instance.IsHoldAnimationActive && !PlayerAnimatorController.Instance.IsRepicking);

        if (!cancellationToken.IsCancellationRequested)
        {
            action.Invoke();
        }
    }

    /// <summary>
    /// This helper takes no token, so the action always runs once the animator reaches the
    /// locomotion state.
    /// </summary>
    public static async void BackToLocomotionState(Action action)
    {
        await WaitUntil(() => PlayerAnimatorController.Instance.animator.GetCurrentAnimatorStateInfo(0).fullPathHash == PlayerAnimatorKeys.LOCOMOTION_HASH);
        action.Invoke();
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        while (!condition.Invoke())
        {
            await Task.Delay(WAIT_UNTIL_DELAY);
        }
    }
}
