using System.Reflection;
using Evlemex.OccupyMars.Radiation;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J15: the suit (PlayerAndSuitParams) on the game clock's ticks: the 10-minute tick drains the energy of the
/// battery in the suit and its charge follows; a radiation area entered (its trigger, as the physics engine calls it)
/// raises the radiation over the border and takes health each minute; the battery taken out with no spare leaves the
/// suit at 0 energy and starts the energy warning; with auto-change on, a flat battery is swapped at the tick for the
/// fullest spare from the backpack or hotbar, the flat one going to its slot.</summary>
public class J15_Suit : EngineTest
{
    [Fact]
    public void TicksDrainTheBatteryRadiationAreaHurtsAndNoBatteryWarns()
    {
        var scene = GameScene.Build(90);
        var kind = scene.AddItem("SuitBattery", 3, 1, GameScene.Float("Durability", 100f));
        SavableItem Battery(float percent)
        {
            var b = new SavableItem(kind);
            b.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = percent });
            return b;
        }
        var battery = Battery(50f);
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

        // Auto-change unlocked: a battery running flat is swapped for the fullest spare (backpack 80, hotbar 90) at the
        // tick, and the flat one goes into the spare's slot.
        scene.Suit.UnlockAutoChange();
        var flat = Battery((half - energy) / scene.Suit.maxEnergy * 50f); // half of one tick's draw left
        var spare = Battery(90f);
        scene.BatterySlots.ItemHolders[0].SetItem(flat);
        scene.Backpack.TryAddItem(Battery(80f));
        scene.HotbarContainer.ItemHolders[1].SetItem(spare);
        MainTimeControler.MinuteUpdate(20, 8);
        Frames(10);
        Assert.Same(spare, scene.BatterySlots.ItemHolders[0].CurrentItem);
        Assert.Same(flat, scene.HotbarContainer.ItemHolders[1].CurrentItem);
        Assert.Equal(0f, flat.GetPropertyValue("Durability").Float.Current);
        Assert.InRange(scene.Suit.energy.Get(), scene.Suit.maxEnergy * 0.8f, scene.Suit.maxEnergy * 0.9f);
    }
}
