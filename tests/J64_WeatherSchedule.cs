using System.Linq;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>
/// J64: in free play the clock's hours (MainTimeControler's hour event → WeatherEventSystem → WeatherEventInvoker.UpdateHour)
/// count down to the next weather event: 6, 3 and 1 hours before it the player is warned (the warning icon, the message)
/// and the wind rises; at zero the event starts (StartWeather: the sandstorm's effect on, sleep refused) for a duration
/// from its settings, and the next interval is drawn; its 10-minute ticks run out and it stops (StopWeather).
/// </summary>
public class J64_WeatherSchedule : EngineTest
{
    [Fact]
    public void HoursCountDownWarnStartTheWeatherAndItStops()
    {
        Freeplay.Data.FreeplayStartConditions.INTENSIFICATION_WEATHER = 1;   // the new game's weather picked in the menu: intervals doubled
        var scene = GameScene.Build(mode: GameMode.FreePlay);
        var sandstorm = Get<System.Collections.Generic.List<WeatherSettings>>(scene.Weather, "weatherSettings").OfType<SandstormSettings>().First();
        Set(sandstorm, "minTimeToPlayEvent", 4);   // the asset's duration: 4 ten-minute ticks
        Set(sandstorm, "maxTimeToPlayEvent", 5);
        var invoker = scene.Weather.WeatherEventInvoker;
        var info = scene.InfoPanel;   // the helmet's message panel
        var wind = WindManager.Instance;
        var icon = Get<Animator>(WarningIconsView.Instance.WarningIcons.Find(i => i.IconType == sandstorm.WarningIconType), "iconAnimator");
        Assert.InRange(invoker.TillNextEvent, 60, 79);

        void Tick(int frames = 7) { int m = scene.Clock.Hour * 60 + scene.Clock.Minute + 10; scene.Clock.updateFromForce(m / 60 % 24, m % 60); Frames(frames); }
        void Hour() { for (int i = 0; i < 6; i++) Tick(i < 5 ? 1 : 7); }
        while (invoker.TillNextEvent > 7) Hour();
        Assert.Equal(WeatherType.NONE, invoker.ChosenEvent);
        Assert.False(icon.GetBool("ShowIcon"));

        // Six hours before: the event is drawn and the player warned; then again at 3 and 1 (the messages queue on the busy panel).
        int Warnings() => info.messageQueue.Count(m => m.messageType == InfoPanelManager.MType.Warning);
        Hour();
        Assert.Equal(6, invoker.TillNextEvent);
        Assert.Equal(WeatherType.SAND_STORM, invoker.ChosenEvent);
        Assert.True(icon.GetBool("ShowIcon"));
        int warned = Warnings();
        Hour();
        Hour();
        Assert.Equal(warned, Warnings());
        Hour();
        Assert.Equal(warned + 1, Warnings());
        float calm = wind.WindRatio;
        Hour();
        Hour();
        Assert.Equal(1, invoker.TillNextEvent);
        Assert.Equal(warned + 2, Warnings());
        Assert.Equal(WeatherType.NONE, scene.Weather.CurrentEvent);

        // The hour it comes: the sandstorm starts for 4 ticks, sleep refused, and the next interval is drawn.
        Hour();
        Assert.Equal(WeatherType.SAND_STORM, scene.Weather.CurrentEvent);
        Assert.True(scene.Weather.GetComponentInChildren<SandStormAuraPart>().partBeforeStorm.GetComponent<ParticleSystem>().isPlaying);   // the storm coming up
        Assert.False(scene.DayCycle.CanSleep);
        Assert.True(wind.WindRatio > calm);   // risen over its last hour
        Assert.Equal(WeatherType.NONE, invoker.ChosenEvent);
        Assert.InRange(invoker.TillNextEvent, 120, 159);
        Tick();   // its starting tick counted, two more: still on; the fourth: over
        Tick();
        Assert.Equal(WeatherType.SAND_STORM, scene.Weather.CurrentEvent);
        Tick();
        Assert.Equal(WeatherType.NONE, scene.Weather.CurrentEvent);
        Assert.True(scene.DayCycle.CanSleep);
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));

        // A thunderstorm from the console (StartWeather, StopWeather), stopped and started again within its 5 s burst
        // interval: one burst of 3 bolts each interval, the stopped storm's bolts end with it.
        var thunder = Get<System.Collections.Generic.List<WeatherSettings>>(scene.Weather, "weatherSettings").OfType<ThunderSettings>().First();
        var bolt = new GameObject("Bolt");   // the bolt prefab (an asset); a bolt goes 1 s after it falls
        bolt.AddComponent<Thunder2>().StartPoint = new GameObject("Start").transform;
        bolt.SetActive(false);
        Set(thunder, "thunderPrefab", bolt);
        Set(thunder, "thunderCount", 3);
        Set(thunder, "thunderInterval", 5f);
        scene.Weather.StartWeather(WeatherType.THUNDER_STORM, 5);
        EngineHost.Frame(0.1f);
        scene.Weather.StopWeather();
        scene.Weather.StartWeather(WeatherType.THUNDER_STORM, 5);
        for (int i = 0; i < 55; i++) EngineHost.Frame(0.1f);
        Assert.Equal(3, Object.FindObjectsOfType<Thunder2>().Length);
    }

    [Fact]
    public void WindStaysCalmAfterASolarStorm()
    {
        var scene = GameScene.Build(mode: GameMode.FreePlay);
        var wind = WindManager.Instance;
        void Tick() { int m = scene.Clock.Hour * 60 + scene.Clock.Minute + 10; scene.Clock.updateFromForce(m / 60 % 24, m % 60); Frames(7); }
        Tick();   // the calm wind drifts off 1
        scene.Weather.StartWeather(WeatherType.SOLAR_STORM, 5);   // from the console
        Tick();
        scene.Weather.StopWeather();
        for (int i = 0; i < 3; i++)
        {
            Tick();
            Assert.InRange(wind.WindRatio, 0.8f, 1.2f);   // no windy weather: no slow-down from a heavy wind
        }
    }
}
