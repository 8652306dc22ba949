using System;
using System.Reflection;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UnityEngine;
using Xunit;
using State = Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageController.State;

/// <summary>
/// J27: two fridges in a room cabled to a 12 kW/h generator start drawing through their power controllers when
/// their builds complete (Fridge.onBuildComplete → DevicePowerUsageController.Initialize → Activate): the first adds
/// its 8 kW/h to the room's draw and runs; the second brings the draw over the supply and both fall to
/// NotEnoughPower; switching one off takes its draw away and the other runs again.
/// </summary>
public class J27_DevicePowerDraw : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void DrawIsAddedAndShortageSwitchesDevices()
    {
        var scene = GameScene.Build();
        var room = GameScene.Room("Kitchen");
        var parameters = room.GetComponent<PieceParameters>();
        var grid = room.GetComponent<SinglePowerDevice>();
        grid.isConsume = true;
        grid.valuePerHour = 0f;
        var first = Fridge(scene, room, "Fridge1");
        var second = Fridge(scene, room, "Fridge2");
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        room.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(2);
        GameScene.Cable(GameScene.Generator(12f), grid);

        first.GetComponent<BuildStepByStep>().CheckIfFinished();
        var firstPower = Get<DevicePowerUsageController>(first, "powerUsageController");
        Assert.Equal(State.Activated, firstPower.CurrentStateName);
        Assert.True(first.IsActivated);
        Assert.Equal(8f, grid.ElectricityUsedPerHourDay, 3);

        second.GetComponent<BuildStepByStep>().CheckIfFinished(); // 16 kW/h wanted, 12 given
        var secondPower = Get<DevicePowerUsageController>(second, "powerUsageController");
        Assert.Equal(16f, grid.ElectricityUsedPerHourDay, 3);
        Assert.Equal(State.NotEnoughPower, firstPower.CurrentStateName);
        Assert.Equal(State.NotEnoughPower, secondPower.CurrentStateName);
        Assert.False(first.IsActivated);
        Assert.True(secondPower.DisabledByNotEnoughtEnergy);

        secondPower.DeactivateDevice();
        Assert.Equal(State.Deactivated, secondPower.CurrentStateName);
        Assert.Equal(8f, grid.ElectricityUsedPerHourDay, 3);
        Assert.Equal(State.Activated, firstPower.CurrentStateName);
        Assert.True(first.IsActivated);
        Assert.False(second.IsActivated);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the fridge's containers in their grids, the building holder's NPC controller: nothing threw
    }

    /// <summary>A fridge as its prefab holds it: its build steps, containers (the fridge's own keeps its food from the clock's
    /// decay) and a power controller drawing 8 kW/h.</summary>
    internal static Fridge Fridge(GameScene scene, GameObject room, string name)
    {
        var go = Child(room, name);
        var build = go.AddComponent<BuildStepByStep>();
        build.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        build.TargetObject = Child(go, "Model");
        go.AddComponent<ContainerData>();
        var power = go.AddComponent<DevicePowerUsageController>();
        var usage = Activator.CreateInstance(typeof(DevicePowerUsageController).GetNestedType("PowerUsage", BindingFlags.NonPublic));
        Set(usage, "Day", 8f);
        Set(usage, "Night", 8f);
        Set(power, "powerUsage", usage);
        var fridge = go.AddComponent<Fridge>();
        Set(fridge, "bStepBStep", build);
        Set(fridge, "powerUsageController", power);
        Set(fridge, "vitals", room.GetComponent<PieceParameters>());
        Set(fridge, "ContainerPlayer", scene.Container(go, "ContainerPlayer", scene.Backpack.ItemHolders.Count));
        var food = scene.Container(go, "ContainerFridge", 25);
        Set(food, "updateItemDurability", false);
        Set(fridge, "ContainerFridge", food);
        return fridge;
    }
}
