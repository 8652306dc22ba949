using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>
/// J23: the power grid's running totals and the battery sum the hourly tick ends with. Narrower start than
/// MainTimeControler: PowerManager's Add/Remove ledger and calculateMagazine (the last step of HourUppdate), since the
/// full tick needs the sky, weather and sun objects of a whole scene.
/// </summary>
public class J23_PowerTick : EngineTest
{
    [Fact]
    public void TotalsAreRunningSumsAndOnlyBatteriesCountAsStore()
    {
        var events = new UnityEngine.GameObject("GameEvents").AddComponent<GameEvents>();
        Assert.Same(events, MonoSingleton<GameEvents>.Instance);
        var produced = new List<(SubstanceType, float)>();
        var magazine = new List<(SubstanceType, float)>();
        events.OnChangedMaxSubstanceProducedDay += (s, v) => produced.Add((s, v));
        events.OnSubstanceMagazineChanged += (s, v) => magazine.Add((s, v));

        var power = new PowerManager();
        power.AddProduceSubstanceDay(SubstanceType.Water, 30f);
        power.AddProduceSubstanceDay(SubstanceType.Power, 20f);
        power.RemoveProduceSubstanceDay(SubstanceType.Power, 30f);
        power.AddConsumeSubstanceNight(SubstanceType.Power, 12f);
        Assert.Equal(20f, power.maxProducePowerDay);
        Assert.Equal(12f, power.maxConsumePowerNight);
        // Every change is reported as power, with the new total.
        Assert.Equal(new[] { (SubstanceType.Power, 30f), (SubstanceType.Power, 50f), (SubstanceType.Power, 20f) }, produced);

        var sources = Get<IList>(power, "conectedSources");
        foreach (var charge in new[] { 120f, 80.5f })
        {
            var go = new GameObject("Battery");
            go.SetActive(false); // a placed piece before its build completes: no panel wiring runs
            var battery = go.AddComponent<BatteryContainer>();
            battery.currentAcumulatedPower = charge;
            sources.Add(battery);
        }
        var switchGo = new GameObject("Switch");
        switchGo.SetActive(false);
        sources.Add(switchGo.AddComponent<PowerContainer>());

        power.calculateMagazine();
        Assert.Equal(200.5f, power.allMagazinePower);
        Assert.Equal((SubstanceType.Power, 200.5f), magazine[magazine.Count - 1]);
    }
}
