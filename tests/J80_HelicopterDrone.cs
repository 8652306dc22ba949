using Evlemex.OccupyMars.Controllers.Devices.Usable;
using Evlemex.OccupyMars.DroneHelicopter;
using Evlemex.OccupyMars.DroneHelicopter.Batteries;
using Evlemex.OccupyMars.DroneHelicopter.Boards;
using Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors;
using Evlemex.OccupyMars.DroneHelicopter.Engines;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J80: the helicopter drone switched on (HelicopterDrone.Activate, as its controller device does on
/// connecting): its engines start, spin up and draw on the solar battery each frame; switched off they stop drawing.
/// Its circuit board breaking takes the board from the drone, and the device then refuses use; the broken board
/// taken out goes to the player's inventory. Start: Activate and the board's calls (the remote controller tool that
/// connects to the drone and feeds it the stick input is not built).</summary>
public class J80_HelicopterDrone : EngineTest
{
    [Fact]
    public void EnginesDrawTheBatteryAndABrokenBoardStopsUse()
    {
        var scene = GameScene.Build();
        scene.AddItem("BoardDrone", 60, 1, GameScene.Float("Durability", 64f));

        var go = new GameObject("HelicopterDrone");
        go.SetActive(false);
        go.AddComponent<Rigidbody>();
        var drone = go.AddComponent<HelicopterDrone>();
        var battery = new SolarBattery();
        Set(battery, "chargeCapacity", 100f);
        Set(battery, "chargeLevel", 100f);
        Set(drone, "battery", battery);
        var engines = new DroneEngine[4];
        for (int i = 0; i < engines.Length; i++)
        {
            engines[i] = new DroneEngine();
            Set(engines[i], "powerConsumption", 2f);
            Set(engines[i], "powerIdleConsumption", 0.5f);
        }
        Set(drone, "engines", engines);
        Set(drone, "collisionController", new CollisionDetectorController());
        Set(drone, "groundTransform", new GameObject("ground").transform);
        var device = new GameObject("Controller");
        device.transform.SetParent(go.transform);
        var usable = device.AddComponent<UsableHelicopterDrone>();
        Set(usable, "drone", drone);
        Set(usable, "pickable", go.AddComponent<SimpleItemPickup>());
        var boardGo = new GameObject("Board");
        boardGo.transform.SetParent(go.transform);
        var board = boardGo.AddComponent<HelicopterDroneBoard>();
        Set(board, "drone", drone);
        Set(board, "boardProp", new GameObject("BoardProp"));
        board.boardName = "BoardDrone";
        board.isInstalled = true;
        GameScene.Deserialized(go);
        go.SetActive(true);
        Frames(2);
        Assert.True(drone.HasBoard);
        Assert.True(drone.HasPower);

        // Off, the engines draw nothing.
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
        Assert.Equal(100f, battery.Amount);

        drone.Activate();
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);   // one second: 4 engines idling at 0.5 x 2 a second
        Assert.Equal(96f, battery.Amount, 2);
        Assert.All(engines, e => Assert.True(e.Enabled && e.AbsolutePower > 0.5f));

        drone.Deactivate();
        EngineHost.Frame(0.1f);
        float left = battery.Amount;
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
        Assert.Equal(left, battery.Amount);

        // The board breaks: the drone loses it and its device refuses use; taken out, it goes to the backpack.
        board.BreakBoard();
        Assert.False(drone.HasBoard);
        Assert.False(usable.CanBeUsed());
        board.ManageInventory(board.isInstalled);
        Assert.False(board.isInstalled);
        Assert.False(board.isBroken);   // an empty slot is not broken
        Assert.Single(scene.Backpack.GetItems("BoardDrone"));
        Assert.False(drone.HasBoard);
    }
}
