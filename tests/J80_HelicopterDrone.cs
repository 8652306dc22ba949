using System.Collections.Generic;
using Evlemex.OccupyMars.Controllers.Devices.Data;
using Evlemex.OccupyMars.Controllers.Devices.Usable;
using Evlemex.OccupyMars.DroneHelicopter;
using Evlemex.OccupyMars.DroneHelicopter.Batteries;
using Evlemex.OccupyMars.DroneHelicopter.Boards;
using Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors;
using Evlemex.OccupyMars.DroneHelicopter.Engines;
using Rewired;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J80: the helicopter drone flown from the player's remote controller: resting on the ground it has landed; the remote finds the drone in range, the
/// player presses interact (RemoteController.Update: UsableHelicopterDrone.Connect switches the input to the drone's
/// controls and calls HelicopterDrone.Activate), and each frame the remote hands the sticks to the drone: idling it draws
/// on the solar battery and stays put; on throttle input it climbs (or descends) and draws more; the player's cancel disconnects it, its
/// engines stop drawing and, slowed over the ground, it lands (onLand, grounded). Its circuit board breaking takes the board from the drone, and the
/// device then refuses use; the broken board taken out goes to the player's inventory.</summary>
public class J80_HelicopterDrone : EngineTest
{
    [Fact]
    public void ClimbsOnThrottleDrawingTheBatteryAndABrokenBoardStopsUse()
    {
        var scene = GameScene.Build();
        scene.AddItem("BoardDrone", 60, 1, GameScene.Float("Durability", 64f));
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        J98_RemoteRover.Remote(scene);   // in the player's hands, on the ground, with its device list's view

        var go = new GameObject("HelicopterDrone");
        go.SetActive(false);
        go.transform.position = new Vector3(10f, 0f, 0f);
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
            var blades = new GameObject("Blades" + i);
            blades.transform.SetParent(go.transform, false);
            Set(engines[i], "blades", blades.transform);
        }
        Set(drone, "engines", engines);
        Set(drone, "collisionController", new CollisionDetectorController());
        var feet = new GameObject("GroundCheck");   // under the body, looking down to the terrain's layer
        feet.transform.SetParent(go.transform, false);
        feet.transform.localPosition = new Vector3(0f, 0.2f, 0f);
        Set(drone, "groundTransform", feet.transform);
        Set(drone, "groundMask", (LayerMask)LayerMask.GetMask("MapMagic"));
        Set(drone, "groundCheck", 0.5f);
        var landed = new UnityEngine.Events.UnityEvent();
        int landings = 0;
        landed.AddListener(() => landings++);
        Set(drone, "onLand", landed);
        var forces = Get<object>(drone, "forces");
        Set(forces, "Up", 20f);   // climbing, a velocity change a second at full power
        Set(forces, "Down", -20f);   // descending (the stick pushed down scales it by its size)
        Set(drone, "forces", forces);
        Set(drone, "slowdownThreshold", 1f);
        Set(drone, "maxSpeed", new Vector2(10f, 10f));
        var device = new GameObject("Controller");
        device.transform.SetParent(go.transform, false);
        var usable = device.AddComponent<UsableHelicopterDrone>();
        Set(device.AddComponent<Evlemex.OccupyMars.Controllers.Handlers.Validators.DistanceValidator>(), "maxDistance", 100f);
        Set(device.AddComponent<Evlemex.OccupyMars.Controllers.Devices.ControllerDevice>(), "deviceType", DeviceType.Drone);   // what the remote lists
        Set(usable, "drone", drone);
        Set(usable, "pickable", go.AddComponent<SimpleItemPickup>());
        var view = new UsableControllerDevice.CameraContainer { CameraObject = new GameObject("DroneCamera"), Mode = CameraModesEditor.FirstScreen };
        Set(usable, "defaultCameraMode", CameraModesEditor.FirstScreen);
        Set(usable, "cameraModes", new List<UsableControllerDevice.CameraContainer> { view });
        var boardGo = new GameObject("Board");
        boardGo.transform.SetParent(go.transform);
        var board = boardGo.AddComponent<HelicopterDroneBoard>();
        Set(board, "drone", drone);
        Set(board, "boardProp", new GameObject("BoardProp"));
        board.boardName = "BoardDrone";
        board.isInstalled = true;
        GameScene.Deserialized(go);
        var terrain = new GameObject("Terrain") { layer = LayerMask.NameToLayer("MapMagic") };
        terrain.transform.position = new Vector3(10f, -0.5f, 0f);
        terrain.AddComponent<BoxCollider>().size = new Vector3(50f, 1f, 50f);
        go.SetActive(true);
        Assert.True(drone.HasBoard);
        Assert.True(drone.HasPower);

        // Off, it settles on the ground and the engines draw nothing. Meanwhile the remote finds the drone (its handler's check, every 2.2 s).
        Frames(25, 0.1f);
        Assert.Equal(100f, battery.Amount);
        Assert.True(drone.Grounded);
        Assert.Equal(1, landings);

        // The player presses interact: the drone connects, and each frame the remote hands it the sticks.
        var sticks = ReInput.players.GetPlayer(0);
        sticks.SetButtonState("Interact", true);
        EngineHost.Frame(0.1f);
        sticks.SetButtonState("Interact", false);
        Assert.True(usable.InUse && usable.Active);
        float full = battery.Amount;
        Frames(10, 0.1f);   // sticks at rest: one second of 4 engines idling at 0.5 x 2 a second, and no movement
        Assert.Equal(full - 4f, battery.Amount, 1);
        Assert.All(engines, e => Assert.True(e.Enabled && e.AbsolutePower > 0.5f));
        Assert.Equal(Vector3.zero, go.GetComponent<Rigidbody>().velocity);

        // Throttle up: the drone climbs, and the engines draw more than idling.
        sticks.SetAxisValue("Engine Power HelicopterDrone", 1f);
        float idled = battery.Amount;
        Frames(10, 0.1f);
        Assert.True(go.GetComponent<Rigidbody>().velocity.y > 1f);
        Assert.True(battery.Amount < idled - 4f);

        // Throttle half down: it descends, each physics step of 0.02 s adding half the Down force's step and damping over
        // slowdownThreshold (1 s), so its speed settles at 0.5 x 20 x 1 = 10 m/s.
        sticks.SetAxisValue("Engine Power HelicopterDrone", -0.5f);
        Frames(30, 0.1f);
        Assert.InRange(go.GetComponent<Rigidbody>().velocity.y, -10f, -9.5f);

        // The player's cancel: the remote disconnects, the engines stop drawing, and the drone lands once it has slowed over the ground.
        sticks.SetAxisValue("Engine Power HelicopterDrone", 0f);
        sticks.SetButtonState("Cancel", true);
        EngineHost.Frame(0.1f);
        sticks.SetButtonState("Cancel", false);
        Assert.False(usable.Active);
        Assert.True(drone.Landing);
        EngineHost.Frame(0.1f);
        Assert.False(drone.Grounded);   // still falling faster than it may land
        float left = battery.Amount;
        Frames(30, 0.1f);
        Assert.Equal(left, battery.Amount);
        Assert.True(drone.Grounded && !drone.Landing);
        Assert.Equal(2, landings);

        // The board breaks: the drone loses it and its device refuses use; taken out, it goes to the backpack.
        board.BreakBoard();
        Assert.False(drone.HasBoard);
        Assert.False(usable.CanBeUsed());
        board.OnInteract(scene.Player);   // the player takes the board out
        Assert.False(board.isInstalled);
        Assert.False(board.isBroken);   // an empty slot is not broken
        Assert.Single(scene.Backpack.GetItems("BoardDrone"));
        Assert.False(drone.HasBoard);
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));
    }

    static void Frames(int n, float dt) { for (int i = 0; i < n; i++) EngineHost.Frame(dt); }
}
