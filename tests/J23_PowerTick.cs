using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>
/// J23: the game clock's 10-minute tick (MainTimeControler.MinuteUpdate → PowerManager.HourUppdate) ends by totalling
/// the charge of the batteries placed in the world and broadcasting it; a battery taken away no longer counts. The
/// grid's running day/night totals are plain sums of what units add and remove, each broadcast as power.
/// </summary>
public class J23_PowerTick : EngineTest
{
    [Fact]
    public void TickTotalsThePlacedBatteriesAndTotalsAreRunningSums()
    {
        var scene = GameScene.Build(3);
        var magazine = new List<(SubstanceType, float)>();
        var produced = new List<(SubstanceType, float)>();
        scene.GameEvents.OnSubstanceMagazineChanged += (s, v) => magazine.Add((s, v));
        scene.GameEvents.OnChangedMaxSubstanceProducedDay += (s, v) => produced.Add((s, v));

        var first = Battery(120f);
        var second = Battery(80.5f);
        Frames(2);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        Assert.Equal(200.5f, MainTimeControler.powerManager.allMagazinePower);
        Assert.Equal(200.5f, magazine.FindLast(m => m.Item1 == SubstanceType.Power).Item2);

        second.gameObject.SetActive(false); // taken down
        MainTimeControler.MinuteUpdate(20, 8);
        Frames(10);
        Assert.Equal(120f, magazine.FindLast(m => m.Item1 == SubstanceType.Power).Item2);

        var power = MainTimeControler.powerManager;
        power.AddProduceSubstanceDay(SubstanceType.Water, 30f); // every change is counted as power
        power.AddProduceSubstanceDay(SubstanceType.Power, 20f);
        power.RemoveProduceSubstanceDay(SubstanceType.Power, 30f);
        Assert.Equal(20f, power.maxProducePowerDay);
        Assert.Equal(new[] { (SubstanceType.Power, 30f), (SubstanceType.Power, 50f), (SubstanceType.Power, 20f) }, produced);
    }

    [Fact]
    public void DeviceCabledStraightToAGeneratorIsSupplied()
    {
        GameScene.Build(3);
        var lamp = LampPost();
        GameScene.Cable(GameScene.Generator(6f), lamp);
        var unplugged = LampPost();
        GameScene.Cable(GameScene.Generator(6f), unplugged).ForceDisconnect(); // the generator's end pulled out
        Frames(2);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        Assert.Equal(0.5f, lamp.getValueGained(), 3); // 3 an hour, a tenth of it
        Assert.True(lamp.haveSupply());
        Assert.Equal(0f, unplugged.getValueGained());
        Assert.False(unplugged.haveSupply());
    }

    static SinglePowerDevice LampPost()
    {
        var go = new GameObject("LampPost");
        go.SetActive(false);
        var lamp = go.AddComponent<SinglePowerDevice>();
        lamp.isConsume = true;
        lamp.valuePerHour = 3f;
        go.SetActive(true);
        return lamp;
    }

    /// <summary>A battery as its prefab holds it: build steps, its panel, in and out hubs.</summary>
    static BatteryContainer Battery(float charge)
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
        foreach (var side in new[] { "inHub", "outHub" })
        {
            var hubGo = new GameObject(side);
            hubGo.transform.SetParent(go.transform);
            var hub = hubGo.AddComponent<PowerHubManager>();
            hub.currentDeviceObj = go;
            Set(battery, side, hub);
        }
        go.SetActive(true);
        return battery;
    }
}
