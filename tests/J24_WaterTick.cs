using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>
/// J24: the game clock's 10-minute tick (MainTimeControler.MinuteUpdate → WaterManager.HourUppdate) ends with the
/// stores recounted, substance by substance, from the tanks placed in the world, each broadcast with its own
/// substance; a tank taken away no longer counts. The day/night totals are kept per substance, and a substance the
/// water grid does not carry changes nothing.
/// </summary>
public class J24_WaterTick : EngineTest
{
    [Fact]
    public void TickRecountsEachSubstanceFromThePlacedTanks()
    {
        var scene = GameScene.Build(3);
        var magazine = new Dictionary<SubstanceType, float>();
        scene.GameEvents.OnSubstanceMagazineChanged += (s, v) => magazine[s] = v;

        Tank(SubstanceType.Water, 40f);
        var secondWater = Tank(SubstanceType.Water, 15f);
        Tank(SubstanceType.Oxygen, 25f);
        Frames(2);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        var water = MainTimeControler.waterManager;
        Assert.Equal(55f, water.allMagazineWater);
        Assert.Equal(25f, water.allMagazineOxygen);
        Assert.Equal(0f, water.allMagazineMethane);
        Assert.Equal(55f, magazine[SubstanceType.Water]);
        Assert.Equal(25f, magazine[SubstanceType.Oxygen]);

        secondWater.gameObject.SetActive(false); // taken down
        MainTimeControler.MinuteUpdate(20, 8);
        Frames(10);
        Assert.Equal(40f, magazine[SubstanceType.Water]);

        water.AddProduceSubstanceDay(SubstanceType.Water, 10f);
        water.AddProduceSubstanceDay(SubstanceType.Oxygen, 7f);
        water.AddProduceSubstanceDay(SubstanceType.Power, 9f);
        Assert.Equal(10f, water.maxProduceWaterDay);
        Assert.Equal(7f, water.maxProduceOxygenDay);
        Assert.Equal(0f, water.maxProduceMethaneDay);
    }

    [Fact]
    public void DestroyedPlacedTankNoLongerCounts()
    {
        var scene = GameScene.Build();
        var prefab = BuildingPieces.Plain("WaterTank"); // a storage tank with an in and an out hub
        var device = prefab.gameObject.AddComponent<SingleWaterDevice>();
        device.isStore = true;
        J22_CablesAndPipes.Hubs(device);
        GameScene.Deserialized(prefab.gameObject);
        var first = BuildingPieces.Place(scene, prefab, Vector3.zero).GetComponent<SingleWaterDevice>();
        var second = BuildingPieces.Place(scene, prefab, new Vector3(10, 0, 0)).GetComponent<SingleWaterDevice>();
        first.storeValue.Set(40f);
        second.storeValue.Set(15f);
        Object.Destroy(first.gameObject);
        Frames(2);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        Assert.Equal(15f, MainTimeControler.waterManager.allMagazineWater);
    }

    /// <summary>A storage tank as its prefab holds it, filled with <paramref name="amount"/>.</summary>
    static SingleWaterDevice Tank(SubstanceType substance, float amount)
    {
        var go = new GameObject(substance + " tank");
        go.SetActive(false);
        var tank = go.AddComponent<SingleWaterDevice>();
        tank.isStore = true;
        tank.substanceType = substance;
        tank.storeValue.Set(amount);
        go.SetActive(true);
        return tank;
    }
}
