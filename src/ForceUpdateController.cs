using System;
using System.Collections;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// Fast-forwards game time while the player sleeps. Time is skipped in 10-minute steps up to a
/// wake time; each step moves the clock and runs the same work the normal 10-minute tick does
/// (power and water networks, water and miner spots, greenhouses, hourly hacking cooldowns) plus
/// MainTimeControler's force events; a new day moves the calendar as the clock does. Normal
/// ticking is paused while isForceStarted. Steps are spread over frames (stepDelay apart) unless
/// the skip is made instant.
/// </summary>
[Serializable]
public class ForceUpdateController
{
    private const int STEP_MINUTES = 10;

    /// <summary>Real seconds between two skipped 10-minute steps (0 while instant).</summary>
    public float stepDelay = 0.05f;

    public bool isForceStarted;

    private int howManyTimes;
    private bool instant;
    private Coroutine forceCoroutine;

    /// <summary>How many 10-minute steps the current (or last computed) skip takes.</summary>
    public int HowManyTimes => howManyTimes;

    /// <summary>
    /// Works out how many 10-minute steps lie between now and hour:minute (wrapping over
    /// midnight; the same time means a full day). Example: 22:00 to 7:00 is 54 steps.
    /// </summary>
    public void calculateHowManyTimes(int hour, int minute)
    {
        var unistorm = GameControllerSecond.unistorm;
        int now = unistorm.Hour * 60 + unistorm.Minute;
        int target = hour * 60 + minute;
        int duration = target - now;
        if (duration <= 0)
        {
            duration += 24 * 60;
        }
        howManyTimes = Mathf.CeilToInt(duration / (float)STEP_MINUTES);
    }

    /// <summary>The skip's length in game minutes.</summary>
    public int getTargetDurationMin()
    {
        return howManyTimes * STEP_MINUTES;
    }

    /// <summary>Starts skipping to hour:minute; onEnd runs once the wake time is reached.</summary>
    public void startForceUpdate(int hour, int minute, Action onEnd)
    {
        if (isForceStarted)
            return;

        calculateHowManyTimes(hour, minute);
        instant = false;
        isForceStarted = true;
        forceCoroutine = DataManager.Instance.StartCoroutine(ForceUpdateEnumerator(hour, minute, onEnd));
    }

    /// <summary>Finishes the running skip without waiting between steps.</summary>
    public void changeToInstant()
    {
        instant = true;
    }

    private IEnumerator ForceUpdateEnumerator(int hour, int minute, Action onEnd)
    {
        var unistorm = GameControllerSecond.unistorm;
        int steps = howManyTimes;
        int clock = unistorm.Hour * 60 + unistorm.Minute;
        int hourCounter = unistorm.Hour;

        for (int i = 0; i < steps; i++)
        {
            int next = clock + STEP_MINUTES;
            if (i == steps - 1)
            {
                // The last step lands exactly on the wake time.
                int target = (hour * 60 + minute) % (24 * 60);
                next = clock - clock % (24 * 60) + target;
                if (next <= clock)
                    next += 24 * 60;
            }

            bool newHour = next / 60 != clock / 60;
            bool newDay = next / (24 * 60) != clock / (24 * 60);
            clock = next;
            hourCounter = (clock / 60) % 24;
            if (newDay)
            {
                unistorm.NextDay();
            }
            unistorm.updateFromForce(hourCounter, clock % 60);

            MainTimeControler.forceMinuteEvent?.Invoke();
            MainTimeControler.forceBefore10MinuteEvent?.Invoke();

            MainTimeControler.powerManager.HourUppdate(hourCounter);
            MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.AfterMinutes10Update();
            MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.AfterMinutes10Update();
            MainTimeControler.waterManager.HourUppdate(hourCounter);
            MainTimeControler.gHManager.hourUpdate();
            MainTimeControler.waterManager.doAfterUndergroundWaterManager();

            MainTimeControler.forceAfter10MinuteEvent?.Invoke();
            if (newHour)
            {
                MainTimeControler.forceHourEvent?.Invoke();
                MonoSingleton<GameControllerSecond>.Instance.MinigameObjectController.AfterHourUpdate();
            }
            if (newDay)
            {
                MainTimeControler.forceDayEvent?.Invoke();
            }

            if (!instant && stepDelay > 0f)
            {
                yield return new WaitForSeconds(stepDelay);
            }
        }

        MainTimeControler.powerManager.hourUpdatePanel(hourCounter);
        MainTimeControler.waterManager.hourUpdatePanel(hourCounter);

        isForceStarted = false;
        instant = false;
        forceCoroutine = null;

        MainTimeControler.forceOnEndEvent?.Invoke();
        MainTimeControler.forceOnEndEventDuration?.Invoke(steps * STEP_MINUTES);
        onEnd?.Invoke();
    }
}
