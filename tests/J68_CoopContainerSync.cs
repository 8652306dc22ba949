using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Evlemex.OpenCoop.MirrorAsset;
using PlayerProfile;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J68: co-op sync through Command/ClientRpc on the host: a storage container, and (below) a site built. Start: the host started
/// (NetworkManager.StartHost, its player spawned), the building's network object spawned and its
/// GameObjectSynchronizer initialized on the storage, as NetworkBuilding.Initialize does; the monitor's close and open
/// are its DoOnExit/DoOnInteract events (the touchscreen camera is not in the scene); the slots are set up as the
/// storage's panel does once built. Closing sends the slots
/// (CmdSynchronizeState); opening asks the server's state (CmdGetState) and restores the slots from it.</summary>
public class J68_CoopContainerSync : EngineTest
{
    [Fact]
    public void CloseSendsSlotsOpenRestoresThem()
    {
        var scene = GameScene.Build();
        var ore = scene.AddItem("Iron Ore", 40, 20);
        Host();

        var net = new GameObject("NetworkBuilding");
        net.AddComponent<NetworkIdentity>();
        var synchronizer = net.AddComponent<GameObjectSynchronizer>();
        var server = net.GetComponent<ComponentStateServerContainer>();   // required by the synchronizer
        NetworkServer.Spawn(net);

        var storage = new GameObject("Storage");
        var monitor = storage.AddComponent<Monitor2>();
        var slots = scene.Container(storage, "Slots", 3);
        var sync = slots.gameObject.AddComponent<MarsCoopItemContainerSync>();
        Set(sync, "monitor2", monitor);
        Set(sync, "itemContainer", slots);
        GameScene.Deserialized(storage);
        slots.Setup();   // the slots made, as the storage's panel does once built
        Frames(1);

        synchronizer.Initialize(storage);
        Frames(3);
        Assert.True(server.Initialized);
        Assert.True(synchronizer.Initialized);

        // The player puts ore in and closes the monitor: the server keeps the slots.
        Assert.True(slots.TryAddItem(ore, 7, out _));
        monitor.DoOnExit.Invoke();

        // The slot is emptied here (another player's view); opening the monitor restores it from the server.
        slots.ItemHolders[0].SetItem(null);
        Assert.False(slots.ItemHolders[0].HasItem);
        monitor.DoOnInteract.Invoke();
        Assert.True(slots.ItemHolders[0].HasItem);
        Assert.Equal("Iron Ore", slots.ItemHolders[0].CurrentItem.Name);
        Assert.Equal(7, slots.ItemHolders[0].CurrentItem.CurrentInStack);
        Assert.False(slots.ItemHolders[1].HasItem);

        // A sprout grown to 40 % (its growth a range property) put in and the monitor closed: opening restores it grown.
        var sproutData = scene.AddItem("Tomato Sprout", 41, 1, new ItemProperty.Value("GHGrowStatus", ItemProperty.Type.FloatRange, new ItemProperty.FloatRange(0f, 100f, 0f)));
        var sprout = new SavableItem(sproutData);
        sprout.GetPropertyValue("GHGrowStatus").SetValue(ItemProperty.Type.FloatRange, 40f);
        Assert.True(slots.TryAddItem(sprout));
        monitor.DoOnExit.Invoke();
        slots.ItemHolders[1].SetItem(null);
        monitor.DoOnInteract.Invoke();
        Assert.Equal("Tomato Sprout", slots.ItemHolders[1].CurrentItem.Name);
        Assert.Equal(40f, slots.ItemHolders[1].CurrentItem.GetPropertyValue("GHGrowStatus").FloatRange.Current);
    }

    /// <summary>A frame on the host with a leg the host mounted; another player (netId 77) takes it off: his removal reaches the
    /// host's server (CmdRemoveDragBuilderPart → RpcRemoveDragBuilderPart), the host's frame loses it, and after the host's save
    /// and load no leg lies in the world.</summary>
    [Fact]
    public void PartTakenOffByAnotherPlayerIsNotSavedOnTheHost()
    {
        var scene = J33_DragBuilder.FreePlay(out var frame);
        Host();
        var helper = new GameObject("NetworkBuildingsHelper");
        helper.AddComponent<NetworkIdentity>();
        var buildings = helper.AddComponent<NetworkBuildingsHelper>();
        NetworkServer.Spawn(helper);
        var frameNet = frame.gameObject.AddComponent<NetworkIdentity>();
        NetworkServer.Spawn(frame.gameObject);

        J33_DragBuilder.Part("Leg", new Vector3(0, 0, 1));
        J33_DragBuilder.Press(scene, "Interact");
        J33_DragBuilder.Snap(scene, frame.GetSockets()[0].Socket);
        Assert.Equal(1, frame.progress);

        NetworkServer.ReceiveCommand(buildings, "CmdRemoveDragBuilderPart", frameNet, 0, 0, "Leg", 77u);
        Assert.Equal(0, frame.progress);
        scene.SaveAndLoad();
        Assert.DoesNotContain(Object.FindObjectsOfType<DragBuilderPart>(), p => p.gameObject.activeInHierarchy);
    }

    /// <summary>The host started (NetworkManager.StartHost), its player spawned.</summary>
    static void Host()
    {
        var manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        var playerPrefab = new GameObject("NetworkPlayer");
        playerPrefab.SetActive(false);
        playerPrefab.AddComponent<NetworkIdentity>();
        manager.playerPrefab = playerPrefab;
        manager.StartHost();
        Frames(2);
        Assert.NotNull(NetworkClient.localPlayer);
    }

    /// <summary>In a hosted free play game (Start in the co-op menu hosts it, the free play scenes load beside the co-op
    /// gameplay scene): the host's network player finds the local player and binds his hands' tools to its network tools
    /// (LocalPlayer.AttachNetworkPlayer); the site the player places is spawned on the network (NetworkBuildingsHelper →
    /// NetworkBuilding), the welder drawn from the hotbar builds it with the attack button held, and each hit reaches the
    /// network welder (NetworkFPTool), which shows its trail where the welder hits. A cable draw refused for too little cable
    /// leaves the avatar's cable coil hidden (CableSystemFPObject's visibility → NetworkFPRoot). A large pickup the player then takes up
    /// (NetworkPickup → NetworkPlayerObjectsInHands, its held item's SyncVar hook run on the host) is shown in the avatar's big hold.</summary>
    [Fact]
    public void WelderBuildsASiteInAHostedFreePlayGame()
    {
        const string Gameplay = "MarsCoopGameplay";
        var menu = CoopMenuScene.Register(Gameplay);
        // The network player (the room player's prefab) with its network tools: the welder shown to the others, off until
        // drawn, with the tools' sounds.
        var avatar = menu.RoomPlayer;
        var networkPlayer = avatar.AddComponent<NetworkPlayer>();
        Set(networkPlayer, "evlemexNetworkRoomPlayer", avatar.GetComponent<EvlemexNetworkRoomPlayer>());
        Set(networkPlayer, "networkTransform", avatar.AddComponent<NetworkTransformUnreliable>());
        var tools = BuildingPieces.Child(avatar, "NetworkFPRoot");
        var root = tools.AddComponent<NetworkFPRoot>();
        Set(networkPlayer, "networkFpRoot", root);
        tools.AddComponent<AudioSource>();
        var sounds = tools.AddComponent<SoundTools>();
        sounds.StartWelder = sounds.EndWelder = AudioClip.Create("Welder", 4410, 1, 44100, false);
        sounds.WelderLoop = new[] { sounds.StartWelder };
        Set(root, "soundTools", sounds);
        var welderCopy = BuildingPieces.Child(tools, "Welder");
        welderCopy.SetActive(false);
        Set(welderCopy.AddComponent<NetworkFPTool>(), "toolType", PlayerTools.Welder);
        var networkTool = welderCopy.AddComponent<NetworkFPObject>();
        Set(networkTool, "objectName", "Welder");
        Set(networkTool, "usesSoundTools", true);
        Set(networkTool, "soundType", SoundType.Welder);
        var cableCopy = BuildingPieces.Child(tools, "Power Cable"); // the cable coil shown to the others, off until drawn
        cableCopy.SetActive(false);
        var networkCable = cableCopy.AddComponent<NetworkFPObject>();
        Set(networkCable, "objectName", "Power Cable");
        Set(root, "networkTools", new List<NetworkFPObject> { networkTool, networkCable });
        // The avatar's hands: what the player carries is shown at its small or big attach point.
        var hands = avatar.AddComponent<NetworkPlayerObjectsInHands>();
        Set(networkPlayer, "objectsInHands", hands);
        foreach (var point in new[] { "objectAttachPointSmall", "objectAttachPointBig" }) Set(hands, point, BuildingPieces.Child(avatar, point).transform);

        var first = GameScene.Build();
        Object.Destroy(first.CoopManager.gameObject); // the start scene's co-op manager, set to start free play:
        Set(new GameObject("MarsCoopManager").AddComponent<MarsCoopManager>(), "startFreeplay", true);
        GameScene.FreePlayMenu(first.DataManager);
        ItemPickup steel = null;
        var scene = GameScene.OnNextLoad(s =>
        {
            // The player's body and hands (their tools under the local root), bound to the network player by his LocalPlayer.
            var model = s.Body.gameObject;
            var handsGo = BuildingPieces.Child(s.Player.gameObject, "FPManager");
            handsGo.SetActive(false);
            var cable = BuildingPieces.Child(handsGo, "Power Cable").AddComponent<CableSystemFPObject>();
            Set(cable, "m_ObjectName", "Power Cable");
            var welder = s.Hands("Welder", PlayerTools.Welder, FPTool.ToolPurpose.BuildObjects);
            J22_CablesAndPipes.RoverPanel();
            var localRoot = welder.transform.parent.gameObject.AddComponent<LocalFPRoot>();
            Set(localRoot, "fpObjects", new List<FPObject> { welder, cable });
            var local = s.Player.gameObject.AddComponent<LocalPlayer>();
            Set(local, "localFpRoot", localRoot);
            Set(local, "animatorSync", model.AddComponent<AnimatorSync>());
            Set(local, "facePartChanger", model.GetComponent<FacePartsChanger>());
            Set(local, "actorProfileUpdater", model.GetComponent<ActorProfileUpdater>());
            // Steel (a large box as its world object) and the body's hold for large things and pickup layer, as in J18.
            var steelGo = CoopMenuScene.Prefab("Steel");
            steelGo.AddComponent<Rigidbody>();
            steelGo.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
            (steel = steelGo.AddComponent<ItemPickup>()).m_DefaultItem = "Steel";
            GameScene.Deserialized(steelGo);
            s.AddItem("Steel", 11, 10).WorldObject = steelGo;
            s.Body.largeDragObjectParent = BuildingPieces.Child(model, "LargeHold").transform;
            model.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { layerNames = { [4] = "Pickup" } };
            GameScene.Crosshair();
        });
        var building = CoopMenuScene.Prefab("NetworkBuilding"); // the buildings' network helper's prefab
        building.AddComponent<NetworkIdentity>();
        building.AddComponent<GameObjectSynchronizer>();
        building.AddComponent<NetworkInteractablesController>();
        building.AddComponent<BuildStepByStepSynchronization>();
        var networkBuilding = building.AddComponent<NetworkBuilding>();
        EngineHost.SceneBuilders[Gameplay] = _ =>
        {
            var helper = new GameObject("NetworkBuildingsHelper");
            helper.AddComponent<NetworkIdentity>();
            Set(helper.AddComponent<NetworkBuildingsHelper>(), "networkBuildingPrefab", networkBuilding);
        };
        menu.Host(20);
        Assert.True(NetworkServer.active);
        Assert.Equal(GameMode.FreePlay, scene.DataManager.GetMode());

        var sheets = scene.AddItem("Sheet", 10, 50);
        Assert.True(scene.Backpack.TryAddItem(sheets, 5, out _));
        var shelf = BuildingPieces.StepByStep("Shelf", sheets, 3);
        shelf.gameObject.AddComponent<BoxCollider>(); // what the player looks at
        var site = BuildingPieces.Place(scene, shelf, Vector3.zero);
        J19_HotbarEquip.Draw(scene, true, scene.AddItem("Welder", 31, 1, GameScene.Float("Durability", 100f)), PlayerTools.Welder, FPTool.ToolPurpose.BuildObjects);
        J19_HotbarEquip.Hold("Tablet", 1); // leaves building (drops the selected piece)
        var logged = Log.Count;

        scene.Player.transform.position = site.transform.position - new Vector3(0f, 0f, 1.5f);
        J19_HotbarEquip.Hold("Interact", 40);
        Assert.Equal(PieceState.Builded, site.State);
        Assert.Equal(2, scene.Backpack.GetItemCount("Sheet"));
        var networkWelder = NetworkClient.localPlayer.GetComponentInChildren<NetworkFPTool>(); // the host's copy, shown as drawn
        var trail = Get<WelderTrail>(networkWelder, "welderTrail");
        Assert.True(trail.gameObject.activeSelf);
        Assert.Equal(0f, Vector3.Distance(scene.Player.GetComponentInChildren<FPTool>().ToolRay.hit.point, trail.transform.position), 3); // at the welder's hit on the site
        Assert.Same(sounds.StartWelder, networkWelder.GetComponentInParent<AudioSource>().clip);
        Assert.Null(NetworkBuilding.GetNetworkBuildingAssignedToLocalBuilding(site).GetComponent<BuildStepByStepSynchronization>().CurrentBuilder); // the host's builders queue: the player's turn timed out after his last hit
        Assert.DoesNotContain(Log.Skip(logged), l => l.StartsWith("[Exception]"));
        // The welder's sound over, the welder's sound reported stopped (play false) plays nothing on the avatar.
        var toolSound = networkWelder.GetComponentInParent<AudioSource>();
        for (int i = 0; i < 3; i++) EngineHost.Frame(1f);
        Assert.False(toolSound.isPlaying);
        NetworkClient.localPlayer.GetComponentInChildren<NetworkFPRoot>().CmdPlaySound(false, "", false);
        Assert.False(toolSound.isPlaying);

        // The welder put away, the player takes up steel lying as a network pickup (the loot's, made where it is spawned): the
        // avatar shows it at the big attach point, at the large hold's place.
        J19_HotbarEquip.Hold("Hotbar1", 1);
        var loot = CoopMenuScene.Prefab("LootPickup");
        loot.AddComponent<NetworkIdentity>();
        var lootPickup = loot.AddComponent<NetworkPickup>();
        Set(lootPickup, "initializeOnStart", true);
        lootPickup.PickupPrefab = steel;
        scene.Player.transform.SetPositionAndRotation(new Vector3(5f, 0f, 0f), Quaternion.identity);
        // Away from the site, too little cable drawn from the hotbar: refused, and the avatar's coil is hidden again.
        scene.HotbarContainer.TryAddItem(scene.AddItem("Power Cable", 200, 50), 14);
        EngineHost.Frame(1f); // the welder put away
        J19_HotbarEquip.Hold("Hotbar2", 1);
        Assert.Null(scene.Player.EquippedItem.Get());
        Assert.False(NetworkClient.localPlayer.GetComponentInChildren<NetworkFPRoot>().transform.Find("Power Cable").gameObject.activeSelf);
        NetworkServer.Spawn(Object.Instantiate(loot, new Vector3(5f, 0f, 1f), Quaternion.identity));
        Frames(2);
        J18_PickupSaved.TakeUp(scene.Body.GetComponent<Animator>());
        var shown = NetworkClient.localPlayer.GetComponent<NetworkPlayerObjectsInHands>();
        var copy = Assert.Single(Get<Transform>(shown, "objectAttachPointBig").Cast<Transform>());
        Assert.Equal(0.3f, copy.localPosition.z, 3);
    }

    /// <summary>In a hosted game the starting broken quad is spawned on the network (BrokenQuadSpawner.SpawnBrokenQuad, as free play's
    /// start calls it, → NetworkVehiclesSpawner) at the nearest spawner's point and is still there after the spawner's 5 s check.
    /// The host enters it (its interact) and leaves it (the cancel key): leaving sets the
    /// quad's used flag off on the server, and its hook, run on the host, ends the local use and gives the quad's authority back.</summary>
    [Fact]
    public void HostLeavingAQuadGivesItsAuthorityBack()
    {
        const string Gameplay = "MarsCoopGameplay";
        var menu = CoopMenuScene.Register(Gameplay);
        GameScene.Build();
        var scene = GameScene.OnNextLoad();
        EngineHost.SceneBuilders[Gameplay] = EngineHost.SceneBuilders[GameScene.SceneName];
        menu.Host(4);
        J71_LightVehicle.Rider(scene);
        // The network quad's prefab (the quad with its network parts) as the free play scene's vehicles' network spawner holds it.
        var prefab = J71_LightVehicle.Quad();
        prefab.transform.SetParent(CoopMenuScene.Prefab("Quads").transform);
        prefab.AddComponent<NetworkIdentity>();
        prefab.AddComponent<NetworkTransformUnreliable>();
        prefab.AddComponent<GameObjectSynchronizer>();
        prefab.AddComponent<VehicleControllerSync>();
        prefab.SetActive(true);
        new GameObject("VehiclesSpawner").AddComponent<VehiclesSpawner>(); // the free play scene's vehicle spawner
        var spawnerGo = new GameObject("NetworkVehiclesSpawner");
        spawnerGo.AddComponent<NetworkIdentity>();
        Set(spawnerGo.AddComponent<NetworkVehiclesSpawner>(), "brokenQuadPrefab", prefab.AddComponent<NetworkVehicle3>());
        NetworkServer.Spawn(spawnerGo);
        var point = new GameObject("BrokenQuadSpawner");
        point.transform.position = new Vector3(30f, 0f, 20f);
        point.AddComponent<BrokenQuadSpawner>();
        Frames(2);
        BrokenQuadSpawner.SpawnBrokenQuad(scene.Player.transform);
        Frames(3);
        var network = Object.FindObjectsOfType<NetworkVehicle3>().Single(v => v.netId != 0);
        var quad = network.gameObject;
        var identity = quad.GetComponent<NetworkIdentity>();
        for (int i = 0; i < 7; i++) EngineHost.Frame(1f); // the spawner's check 5 s on: the quad is at the point it was spawned at
        Assert.Equal(new Vector3(30f, 0f, 20f), quad.transform.position);

        var enabler = quad.GetComponent<QuadEnabler>();
        enabler.OnInteract(scene.Player);
        Frames(2);
        Assert.True(enabler.isInside);
        Assert.True(identity.isOwned);

        J19_HotbarEquip.Hold("Cancel", 1);
        Frames(2);
        Assert.False(enabler.isInside);
        Assert.False(Get<bool>(network, "isUsedLocally"));
        Assert.False(identity.isOwned);
        Assert.Null(identity.connectionToClient);
    }
}
