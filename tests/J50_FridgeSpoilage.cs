using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// J50: each 10-minute tick a fridge spends without cooling is counted; subscribing hands the count on once and
/// restarts it. Narrower start: the fridge's build completion needs the inventory and power scene, so the test
/// drives the tick handler (TimeUpdate, what MainTimeControler.after10MinuteUpdateEvent calls) on a fridge with
/// freezing blocked, and the hand-on with an empty fridge container.
/// </summary>
public class J50_FridgeSpoilage : EngineTest
{
    [Fact]
    public void TicksWithoutCoolingAreCountedAndHandedOnOnce()
    {
        var go = new GameObject("Fridge");
        go.SetActive(false);
        var build = go.AddComponent<BuildStepByStep>();
        var fridge = go.AddComponent<Fridge>();
        Set(fridge, "bStepBStep", build);
        Set(fridge, "blockFreezing", true);
        Set(fridge, "ContainerFridge", go.AddComponent<UltimateSurvival.GUISystem.ItemContainer>());
        go.SetActive(true);

        var tick = typeof(Fridge).GetMethod("TimeUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int i = 0; i < 6; i++) tick.Invoke(fridge, null); // one hour
        Assert.Equal(6, fridge.HowManyUpdatesWithoutElectricity);

        fridge.subscribeEvent();
        Assert.Equal(0, fridge.HowManyUpdatesWithoutElectricity);
        tick.Invoke(fridge, null);
        fridge.subscribeEvent(); // still subscribed: nothing handed on
        Assert.Equal(1, fridge.HowManyUpdatesWithoutElectricity);
        fridge.unSubscribeEvent();
        fridge.subscribeEvent();
        Assert.Equal(0, fridge.HowManyUpdatesWithoutElectricity);
    }
}
