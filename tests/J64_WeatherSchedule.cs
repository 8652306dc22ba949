using System.Collections.Generic;
using System.Reflection;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core;
using Freeplay.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// J64 (schedule part): WeatherEventInvoker.Initialize draws the first interval, UpdateHour counts game hours and,
/// when the interval is up, starts the chosen weather (OnWeatherEventStarted with a duration from its settings) and
/// draws the next interval scaled by the free-play intensification; campaign mode schedules nothing; the schedule
/// is saved and loaded (EnviroData weatherTypeData). Narrowed: hours inside the 6-hour warning window (notification,
/// sound, wind) are not run here; the test starts where more than 6 hours are left.
/// </summary>
public class J64_WeatherSchedule : EngineTest
{
    static void SetMode(GameMode mode)
        => typeof(DataManager).GetField("currentMode", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, mode);

    static void Call(object target, string method)
        => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    public override void Dispose()
    {
        SetMode(default(GameMode));
        DataManager.Instance = null;
        base.Dispose();
    }

    [Fact]
    public void HoursCountDownThenTheWeatherStartsAndTheNextIntervalIsDrawn()
    {
        var dmObject = new GameObject("DataManager");
        dmObject.SetActive(false);
        DataManager.Instance = dmObject.AddComponent<DataManager>();
        SetMode(GameMode.FreePlay);
        FreeplayStartConditions.INTENSIFICATION_WEATHER = 1;

        var sandstorm = ScriptableObject.CreateInstance<SandstormSettings>();
        Set(sandstorm, "minTimeToPlayEvent", 4);
        Set(sandstorm, "maxTimeToPlayEvent", 5);
        var invoker = new WeatherEventInvoker(
            new Dictionary<WeatherType, WeatherSettings> { { WeatherType.SAND_STORM, sandstorm } },
            ScriptableObject.CreateInstance<WeatherEventProbabilitySettings>());
        invoker.Initialize();
        try
        {
            Assert.InRange(invoker.TillNextEvent, 60, 79);

            var started = new List<WeatherEventInvoker.WeatherInvokeData>();
            invoker.OnWeatherEventStarted += d => started.Add(d);
            Set(invoker, "currentTime", 0);
            Set(invoker, "timeTillNextEvent", 10);
            Set(invoker, "chosenEvent", WeatherType.SAND_STORM);
            for (int i = 0; i < 3; i++) invoker.UpdateHour(WeatherType.NONE);
            Assert.Equal(7, invoker.TillNextEvent);
            Assert.Empty(started);

            // Saved, then changed, then loaded back.
            Call(invoker, "Save");
            Assert.Equal(new[] { 3, 10, (int)WeatherType.SAND_STORM }, ES2.LoadArray<int>("EnviroData?tag=weatherTypeData"));
            invoker.ResetCurrentTime();
            Set(invoker, "chosenEvent", WeatherType.NONE);
            Call(invoker, "Load");
            Assert.Equal(7, invoker.TillNextEvent);
            Assert.Equal(WeatherType.SAND_STORM, invoker.ChosenEvent);

            // Campaign: the clock does not move.
            SetMode(GameMode.Campaign);
            invoker.UpdateHour(WeatherType.NONE);
            Assert.Equal(7, invoker.TillNextEvent);
            SetMode(GameMode.FreePlay);

            // The interval runs out: the sandstorm starts for 4 hours, and the next interval is 60-79 doubled.
            Set(invoker, "currentTime", 9);
            invoker.UpdateHour(WeatherType.NONE);
            var e = Assert.Single(started);
            Assert.Equal(WeatherType.SAND_STORM, e.WeatherType);
            Assert.Equal(4, e.Duration);
            Assert.False(e.IsLooped);
            Assert.Equal(WeatherType.NONE, invoker.ChosenEvent);
            Assert.InRange(invoker.TillNextEvent, 120, 159);
        }
        finally { invoker.Dispose(); }
    }
}
