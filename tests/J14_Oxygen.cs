using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J14: the game clock's 10-minute tick (MainTimeControler.MinuteUpdate → PlayerOxygenUsage.OxygenUpdate)
/// draws the player's breathing from the backpack, whose fill the tank's bottle mirrors; a minute already ticked is
/// not drawn twice; with no oxygen left, damage comes only once the grace time has run out; with auto-change on, a
/// tank run dry takes the fullest spare bottle from the backpack or hotbar and the empty one goes to its slot; an oxygen
/// tank's socket refills the suit by what the tank gives.</summary>
public class J14_Oxygen : EngineTest
{
    [Fact]
    public void TickDrawsOxygenAndSuffocatesOnlyAfterGraceTime()
    {
        var scene = GameScene.Build(90);
        var kind = scene.AddItem("Oxygen Bottle", 2, 1, GameScene.Float("Durability", 100f));
        SavableItem Bottle(float percent)
        {
            var b = new SavableItem(kind);
            b.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = percent });
            return b;
        }
        var bottle = Bottle(50f);
        scene.OxygenTank.ItemHolders[0].SetItem(bottle);
        Assert.Equal(50f, scene.Oxygen.GetCurrentOxygenValue()); // half a bottle in a backpack of 100

        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        float left = scene.Oxygen.GetCurrentOxygenValue();
        Assert.InRange(left, 40f, 49.9f);
        Assert.Equal(left, bottle.GetPropertyValue("Durability").Float.Current, 3); // capacity 100: percent = amount

        MainTimeControler.MinuteUpdate(10, 8); // the same minute again: nothing more drawn
        Frames(10);
        Assert.Equal(left, scene.Oxygen.GetCurrentOxygenValue());
        MainTimeControler.MinuteUpdate(20, 8);
        Frames(10);
        Assert.Equal(left - (50f - left), scene.Oxygen.GetCurrentOxygenValue(), 3); // the same draw again

        // The bottle taken out: no oxygen; the grace time runs before any damage.
        scene.OxygenTank.ItemHolders[0].SetItem(null);
        Assert.Equal(0f, scene.Oxygen.GetCurrentOxygenValue());
        float health = scene.Player.Health.Get();
        MainTimeControler.MinuteUpdate(30, 8);
        Frames(10);
        Assert.Equal(health, scene.Player.Health.Get());
        EngineHost.Frame(61f);
        MainTimeControler.MinuteUpdate(40, 8);
        Frames(10);
        Assert.True(scene.Player.Health.Get() < health);

        // Auto-change unlocked: a tank run dry takes the fullest spare (backpack 80, hotbar 90), and the emptied bottle
        // goes into the spare's slot.
        scene.Oxygen.UnlockAutoChange();
        var empty = Bottle(0.05f);
        var spare = Bottle(90f);
        scene.OxygenTank.ItemHolders[0].SetItem(empty);
        scene.Backpack.TryAddItem(Bottle(80f));
        scene.HotbarContainer.ItemHolders[2].SetItem(spare);
        MainTimeControler.MinuteUpdate(50, 8);
        Frames(10);
        Assert.Same(spare, scene.OxygenTank.ItemHolders[0].CurrentItem);
        Assert.Same(empty, scene.HotbarContainer.ItemHolders[2].CurrentItem);
        Assert.Equal(0f, empty.GetPropertyValue("Durability").Float.Current);
        Assert.InRange(scene.Oxygen.GetCurrentOxygenValue(), 80f, 89.99f); // the rest of the draw from the spare
        Assert.Equal(1, scene.Backpack.GetItemCount("Oxygen Bottle"));

        // An oxygen tank's socket used (SingleWaterDevice.startChargingSuit) with 0.02 left gives what it holds: 3 more oxygen.
        float before = scene.Oxygen.GetCurrentOxygenValue();
        var tankGo = new GameObject("Oxygen tank");
        tankGo.SetActive(false);
        var tank = tankGo.AddComponent<SingleWaterDevice>();
        tank.substanceType = SubstanceType.Oxygen;
        tank.isStore = true;
        tank.storeValue = new Value<float>(0.02f);
        GameScene.Deserialized(tankGo);
        tankGo.SetActive(true);
        Frames(1);
        tank.startChargingSuit();
        for (int i = 0; i < 4; i++) EngineHost.Frame(0.5f);
        Assert.Equal(0f, tank.getActualStore());
        Assert.Equal(before + 3f, scene.Oxygen.GetCurrentOxygenValue(), 2);
    }
}
