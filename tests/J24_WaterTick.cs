using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using Xunit;

/// <summary>
/// J24: water, oxygen and methane keep separate running day/night totals, each broadcast with its own substance;
/// the hour pass with no units ends in zero stores. Narrower start than MainTimeControler: WaterManager itself.
/// </summary>
public class J24_WaterTick : EngineTest
{
    [Fact]
    public void EachSubstanceKeepsItsOwnTotalsAndStoresAreRecounted()
    {
        var events = new UnityEngine.GameObject("GameEvents").AddComponent<GameEvents>();
        Assert.Same(events, MonoSingleton<GameEvents>.Instance);
        var usage = new List<(SubstanceType, float)>();
        var magazine = new List<(SubstanceType, float)>();
        events.OnChangedMaxSubstanceUsageNight += (s, v) => usage.Add((s, v));
        events.OnSubstanceMagazineChanged += (s, v) => magazine.Add((s, v));

        var water = new WaterManager();
        water.AddProduceSubstanceDay(SubstanceType.Water, 10f);
        water.AddProduceSubstanceDay(SubstanceType.Water, 5f);
        water.RemoveProduceSubstanceDay(SubstanceType.Water, 5f);
        water.AddProduceSubstanceDay(SubstanceType.Oxygen, 7f);
        water.AddConsumeSubstanceNight(SubstanceType.Methane, 4f);
        water.AddConsumeSubstanceNight(SubstanceType.Power, 9f);
        Assert.Equal(10f, water.maxProduceWaterDay);
        Assert.Equal(7f, water.maxProduceOxygenDay);
        Assert.Equal(0f, water.maxProduceMethaneDay);
        Assert.Equal(4f, water.maxConsumeMethaneNight);
        // A substance the water grid does not carry changes nothing and reports 0.
        Assert.Equal(new[] { (SubstanceType.Methane, 4f), (SubstanceType.Power, 0f) }, usage);

        water.allMagazineWater = 99f;
        water.HourUppdate(1f);
        water.doAfterUndergroundWaterManager();
        Assert.Equal(0f, water.allMagazineWater);
        Assert.Equal(0f, water.allMagazineOxygen);
        Assert.Equal(0f, water.allMagazineMethane);
    }
}
