using Xunit;

/// <summary>J16: PlayerDayCycle on the game clock (UniStorm's minutes → MainTimeControler): each 10-minute tick adds a
/// tick awake and the tired warning fires once the player has been awake over 13.6 hours; a temperature under the
/// cold limit hurts the player every second minute, and a mild one does not.</summary>
public class J16_FatigueCold : EngineTest
{
    [Fact]
    public void AwakeTicksTireThePlayerAndColdHurts()
    {
        var scene = GameScene.Build(90);
        Set(scene.DayCycle, "overnightDamge", 40f); // the scene's setting: health a cold night takes
        scene.DayCycle.HoursAwake = 80; // as a save loads it: 13 h 20 min awake
        scene.Clock.updateFromForce(8, 10);
        Frames(10);
        Assert.Equal(81, scene.DayCycle.HoursAwake);
        Assert.False(Get<bool>(scene.WarningPanel, "isSleep")); // 13.5 h: not yet tired
        scene.Clock.updateFromForce(8, 20);
        Frames(10);
        Assert.Equal(82, scene.DayCycle.HoursAwake);
        Assert.True(Get<bool>(scene.WarningPanel, "isSleep"));

        // A mild hour: the minutes pass without damage.
        float health = scene.Player.Health.Get();
        scene.Clock.updateFromForce(8, 21);
        scene.Clock.updateFromForce(8, 22);
        Assert.Equal(health, scene.Player.Health.Get());

        // The next hour at -60 °C (the cold limit is -40): every second minute takes health.
        scene.Clock.TemperatureByHour[9] = -60;
        scene.Clock.updateFromForce(9, 1);
        float afterFirst = scene.Player.Health.Get();
        scene.Clock.updateFromForce(9, 2);
        float afterSecond = scene.Player.Health.Get();
        Assert.Equal(health, afterFirst);
        Assert.True(afterSecond < health);
        scene.Clock.updateFromForce(9, 3);
        Assert.Equal(afterSecond, scene.Player.Health.Get());
        scene.Clock.updateFromForce(9, 4);
        Assert.Equal(afterSecond - (health - afterSecond), scene.Player.Health.Get(), 3);
    }
}
