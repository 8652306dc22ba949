using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>
/// J23: the game clock's 10-minute tick (MainTimeControler.MinuteUpdate → PowerManager.HourUppdate) supplies the cabled
/// units: a battery cabled to a generator is charged by the generator's tenth-hour output, a battery feeding a lamp is
/// drawn by what the lamp takes; the tick ends by totalling the batteries' charge and broadcasting it (a battery taken
/// away no longer counts); a battery feeding a base room that needs more than it gives is drawn by all it gives. A lamp fed on a tick gets nothing once the player pulls the generator's end of its cable.
/// </summary>
public class J23_PowerTick : EngineTest
{
    [Fact]
    public void TickChargesAndDrawsTheCabledBatteriesAndTotalsThem()
    {
        var scene = GameScene.Build(3);
        var magazine = new List<float>();
        scene.GameEvents.OnSubstanceMagazineChanged += (s, v) => { if (s == SubstanceType.Power) magazine.Add(v); };

        var charged = Battery(120f);
        GameScene.Cable(GameScene.PowerSocket(GameScene.Generator(6f), false), Socket(charged.inHub));
        var drawn = Battery(80.5f);
        drawn.valuePowerOut = 6f;   // its output, as set on its panel
        var lamp = LampPost();
        GameScene.Cable(Socket(drawn.outHub), GameScene.PowerSocket(lamp, true));
        Frames(2);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        Assert.Equal(121f, charged.currentAcumulatedPower, 3);   // 6 an hour, a tenth of it
        Assert.Equal(0.5f, lamp.getValueGained(), 3);            // 3 an hour
        Assert.Equal(80f, drawn.currentAcumulatedPower, 3);
        Assert.Equal(201f, MainTimeControler.powerManager.allMagazinePower, 3);
        Assert.Equal(201f, magazine[^1], 3);

        Object.Destroy(drawn.gameObject); // taken down
        Frames(1);
        MainTimeControler.MinuteUpdate(20, 8);
        Frames(10);
        Assert.Equal(122f, magazine[^1], 3);
    }

    [Fact]
    public void DeviceCabledStraightToAGeneratorIsSuppliedUntilUnplugged()
    {
        var scene = GameScene.Build(3);
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        var lamp = LampPost();
        var cable = GameScene.Cable(GameScene.Generator(6f), lamp);
        Frames(2);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        Assert.Equal(0.5f, lamp.getValueGained(), 3); // 3 an hour, a tenth of it
        Assert.True(lamp.haveSupply());

        cable.OnInteract(scene.Player); // the player pulls the generator's end out
        Frames(2);
        MainTimeControler.MinuteUpdate(20, 8);
        Frames(10);
        Assert.Equal(0f, lamp.getValueGained());
        Assert.False(lamp.haveSupply());
    }

    [Fact]
    public void ABatteryFeedingARoomThatNeedsMoreIsDrawnByWhatItGives()
    {
        var scene = GameScene.Build(3);
        var room = GameScene.Room("Lab"); // a base room drawing 12 an hour: 2 a tick
        var parameters = room.GetComponent<PieceParameters>();
        room.GetComponent<SinglePowerDevice>().isConsume = true;
        room.GetComponent<SinglePowerDevice>().valuePerHour = 12f;
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        room.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(2);
        var battery = Battery(80f);
        battery.valuePowerOut = 6f; // 1 a tick, less than the room needs
        GameScene.Cable(Socket(battery.outHub), GameScene.PowerSocket(parameters.powerDevice, true));
        Frames(2);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        Assert.Equal(1f, parameters.powerDevice.getValueGained(), 3); // all the battery gives
        Assert.Equal(79f, battery.currentAcumulatedPower, 3);         // and the battery is drawn by it
    }

    static Socket Socket(PowerHubManager hub) => hub.GetComponentInChildren<Socket>();

    internal static SinglePowerDevice LampPost()
    {
        var go = new GameObject("LampPost");
        go.SetActive(false);
        var lamp = go.AddComponent<SinglePowerDevice>();
        lamp.isConsume = true;
        lamp.valuePerHour = 3f;
        go.SetActive(true);
        return lamp;
    }

    /// <summary>A battery as its prefab holds it: build steps, its panel, in and out hubs with their sockets.</summary>
    internal static BatteryContainer Battery(float charge)
    {
        var go = new GameObject("Battery");
        go.SetActive(false);
        var build = go.AddComponent<BuildStepByStep>();
        build.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        build.m_BuildStage.BuildingStages.AddRange(new Object[] { null, null });
        var battery = go.AddComponent<BatteryContainer>();
        battery.currentAcumulatedPower = charge;
        battery.panelObj = new GameObject("Panel");
        battery.panelObj.transform.SetParent(go.transform);
        battery.panelObj.AddComponent<PowerContainerPanel>();
        GameScene.PowerSocket(battery, true);
        GameScene.PowerSocket(battery, false);
        go.SetActive(true);
        return battery;
    }
}
