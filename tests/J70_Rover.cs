using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Rover;
using PELLANOR.NPhysics;
using PELLANOR.VehiclePhysics2;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>J70: the rover entered (RoverEnabler.OnInteract): from outside the rover refused, from inside the player is
/// seated; driving drains the battery and an emptied battery caps the speed; leaving at speed is refused, stopped the
/// player is out; saved seated, damaged, with a low battery and loaded, the player is seated, the speed capped again and
/// the damage kept. Start: OnInteract
/// on the scene's rover, its body, trailer hitch, panel and seat made as the rover holds them.</summary>
public class J70_Rover : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    /// <summary>A vehicle's body as the rover's prefab holds it: rigidbody, collider, speed limiter, four wheels.</summary>
    internal static VehicleController Body(GameObject go)
    {
        go.AddComponent<Rigidbody>();
        go.AddComponent<NRigidbody>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<PELLANOR.VehiclePhysics2.Modules.SpeedLimiter.SpeedLimiterModuleWrapper>();
        var vc = go.AddComponent<VehicleController>();
        for (int i = 0; i < 4; i++)
            vc.powertrain.wheels.Add(new PELLANOR.VehiclePhysics2.Powertrain.WheelComponent { wheelController = go.AddComponent<PELLANOR.WheelController3D.WheelController>() });
        return vc;
    }

    /// <summary>The scene's rover made whole (body, trailer, enabler, panel, seat) and woken, with what entering it reads
    /// in the scene (the crosshair prompt, the suit's backpack, the screen fade).</summary>
    internal static RoverEnabler Rover(GameScene scene)
    {
        // The crosshair prompt (as J71 makes it: the scene core has none).
        var crosshair = new GameObject("GUI").AddComponent<UltimateSurvival.GUISystem.GUIController>().gameObject.AddComponent<CrosshairManager>();
        var prompt = new UltimateSurvival.GUISystem.MessageForPlayer();
        Set(prompt, "m_Root", new GameObject("Prompt").AddComponent<UnityEngine.UI.Image>());
        Set(prompt, "m_Text", new GameObject("PromptText").AddComponent<UnityEngine.UI.Text>());
        crosshair.listOfMessages.Add(prompt);
        var backpackModel = new GameObject("Backpack");   // the suit's backpack with its status lights (as J94 makes it)
        backpackModel.transform.SetParent(scene.Player.transform, false);
        backpackModel.AddComponent<BackpackGUI>().backpackMaterial = new Material((Shader)null);
        var blendGo = new GameObject("Blend");   // the screen fade on leaving (as J88 makes it)
        blendGo.SetActive(false);
        Set(blendGo.AddComponent<UltimateSurvival.CameraBlend>(), "blendImage", blendGo.AddComponent<UnityEngine.UI.Image>());
        blendGo.SetActive(true);
        var crane = Object.FindObjectOfType<CrainManipulation>();
        var rover = crane.gameObject;
        rover.SetActive(false);
        var vc = Body(rover);
        var trailerGo = new GameObject("Trailer");
        var trailer = Body(trailerGo);
        trailerGo.AddComponent<Trailer>();

        var enablerGo = new GameObject("Enabler");
        enablerGo.transform.SetParent(rover.transform);
        var enabler = enablerGo.AddComponent<RoverEnabler>();
        var panel = GameScene.RoverPanel(crane, enabler);
        var music = ScriptableObject.CreateInstance<MusicPlayer>();
        Set(music, "musicToPlay", new System.Collections.Generic.List<int> { 0 });
        Set(enabler, "musicPlayer", music);
        var reset = rover.AddComponent<VehicleReset>();
        reset.vehicle = rover.transform;
        reset.trailer = trailerGo.transform;
        reset.vehicleVC = vc;
        Set(enabler, "vehicleReset", reset);
        crane.vehicleCont = vc;
        crane.trailer = trailer;
        enabler.vehicleController = vc;
        enabler.trailer = trailer;
        enabler.Crain = crane;
        crane._roverEnabler = enabler;
        enabler.powerDevice = enablerGo.AddComponent<SinglePowerDevice>();
        enabler.powerDevice.inHub = enablerGo.AddComponent<PowerHubManager>();
        enabler.powerDevice.inHub.currentDeviceObj = enablerGo;
        enabler.powerDevice.inHub.pluggedDragCable.Add(null);   // its charging cable slot, nothing plugged
        enabler.batteryController = new RoverBatteryController();
        Set(enabler.batteryController, "maxBatteryWorkingTime", 100f);
        Set(enabler.batteryController, "panelController", panel);
        Set(enabler, "roverPanelController", panel);
        GameScene.Parts(enabler, "RoverChair", "boardController", "placeForPlayer", "roverStatus", "playerGetOut", "transformToKeepMouseLook", "cameraParent", "actorHead",
            "actorObj", "idleColliders", "driveColliders", "RFallDamage", "MainPanel", "MainPanelSmallTopScreens", "RightPanel", "carryRigidbodies", "roverDoor", "centerStatusPosition");
        Set(enabler.boardController, "screenController", panel);
        Set(enabler.boardController, "roverEnabler", enabler);
        Set(enabler.boardController, "boardProp", BuildingPieces.Child(enabler.boardController.gameObject, "BoardProp"));
        // The fall check: the body it reads, the ray's origin under the rover, the drop it takes without damage.
        enabler.RFallDamage.vc = vc;
        Set(enabler.RFallDamage, "raycastOrigin", rover.transform);
        Set(enabler.RFallDamage, "heightWithoutDamage", 3f);
        // The cabin's light trigger: the cabin screens it lights, the panel whose interior lights it switches.
        panel.inLightEnabler.screens = BuildingPieces.Child(rover, "CabinScreens");
        panel.inLightEnabler.RPC = panel;
        // The cargo bed's trigger that catches what is carried.
        var carry = Get<CarryRigidbodies>(enabler, "carryRigidbodies");
        var carryTrigger = BuildingPieces.Child(carry.gameObject, "CarryTrigger").AddComponent<BoxCollider>();
        carryTrigger.isTrigger = true;
        Set(carry, "trigger", carryTrigger);
        enabler.playerGetOut.localPosition = new Vector3(3f, 0f, 1f);   // the door's step
        foreach (var body in new[] { rover, trailerGo })   // the bodies' vitals
        {
            body.AddComponent<UltimateSurvival.EntityEventHandler>();
            body.AddComponent<UnitVitals>();
        }
        var shell = BuildingPieces.Child(rover, "Shell");   // the rover's painted shell: its "_sics" paint shows the dirt
        shell.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Paint_sics" };
        shell.AddComponent<CracksShaderDetector>();
        GameScene.Deserialized(rover);
        GameScene.Deserialized(trailerGo);
        rover.SetActive(true);
        Frames(3);
        return enabler;
    }

    [Fact]
    public void SeatedFromInsideBatteryDrainsSpeedCappedExitWhenStopped()
    {
        var scene = GameScene.Build();
        var enabler = Rover(scene);
        var vc = enabler.vehicleController;
        var panel = enabler.Crain.RPC;

        // From outside (the player not in the cabin) entry is refused.
        enabler.OnInteract(scene.Player);
        Assert.False(enabler.isInside);

        // From inside the cabin the player is seated.
        panel.inLightEnabler.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>());
        enabler.OnInteract(scene.Player);
        Assert.True(enabler.isInside);
        Assert.Same(enabler.placeForPlayer.transform, scene.Player.transform.parent);

        // Driving drains the battery; at full charge the speed limit is the top speed.
        var battery = enabler.batteryController;
        var limiter = vc.moduleManager.GetModule<PELLANOR.VehiclePhysics2.Modules.SpeedLimiter.SpeedLimiterModule>();
        float full = battery.GetBatteryLevel();
        vc.input.Vertical = 1f;
        for (int i = 0; i < 10; i++) EngineHost.Frame(1f);
        Assert.True(battery.GetBatteryLevel() < full);
        Assert.Equal(40f, limiter.speedLimit, 1);

        // A long drive empties the battery: the speed is capped.
        for (int i = 0; i < 12; i++) { vc.input.Vertical = 1f; EngineHost.Frame(100f); }
        Assert.True(limiter.speedLimit < 40f);

        // At speed, off the ground, leaving is refused; stopped, the player is out at the door.
        vc.input.Vertical = 0f;
        vc.Speed = 20f;
        enabler.disableRover();
        Assert.True(enabler.isInside);
        vc.Speed = 0f;
        enabler.disableRover();
        Assert.False(enabler.isInside);
        Assert.NotSame(enabler.placeForPlayer.transform, scene.Player.transform.parent);
        Assert.Equal(enabler.playerGetOut.position, scene.Player.transform.position);
        // The rover as the scene holds it runs the whole ride without an exception logged.
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }

    /// <summary>The trailer's steering lock switched on (RoverEnabler.SetlockTrailerSteering), the seated player reverses: the
    /// trailer's yaw range closes and the steering widens to 35; driving forward opens the range again and narrows it to 15.</summary>
    [Fact]
    public void ReversingLocksTheTrailerOnceItsLockIsOn()
    {
        var scene = GameScene.Build();
        var enabler = Rover(scene);
        var vc = enabler.vehicleController;
        var hitch = enabler.trailer.gameObject.AddComponent<ConfigurableJoint>();   // the trailer's hitch, its yaw range as authored
        hitch.angularYLimit = new SoftJointLimit { limit = 0.35f };
        enabler.Crain.RPC.inLightEnabler.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>());
        enabler.OnInteract(scene.Player);
        Assert.True(enabler.isInside);

        enabler.SetlockTrailerSteering(true);
        vc.input.Vertical = -1f;
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
        Assert.Equal(35f, vc.steering.maximumSteerAngle);
        Assert.True(hitch.angularYLimit.limit <= 0f);

        vc.input.Vertical = 1f;
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
        Assert.Equal(15f, vc.steering.maximumSteerAngle);
        Assert.True(hitch.angularYLimit.limit >= 0.35f);
    }

    /// <summary>The rover (Rover) with what its save and load read: its data on its body, the crane-end posters, the panel's
    /// screens; and the player's controller, which the data finds in the seat.</summary>
    static void Saved(GameScene s)
    {
        var rover = Rover(s);
        s.Player.gameObject.AddComponent<UltimateSurvival.CCDrivenController>();
        var panel = rover.Crain.RPC;
        var oxygen = panel.roverData.OxygenDevice;
        Object.DestroyImmediate(panel.roverData);
        var data = panel.roverData = rover.Crain.gameObject.AddComponent<RoverData>();
        J98_RemoteRover.AllParts(panel);
        (data.CM, data.OxygenDevice, data.RDC) = (rover.Crain, oxygen, rover.Crain.gameObject.AddComponent<RoverDirtController>());
        data.RDC.RPC = panel;   // the dirt on the rover's body, by the panel's drive
        Set(data.RDC, "roverEnabler", rover);
        Set(data.RDC, "roverUnitVitals", rover.vehicleController.GetComponent<UnitVitals>());
        Set(data, "roverReset", rover.VehicleReset);
        Set(data, "oxygenUpgrade", data.gameObject.AddComponent<Evlemex.OccupyMars.DragBuilder.DragBuilderStatic>());
        Set(data, "powerUpgrade", data.gameObject.AddComponent<Evlemex.OccupyMars.DragBuilder.DragBuilderStatic>());
        Set(data, "carryRigidbodies", Get<CarryRigidbodies>(rover, "carryRigidbodies"));
        var bits = BuildingPieces.Child(panel.gameObject, "ChangeBit").AddComponent<RoverChangeBitController>();
        J98_RemoteRover.AllParts(bits);
        (bits.RPC, bits.CM, bits.endsInFrame) = (panel, rover.Crain, new[] { new GameObject("Grabber"), new GameObject("Welder"), new GameObject("Hammer") });
        data._roverChangeBit = bits.gameObject.AddComponent<ChangeRoverBit>();
        J98_RemoteRover.AllParts(data._roverChangeBit);
        data._roverChangeBit.crainEnds = new[] { new GameObject("Grabber"), new GameObject("Welder"), new GameObject("Hammer") };
    }

    [Fact]
    public void SavedSeatedWithALowBatteryLoadsSeatedWithTheSpeedCapped()
    {
        var game = GameScene.NewFreePlay(false, Saved);
        game.DataManager.ClickStartButton();
        var rover = Object.FindObjectOfType<RoverEnabler>();
        rover.Crain.RPC.inLightEnabler.SendMessage("OnTriggerEnter", game.Player.GetComponent<CharacterController>());
        rover.OnInteract(game.Player);
        for (int i = 0; i < 12; i++) { rover.vehicleController.input.Vertical = 1f; EngineHost.Frame(100f); }   // driven until the battery is low
        float capped = rover.vehicleController.moduleManager.GetModule<PELLANOR.VehiclePhysics2.Modules.SpeedLimiter.SpeedLimiterModule>().speedLimit;
        Assert.True(capped < 40f);
        var health = rover.vehicleController.GetComponent<UltimateSurvival.EntityEventHandler>();
        health.ChangeHealth.Try(new UltimateSurvival.HealthEventData(-60f), UltimateSurvival.EntityEventHandler.DamageType.Default, true);   // a crash
        float hp = health.Health.Get();
        Assert.True(hp < 100f);

        var loaded = game.SaveAndLoad();
        rover = Object.FindObjectOfType<RoverEnabler>();
        for (int i = 0; i < 3; i++) EngineHost.Frame(1f);
        Assert.True(rover.isInside);
        Assert.Same(rover.placeForPlayer.transform, loaded.Player.transform.parent);
        Assert.Equal(capped, rover.vehicleController.moduleManager.GetModule<PELLANOR.VehiclePhysics2.Modules.SpeedLimiter.SpeedLimiterModule>().speedLimit);
        Assert.Equal(hp, rover.vehicleController.GetComponent<UltimateSurvival.EntityEventHandler>().Health.Get());   // still damaged
    }

    /// <summary>A rover dirtied by a sandstorm's 10-minute ticks (RoverDirtController), saved and loaded, is as dirty, and its paint shows it at once.</summary>
    [Fact]
    public void DirtFromASandstormIsKeptOverALoad()
    {
        var game = GameScene.NewFreePlay(false, Saved);
        game.DataManager.ClickStartButton();
        game.Weather.StartWeather(Evlemex.DevConsole.WeatherType.SAND_STORM, 600);
        for (int minute = 10; minute <= 30; minute += 10) { MainTimeControler.MinuteUpdate(minute, 8); Frames(5); }
        float dirt = Object.FindObjectOfType<RoverData>().RDC.dirtLevel;
        Assert.True(dirt > 0f);

        game.SaveAndLoad();
        Assert.Equal(dirt, Object.FindObjectOfType<RoverData>().RDC.dirtLevel);
        Assert.Equal(dirt, Object.FindObjectOfType<RoverEnabler>().vehicleController.transform.Find("Shell").GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_DirtMultipler"));   // the body's paint shows it
    }
}
