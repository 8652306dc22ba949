/*
 * Acts as a static game clock. MinuteUpdate takes minute and hour counters and raises the
 * per-minute, hourly and daily delegates. Every tenth minute it starts a coroutine that steps the
 * shared power, water and greenhouse managers across several frames. isDay compares the weather
 * system's clock with its configured day and night start times. Updates are skipped while a force
 * update runs or during the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.AI;

public static class MainTimeControler
{
    public delegate void UpdateEvent();
    public delegate void UpdateEventDuration(int durationMin);

    public static UpdateEvent before10MinuteUpdateEvent;
    public static UpdateEvent after10MinuteUpdateEvent;
    public static UpdateEvent OneMinuteUpdateEvent;
    public static UpdateEvent HourUpdateEvent;
    public static UpdateEvent DayUpdateEvent;

    public static UpdateEvent forceMinuteEvent;
    public static UpdateEvent forceHourEvent;
    public static UpdateEvent forceOnEndEvent;
    public static UpdateEvent forceBefore10MinuteEvent;
    public static UpdateEvent forceAfter10MinuteEvent;
    public static UpdateEvent forceDayEvent;
    public static UpdateEventDuration forceOnEndEventDuration;


    /// <summary>
    /// Day runs from StartDayHour:StartDayMinute inclusive up to StartNightHour:StartNightMinute
    /// exclusive. With day at 6:30 and night at 20:00, 6:29 gives false, 6:30 true, 19:59 true and
    /// 20:00 false.
    /// </summary>
    public static bool isDay()
    {
        var unistorm = GameControllerSecond.unistorm;
        // check day
        if (unistorm.Hour > unistorm.StartDayHour)
        {
            if (unistorm.Hour < unistorm.StartNightHour)
            {
                return true;
            }
            else if (unistorm.Hour == unistorm.StartNightHour)
            {
                if (unistorm.Minute < unistorm.StartNightMinute)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        else if (unistorm.Hour == unistorm.StartDayHour)
        {
            if (unistorm.Minute >= unistorm.StartDayMinute)
            {
                return true;
            }
            return false;
        }

        return false;
    }
    /// <summary>
    /// The getter fetches the weather system's sun light transform on the first read and caches it.
    /// Setting null makes the next read fetch it again.
    /// </summary>
    private static Transform sunTransform;
    public static Transform SunTransform
    {
        get
        {
            if (sunTransform == null)
            {
                sunTransform = GameControllerSecond.unistorm.m_SunLight.transform;
            }
            return sunTransform;
        }
        set
        {
            sunTransform = value;
        }
    }

    public static PowerManager powerManager = new PowerManager();
    public static WaterManager waterManager = new WaterManager();
    public static GHManager gHManager = new GHManager();


    public static Transform SunToFallow;

    static int lastMinute;
    public static void MinuteUpdate(int minuteCounter, int hourCounter)
    {

        // && binds tighter than ||, so the tutorial flag alone is enough to skip the tick. The
        // controller null check only guards the force flag.
        if (MonoSingleton<GameControllerSecond>.Instance && MonoSingleton<GameControllerSecond>.Instance.forceUpdateController.isForceStarted || GameControllerSecond.isTutorial)
        {
            return;
        }

        // If the same minute arrives again, nothing fires, so each delegate runs once per distinct
        // minute value.
        if (lastMinute == minuteCounter)
        {
            return;
        }
        lastMinute = minuteCounter;

        if (OneMinuteUpdateEvent != null)
            OneMinuteUpdateEvent();

        // The checks are nested. Ten-minute work runs on multiples of 10, hourly work on multiples
        // of 60, and daily work when hourCounter is also a multiple of 24. For example, minute 60
        // with hour 24 fires all four.
        if (minuteCounter % 10 == 0)
        {

            // This class is static, so the coroutine runs on DataManager. Its first step (the
            // power update) runs now, and the rest runs in later frames. As a result, the hour and
            // day events below fire before most of it.
            DataManager.Instance.StartCoroutine(MinuteUpdateEnumerator(hourCounter));

            if (minuteCounter % 60 == 0)
            {
                if (HourUpdateEvent != null)
                    HourUpdateEvent();

                MonoSingleton<GameControllerSecond>.Instance.MinigameObjectController.AfterHourUpdate();

                if (hourCounter % 24 == 0)
                {
                    if (DayUpdateEvent != null)
                        DayUpdateEvent();
                }
            }
        }

    }

    #region new timer
    /// <summary>
    /// Runs one system per yield, so no single frame does all the work. Power comes first. Then
    /// come the before event, the water and miner spots, water, the greenhouse and underground
    /// water. The power and water panels refresh only after every simulation step.
    /// </summary>
    public static IEnumerator MinuteUpdateEnumerator(int hourCounter)
    {
        // Nothing runs before a game has started or while in the main menu.
        if (!DataManager.Instance.GameStarted || DataManager.Instance.GetMode() == GameMode.MainMenu)
        {
            yield break;
        }

        powerManager.HourUppdate(hourCounter);
        yield return null;
        if (before10MinuteUpdateEvent != null)
            before10MinuteUpdateEvent();

        yield return null;
        MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.AfterMinutes10Update();
        MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.AfterMinutes10Update();
        yield return null;
        waterManager.HourUppdate(hourCounter);
        yield return null;
        gHManager.hourUpdate();

        yield return null;
        waterManager.doAfterUndergroundWaterManager();

        yield return null;
        if (after10MinuteUpdateEvent != null)
            after10MinuteUpdateEvent();
        powerManager.hourUpdatePanel(hourCounter);
        waterManager.hourUpdatePanel(hourCounter);
        // The controller is checked here because several frames have passed since it was last
        // used.
        if (MonoSingleton<GameControllerSecond>.Instance)
        {
            MonoSingleton<GameControllerSecond>.Instance.shouldUpdateMap = false;
        }
    }
    #endregion
}
