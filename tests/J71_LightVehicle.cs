using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Rover;
using PELLANOR.NPhysics;
using PELLANOR.VehiclePhysics2;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>J71: the quad entered (LightVehicleEnabler.EnableVehicle, as its OnInteract calls it): with a good board the
/// player is seated; driving draws the battery (with the large accumulator researched, its shown store grows by half and a drive
/// draws no more of it) and an emptied battery lowers the engine power and speed limit; getting
/// off is refused at speed, stopped the player is out and the ride is reported as the quad's with its distance; with the board broken or taken out the circuit check refuses
/// entry; boost (the player's input, read by the quad's update) fires no jet until the rocket engine part is drag-built
/// onto its mount, then the jet pushes the quad and heats. With the welder drawn the quad's interact refuses entry and leaves
/// the player on foot and able to save; with it put away the player is seated. Start: EnableVehicle/DisableVehicle on a quad made as its prefab holds it.</summary>
public class J71_LightVehicle : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    /// <summary>A quad (inactive) made as its prefab holds it: body, wheels, board, battery, screen, reset.</summary>
    internal static GameObject Quad() => Quad<QuadEnabler>();

    /// <summary>The same body with another light vehicle's enabler and data (the truck's prefab is a variant of it).</summary>
    internal static GameObject Quad<T>() where T : LightVehicleEnabler
    {
        var go = new GameObject("Quad");
        go.SetActive(false);
        go.AddComponent<Rigidbody>();
        go.AddComponent<NRigidbody>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<UltimateSurvival.EntityEventHandler>();   // the vitals' entity
        go.AddComponent<PELLANOR.VehiclePhysics2.Modules.SpeedLimiter.SpeedLimiterModuleWrapper>();
        var vc = go.AddComponent<VehicleController>();
        for (int i = 0; i < 4; i++)
            vc.powertrain.wheels.Add(new PELLANOR.VehiclePhysics2.Powertrain.WheelComponent { wheelController = go.AddComponent<PELLANOR.WheelController3D.WheelController>() });
        foreach (var wheel in vc.Wheels) wheel.wheelController.isGrounded = true;
        var exits = new GameObject("ExitDetector");
        exits.transform.SetParent(go.transform);
        exits.AddComponent<MeshRenderer>();
        var exitDetector = exits.AddComponent<ExitVehicleObstacleDetector>();
        Set(exitDetector, "vehicleExitPoints", new List<Transform> { new GameObject("ExitLeft").transform });
        var holder = go.AddComponent<LightVehicleReferencesHolder>();
        var enabler = go.AddComponent<T>();
        Set(enabler, "vehicleType", enabler is QuadEnabler ? VehicleType.Quad : VehicleType.Truck);
        var data = enabler is QuadEnabler ? (LightVehicleData)go.AddComponent<QuadData>() : go.AddComponent<MarsTruckData>();
        var vitals = go.GetComponent<VehicleUnitVitals>();
        var boardGo = new GameObject("Board");
        boardGo.transform.SetParent(go.transform);
        var board = boardGo.AddComponent<QuadBoardController>();
        Set(board, "boardProp", new GameObject("BoardProp"));
        board.boardName = "BoardQuad";
        board.isInstalled = true;
        board.LightVehicleReferenceHolder = holder;
        data.LightVehicleReferenceHolder = holder;
        vitals.LightVehicleReferenceHolder = holder;
        holder.internalVehicleReferences = new List<Component> { enabler, data, board, vitals, exitDetector };
        Set(enabler, "_lightVehicleReferenceHolder", holder);
        enabler.vehicleController = vc;
        enabler.powerDevice = go.AddComponent<SinglePowerDevice>();   // the charging socket
        enabler.powerDevice.inHub = go.AddComponent<PowerHubManager>();
        enabler.powerDevice.inHub.currentDeviceObj = go;
        enabler.powerDevice.inHub.pluggedDragCable.Add(null);   // its cable slot, nothing plugged
        enabler.actorObj = new GameObject("Actor");
        enabler.isGroundedRayOrigin = go.transform;
        enabler.fppCameraParent = new GameObject("Seat").transform;
        enabler.fppCameraParent.SetParent(go.transform);
        var music = ScriptableObject.CreateInstance<MusicPlayer>();
        Set(music, "musicToPlay", new List<int> { 0 });
        Set(enabler, "musicPlayer", music);
        enabler.batteryController = new QuadBatteryController();
        var accumulator = go.AddComponent<ConvertibleAccumulatorComponent>();
        Set(accumulator, "baseVehicleEnabler", enabler);
        Set(enabler, "accumulatorComponent", accumulator);
        Set(enabler.batteryController, "maxBatteryWorkingTime", 100f);
        Set(enabler, "vehicleReset", go.AddComponent<VehicleReset>());
        Set(data, "vehicleReset", go.GetComponent<VehicleReset>());
        if (data is QuadData quadData && enabler is QuadEnabler quad)
        {
            GameScene.Parts(quadData, "rocketEngineUpgrade", "crateUpgrade");   // the jet and crate mounts
            quad.jetController = new QuadJetController { usageTime = 2f, minPossibleMaxSpeed = 40f, maxPossibleMaxSpeed = 60f, maxPossibleForce = 500f };
            GameScene.Parts(go, quad.jetController, "jetParticles");
            // The jet's mount: one socket that takes the rocket engine part; a part built there installs the jet.
            var socket = BuildingPieces.Child(quadData.RocketEngineUpgrade.gameObject, "JetSocket").AddComponent<UltimateSurvival.Building.Socket>();
            socket.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            var engine = new GameObject("RocketEnginePrefab");
            engine.SetActive(false);
            engine.AddComponent<UltimateSurvival.Building.BuildingPiece>().m_PieceName = "QuadRocketEngine";
            socket.PieceOffsets.Add(new UltimateSurvival.Building.Socket.PieceOffset(engine.GetComponent<UltimateSurvival.Building.BuildingPiece>(), Vector3.zero, Vector3.zero));
            Set(quadData.RocketEngineUpgrade, "sockets", new[] { new DragBuilderSocket { Socket = socket, EnableOnPlace = new int[0], OutlineColliderOnSnap = new GameObject[0] } });
            var onAdd = new DragBuilderStatic.OnBSomethingDoOnSocket();
            onAdd.AddListener(quadData.AddRocketEngine);
            Set(quadData.RocketEngineUpgrade, "onAddPart", onAdd);
            Set(quad.jetController, "quadJetDragBuilder", quadData.RocketEngineUpgrade);
        }
        enabler.quadStatus = new GameObject("MapStatus");
        Set(enabler, "lights", new GameObject("Lights"));
        if (enabler is QuadEnabler)
        {
            Set(enabler, "cratesObject", new GameObject("Crates"));
            var achievements = go.AddComponent<_01_TelsaRen.Scripts.Car.QuadAchievementUnlocker>();
            Set(achievements, "vehicleController", vc);
            Set(enabler, "quadAchievementUnlocker", achievements);
        }
        var screen = new GameObject("Screen").AddComponent<QuadScreenController>();
        screen.transform.SetParent(go.transform);
        GameScene.Parts(screen, "noBoardSprite", "standbySprite", "screenCanvas", "buttonsContainer", "speedText", "batterySlider", "batteryLevelValueText",
            "batteryLevelOnCharge", "lightsBasic", "lightsButton", "differentialButton", "chargeScreen", "jetSliderGameObject", "jetSlider", "overheatIcon", "jetLevelValueText");
        Set(enabler, "screenController", screen);
        GameScene.Deserialized(go);
        return go;
    }

    /// <summary>What a ride needs in the gameplay scene: the board item kind and the crosshair
    /// prompt (J29 and J92 make their own, so the scene core has none).</summary>
    internal static void Rider(GameScene scene)
    {
        scene.AddItem("BoardQuad", 61, 1, GameScene.Float("Durability", 64f));
        var crosshair = new GameObject("GUI").AddComponent<GUIController>().gameObject.AddComponent<CrosshairManager>();
        var prompt = new MessageForPlayer();
        Set(prompt, "m_Root", new GameObject("Prompt").AddComponent<UnityEngine.UI.Image>());
        Set(prompt, "m_Text", new GameObject("PromptText").AddComponent<UnityEngine.UI.Text>());
        crosshair.listOfMessages.Add(prompt);
    }

    [Fact]
    public void SeatedWithAGoodBoardDrivingDrawsTheBatteryExitWhenStopped()
    {
        var scene = GameScene.Build();
        Rider(scene);

        var go = Quad();
        var vc = go.GetComponent<VehicleController>();
        var limiter = go.GetComponent<PELLANOR.VehiclePhysics2.Modules.SpeedLimiter.SpeedLimiterModuleWrapper>().module;
        var enabler = go.GetComponent<QuadEnabler>();
        var board = go.GetComponentInChildren<QuadBoardController>(true);
        var data = go.GetComponent<QuadData>();
        go.SetActive(true);
        Frames(3);

        var traveled = new List<(VehicleType, float)>();
        scene.GameEvents.OnVehicleDistanceTraveled += (type, distance) => traveled.Add((type, distance));

        // With its board the player is seated on the quad.
        enabler.EnableVehicle();
        Assert.True(enabler.isInside);
        Assert.Same(go.transform, scene.Player.transform.parent);

        // Driving draws the battery; at full power the speed limit is the top speed.
        float full = enabler.batteryController.GetBatteryLevel();
        vc.input.Vertical = 1f;
        for (int i = 0; i < 10; i++) EngineHost.Frame(1f);
        Assert.True(enabler.batteryController.GetBatteryLevel() < full);
        Assert.Equal(40f, limiter.speedLimit, 1);

        // The large accumulator researched (150 %): the battery shows half as much again, and a drive draws what it drew before.
        float drawn = full - enabler.batteryController.GetBatteryLevel();
        var accumulator = scene.GameControllerSecond.PossibleFeatures.FindNecessaryFeature<LargeConvertibleAccumulatorFeature>();
        Set(accumulator, "featureLevel", new Dictionary<int, float> { { 1, 150f } });
        scene.GameControllerSecond.PossibleFeatures.UnlockLargeConvertibleAccumulator();
        Assert.Equal(150f, enabler.batteryController.GetMaxStoreToShow());
        float shown = enabler.batteryController.GetActualStoreToShow();
        for (int i = 0; i < 10; i++) EngineHost.Frame(1f);
        Assert.Equal(drawn, shown - enabler.batteryController.GetActualStoreToShow(), 3);

        // Boost held with no engine on the jet mount: no jet, no push, no jet gauge.
        var input = Rewired.ReInput.players.GetPlayer(0);
        var body = go.GetComponent<Rigidbody>();
        var screen = go.GetComponentInChildren<QuadScreenController>(true);
        float before = Vector3.Dot(body.velocity, go.transform.forward);
        input.SetButtonState("Boost", true);
        Frames(5);
        Assert.False(enabler.jetController.isJetInUse);
        Assert.Equal(before, Vector3.Dot(body.velocity, go.transform.forward), 3);
        Assert.False(screen.jetSliderGameObject.activeSelf);

        // The rocket engine part carried to the mount and snapped in (the seated player takes none: the carried part, its contact, and the
        // handler the contact hooked on interact): boost now fires the jet, pushing the quad and heating it.
        scene.AddItem("QuadRocketEngine", 455);
        var engine = J33_DragBuilder.Part("QuadRocketEngine", go.transform.position);
        scene.Player.SelectedDragableObject.Set(engine);
        engine.SendMessage("OnTriggerEnter", data.RocketEngineUpgrade.GetSockets()[0].Socket.GetComponent<Collider>());
        engine.onSnap();
        scene.Player.SelectedDragableObject.Set(null);
        Frames(5);
        Assert.True(enabler.jetController.isJetInUse);
        Assert.True(Vector3.Dot(body.velocity, go.transform.forward) > before);
        Assert.True(screen.jetSliderGameObject.activeSelf);
        Assert.NotEqual("0%", screen.jetLevelValueText.text);
        input.SetButtonState("Boost", false);
        Frames(2);
        Assert.False(enabler.jetController.isJetInUse);

        // A long drive empties the battery (half as long again with the accumulator): the engine power and the speed limit drop.
        for (int i = 0; i < 18; i++) EngineHost.Frame(100f);
        Assert.True(limiter.speedLimit < 40f);

        // The way driven, as the engine's physics moves the quad (the stand-in moves no body).
        go.transform.position += new Vector3(30f, 0f, 40f);

        // At speed the player can't get off; stopped, the player is out.
        vc.Speed = 20f;
        enabler.DisableVehicle();
        Assert.True(enabler.isInside);
        vc.Speed = 0f;
        enabler.DisableVehicle();
        Frames(2);
        Assert.False(enabler.isInside);
        Assert.NotSame(go.transform, scene.Player.transform.parent);
        // Leaving reports the quad's ride: its type and the distance from where it was entered.
        var (type, distance) = Assert.Single(traveled);
        Assert.Equal(VehicleType.Quad, type);
        Assert.Equal(50f, distance, 3);

        // A broken board fails the circuit check, and so does no board (the broken one taken out to the backpack).
        board.BreakBoard();
        enabler.EnableVehicle();
        Assert.False(enabler.isInside);
        board.ManageInventory(board.isInstalled);
        Assert.Single(scene.Backpack.GetItems("BoardQuad"));
        enabler.EnableVehicle();
        Assert.False(enabler.isInside);
    }

    [Fact]
    public void WithAToolDrawnTheQuadRefusesEntryAndLeavesThePlayerFree()
    {
        var scene = GameScene.Build();
        Rider(scene);
        var go = Quad();
        var enabler = go.GetComponent<QuadEnabler>();
        go.SetActive(true);
        J19_HotbarEquip.Draw(scene, scene.AddItem("Welder", 31, 1, GameScene.Float("Durability", 100f)), PlayerTools.Welder, FPTool.ToolPurpose.BuildObjects);
        Assert.True(scene.DataManager.CanSave);

        // The welder in hand: the quad's interact refuses, and the player stays outside, on foot and able to save.
        enabler.OnInteract(scene.Player);
        Assert.False(enabler.isInside);
        Assert.Null(scene.Player.transform.parent);
        Assert.True(scene.Player.GetComponent<CharacterController>().enabled);
        Assert.True(scene.DataManager.CanSave);

        // The welder put away by its key: the player is seated.
        J19_HotbarEquip.Hold("Hotbar1", 1);
        Assert.Null(scene.Player.EquippedItem.Get());
        enabler.OnInteract(scene.Player);
        Assert.True(enabler.isInside);
        Assert.False(scene.DataManager.CanSave);
    }

    /// <summary>A quad whose broken board refused the player twice leaves nothing behind: when the player, on foot, is
    /// later knocked down (PlayerRagdollController's ragdoll), no quad crash is played on him.</summary>
    [Fact]
    public void RefusedEntriesPlayNoCrashOnALaterFall()
    {
        var scene = GameScene.NewFreePlay(false, s =>
        {
            Rider(s);
            s.Player.gameObject.AddComponent<CCDrivenController>();   // the player's movement, stopped while he lies
            var music = ScriptableObject.CreateInstance<MusicPlayer>();
            Set(music, "musicToPlay", new List<int> { 0 });
            Set(s.Player.GetComponent<PlayerRagdollController>(), "musicPlayer", music);
        });
        scene.DataManager.ClickStartButton();
        var go = Quad();
        var enabler = go.GetComponent<QuadEnabler>();
        go.SetActive(true);
        Frames(3);
        var fell = new List<VehicleType>();
        scene.GameEvents.OnVehicleFellOff += type => fell.Add(type);
        go.GetComponentInChildren<QuadBoardController>(true).BreakBoard();
        enabler.EnableVehicle();
        enabler.EnableVehicle();
        Assert.False(enabler.isInside);
        float health = scene.Player.Health.Get();

        scene.Player.GetComponent<CameraTypeToggler>().cameraType = CameraTypeToggler.CameraType.TPP;
        PlayerRagdollController.Instance.OnOnlyRagdoll(new Vector3(0f, 0f, 3f));
        Assert.Empty(fell);
        Assert.Equal(health, scene.Player.Health.Get());
    }
}
