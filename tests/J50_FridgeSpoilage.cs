using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using Xunit;

/// <summary>
/// J50: a built fridge counts each of the clock's 10-minute ticks it spends without power, and none once its room is
/// cabled to a generator; its food keeps until the fridge is opened (subscribeEvent), then loses 10 durability a counted tick.
/// </summary>
public class J50_FridgeSpoilage : EngineTest
{
    [Fact]
    public void FoodSpoilsForTheTicksTheFridgeHadNoPower()
    {
        var scene = GameScene.Build();
        var tomato = scene.AddItem("Tomato", 72, 50, GameScene.Float("Durability", 100f), new ItemProperty.Value("UpdateDate", ItemProperty.Type.String, ""));
        var room = GameScene.Room("Kitchen");
        var grid = room.GetComponent<SinglePowerDevice>();
        grid.isConsume = true;
        grid.valuePerHour = 0f;
        var fridge = J27_DevicePowerDraw.Fridge(scene, room, "Fridge");
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        room.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(2);
        fridge.GetComponent<BuildStepByStep>().CheckIfFinished();
        var slot = Get<ItemContainer>(fridge, "ContainerFridge").ItemHolders[0];
        slot.SetItem(new SavableItem(tomato, 3));

        for (int minute = 10; minute <= 30; minute += 10) Tick(minute); // no power yet
        Assert.Equal(3, fridge.HowManyUpdatesWithoutElectricity);
        GameScene.Cable(GameScene.Generator(12f), grid);
        for (int minute = 40; minute <= 60; minute += 10) Tick(minute);
        Assert.Equal(3, fridge.HowManyUpdatesWithoutElectricity);
        Assert.Equal(100f, slot.CurrentItem.GetPropertyValue("Durability").Float.Current);

        fridge.subscribeEvent(); // the fridge's screen opened
        Assert.Equal(70f, slot.CurrentItem.GetPropertyValue("Durability").Float.Current);
        Assert.Equal(0, fridge.HowManyUpdatesWithoutElectricity);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the fridge's containers in their grids, the building holder's NPC controller: nothing threw
    }

    static void Tick(int minute)
    {
        MainTimeControler.MinuteUpdate(minute, 8);
        Frames(7);
    }
}
