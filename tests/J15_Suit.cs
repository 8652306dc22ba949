using System.Reflection;
using Evlemex.OccupyMars.Radiation;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J15: the suit (PlayerAndSuitParams) on the game clock's ticks: the 10-minute tick drains the energy of the
/// battery in the suit and its charge follows; a radiation area entered (its trigger, as the physics engine calls it)
/// raises the radiation over the border and takes health each minute; the battery taken out with no spare leaves the
/// suit at 0 energy and starts the energy warning.</summary>
public class J15_Suit : EngineTest
{
    [Fact]
    public void TicksDrainTheBatteryRadiationAreaHurtsAndNoBatteryWarns()
    {
        var scene = GameScene.Build(90);
        var battery = new SavableItem(scene.AddItem("SuitBattery", 3, 1, GameScene.Float("Durability", 100f)));
        battery.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = 50f });
        scene.BatterySlots.ItemHolders[0].SetItem(battery);
        float half = scene.Suit.maxEnergy / 2;
        Assert.Equal(half, scene.Suit.energy.Get());

        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        float energy = scene.Suit.energy.Get();
        Assert.InRange(energy, half - 1f, half - 0.01f);
        Assert.Equal(energy / scene.Suit.maxEnergy * 100f, battery.GetPropertyValue("Durability").Float.Current, 3);

        // Outside, with the suit powered, the ground radiation stays under the border: no damage.
        float health = scene.Player.Health.Get();
        MainTimeControler.MinuteUpdate(11, 8);
        Assert.True(scene.Suit.radiation.Get() < 49f);
        Assert.Equal(health, scene.Player.Health.Get());

        var areaGo = new GameObject("RadiationArea");
        var area = areaGo.AddComponent<RadiationArea>();
        Set(area, "constantRadiation", true);
        Set(area, "radiationValueOnCenter", 100f);
        Frames(1);
        typeof(RadiationArea).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(area, new object[] { scene.Player.GetComponent<CharacterController>() });
        Assert.Contains(area, scene.Suit.RadiationAreas);
        MainTimeControler.MinuteUpdate(12, 8);
        Assert.True(scene.Suit.radiation.Get() > 49f);
        Assert.True(scene.Player.Health.Get() < health);

        // The battery taken out, no spare: no energy and the warning.
        scene.BatterySlots.ItemHolders[0].SetItem(null);
        Frames(2);
        Assert.Equal(0f, scene.Suit.energy.Get());
        Assert.True(Get<bool>(scene.WarningPanel, "isEnergy"));
    }
}
