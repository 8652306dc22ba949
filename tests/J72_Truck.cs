using System.Collections.Generic;
using System.Reflection;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.MinerSpotSytem;
using Evlemex.OccupyMars.SemiTrailer;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>J72: the truck (MarsTruckEnabler): a pickup dropped into its bucket (ItemRecycler.OnTriggerEnter) loads
/// resources and the idle truck holds them; entering drives it loaded; the unload button (MarsTruckPanelController)
/// tips nothing outside a drop zone; in a station's drop zone (its main trigger's OnTriggerEnter) the load is tipped
/// into the station and the truck drives on empty. A battery snapped into its power extension is saved and loaded with
/// its charge counted once. Start: the recycler's trigger, EnableVehicle, the unload button, the battery's snap.</summary>
public class J72_Truck : EngineTest
{
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>The truck (inactive) as its prefab holds it: the quad's body with the truck's enabler and data, its hood, cabin,
    /// tipper bucket with its recycler, and its panel.</summary>
    internal static GameObject Truck(GameScene scene)
    {
        var go = J71_LightVehicle.Quad<MarsTruckEnabler>();
        var truck = go.GetComponent<MarsTruckEnabler>();
        var holder = go.GetComponent<LightVehicleReferencesHolder>();
        go.GetComponent<CarController>().enabled = false;   // the old quad drive the enabler requires; the truck drives on its VehicleController
        var data = go.GetComponent<MarsTruckData>();
        GameScene.Parts(data, "oxygenDevice", "powerUpgrade");
        Set(data, "containerData", go.AddComponent<ContainerData>());   // the cargo
        data.ContainerData._cointainer = scene.Container(go, "Cargo", 4);
        var hood = Child<QuadHood>(go, "Hood");
        Set(hood, "doorOpener", hood.gameObject.AddComponent<SimpleDoorOpener>());
        Set(hood, "boardController", go.GetComponentInChildren<QuadBoardController>(true));
        Set(truck, "hood", hood);
        Set(truck, "vehicleDoors", new List<VehicleDoor>());
        Set(truck, "truckInsideArea", Child<TruckInsideArea>(go, "Cabin"));

        // The tipper bucket (tagged as a feeder for drop zones), its recycler and the truck's panel.
        var bucket = Child<LightVehicleBucket>(go, "Bucket");
        bucket.gameObject.tag = "Feeder";
        bucket.gameObject.AddComponent<BoxCollider>();
        Set(bucket, "_lightVehicleReferenceHolder", holder);
        Set(bucket, "m_AudioSource", bucket.gameObject.AddComponent<AudioSource>());
        Set(bucket, "maxRB", 1000);
        var model = Child<MeshRenderer>(go, "BucketModel");
        model.material = new Material((Shader)null);
        Set(bucket, "bucket", model);
        Set(bucket, "Doors", new GameObject("BucketDoors").transform);
        Set(bucket, "tipperTrigger", Child<BoxCollider>(go, "Tipper"));
        Set(bucket, "rocksParticle", Child<ParticleSystem>(go, "Rocks"));
        var gate = Child<VehicleDoor>(go, "TailGate");
        GameScene.Parts(gate, "audioDecompress", "decompressionParticles");
        Set(bucket, "bucketTailGate", gate);
        foreach (var name in new[] { "truckLoadedVehicleCollider", "truckRideOnCollider", "truckBucketFrontCollider", "truckBucketSideCollider" })
            Set(bucket, name, Child<BoxCollider>(go, name));
        var particle = new GameObject("RecycleParticle");
        particle.SetActive(false);
        Set(bucket, "dropParticle", particle);
        var recycler = Child<ItemRecyclerRoverBucket>(go, "Recycler");
        Set(recycler, "bucket", bucket);
        Set(recycler, "itemDatabase", scene.Database);
        Set(recycler, "m_AudioSource", recycler.gameObject.AddComponent<AudioSource>());
        Set(recycler, "dropParticle", particle);
        Set(recycler, "canRecyclePickups", true);
        Set(recycler, "canRecycleRocks", false);
        Set(recycler, "alwaysReturnMaxResources", true);
        Set(recycler, "maxPercentage", 1f);
        var panel = Child<MarsTruckPanelController>(go, "Panel");
        Set(panel, "_lightVehicleReferenceHolder", holder);
        Set(panel, "loadTypeText", Child<TMPro.TextMeshProUGUI>(go, "LoadType"));
        Set(panel, "trailerUnloadProgressText", Child<TMPro.TextMeshProUGUI>(go, "UnloadProgress"));
        GameScene.Parts(panel, "vehicleImage", "trailerUnloadProgressBar", "unloadQuestionPanel",
            "unloadProgressPanel", "emergencyUnloadQuestionPanel");
        holder.internalVehicleReferences.AddRange(new Component[] { bucket, panel });
        GameScene.Deserialized(go);
        return go;
    }

    [Fact]
    public void LoadedTruckTipsIntoAStationOnlyInItsDropZone()
    {
        var scene = GameScene.Build();
        J71_LightVehicle.Rider(scene);
        scene.AddItem("Iron", 80, 100).Category = "Resource";
        scene.AddItem("SteelPlate", 81, 50).Recipe = new InventoryRecipe { RequiredItems = new[] { new RequiredItem("Iron", 10) } };

        var go = Truck(scene);
        var truck = go.GetComponent<MarsTruckEnabler>();
        var holder = go.GetComponent<LightVehicleReferencesHolder>();
        var root = new GameObject("MarsTruck");
        go.transform.SetParent(root.transform);
        var attachments = Child<LightVehicleAttachmentHolder>(root, "Attachments");
        attachments.LightVehicleReferenceHolder = holder;
        holder.internalVehicleReferences.Add(attachments);
        var bucket = go.GetComponentInChildren<LightVehicleBucket>(true);
        var bucketCollider = bucket.GetComponent<BoxCollider>();
        var recycler = go.GetComponentInChildren<ItemRecyclerRoverBucket>(true);
        var panel = go.GetComponentInChildren<MarsTruckPanelController>(true);
        go.SetActive(true);
        Frames(3);

        // The station (a miner on an iron deposit, its build stages) and its drop zone; it looks up the rover's hook (J74).
        J74_Trailers.RoverHook(out _);
        var station = new GameObject("Station");
        station.SetActive(false);
        var miner = station.AddComponent<Miner>();
        Set(miner, "buildStepByStep", station.AddComponent<BuildStepByStep>());
        miner.GetComponent<BuildStepByStep>().m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        Set(miner, "m_AudioSource", station.AddComponent<AudioSource>());
        Set(miner, "rocksDropAudioSource", miner.GetComponent<AudioSource>());
        GameScene.Parts(miner, "playerDeadTrigger");
        station.SetActive(true);
        var zone = Child<SemiTrailerHandlerMainTrigger>(station, "DropZone");
        Set(zone, "semiTrailerHandler", station);

        // A pickup of 3 plates in the bucket: 30 iron loaded, the idle truck now holds resources.
        var pickup = new GameObject("Pickup");
        pickup.SetActive(false);
        pickup.AddComponent<Rigidbody>();
        var pickupCollider = pickup.AddComponent<BoxCollider>();
        Set(pickup.AddComponent<ItemPickup>(), "m_DefaultItem", "SteelPlate");
        Set(pickup.GetComponent<ItemPickup>(), "m_DefaultAmount", 3);
        GameScene.Deserialized(pickup);
        pickup.SetActive(true);
        typeof(ItemRecycler).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(recycler, new object[] { pickupCollider });
        Frames(60);
        Assert.Equal(30, bucket.ActualRB);
        Assert.Same(truck._marsTruckState_Idle_ResourcesAttached, truck.CurrentState);

        // Driving it loaded; the unload button outside a drop zone tips nothing.
        truck.EnableVehicle();
        Assert.Same(truck._marsTruckState_Drivable_ResourcesAttached, truck.CurrentState);
        panel.OnUnloadButtonClicked();
        Frames(60);
        Assert.Equal(30, bucket.ActualRB);
        Assert.Equal(0f, miner.MinedResources);

        // In the station's drop zone the load goes into the station; the truck drives on empty.
        typeof(SemiTrailerHandlerMainTrigger).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(zone, new object[] { bucketCollider });
        panel.OnUnloadButtonClicked();
        Assert.Same(truck._marsTruckState_Unloading, truck.CurrentState);
        Frames(300);
        Assert.Equal(0, bucket.ActualRB);
        Assert.Equal(30f, miner.MinedResources, 3);
        Assert.Same(truck._marsTruckState_Drivable_NothingAttached, truck.CurrentState);
        // The truck and the station as the scene holds them run without an exception logged.
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }

    /// <summary>A truck (spawned from its prefab) driven down to 40 of its 100, a charged battery (50) snapped into its power
    /// extension: 90; saved and loaded, the truck holds 90 again, the battery's charge counted once.</summary>
    [Fact]
    public void ATrucksChargeWithABatteryIsKeptThroughASaveAndLoad()
    {
        var prefabs = new GameObject("Prefabs");   // assets: kept out of the scenes
        prefabs.SetActive(false);
        Object.DontDestroyOnLoad(prefabs);
        var battery = J33_DragBuilder.Part("TruckBattery", Vector3.zero, prefabs.transform);
        var game = GameScene.NewFreePlay(false, s => s.AddItem("TruckBattery", 90, 1, GameScene.Float("Durability", 50f)));
        game.DataManager.ClickStartButton();
        var prefab = Truck(game);
        prefab.transform.SetParent(prefabs.transform, false);
        var data = prefab.GetComponent<MarsTruckData>();
        var socket = BuildingPieces.Child(data.PowerUpgrade.gameObject, "BatterySocket").AddComponent<Socket>();
        socket.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        socket.PieceOffsets.Add(new Socket.PieceOffset(battery.GetComponent<BuildingPiece>(), Vector3.zero, Vector3.zero));
        Set(data.PowerUpgrade, "sockets", new[] { new DragBuilderSocket { Socket = socket, EnableOnPlace = new int[0], OutlineColliderOnSnap = new GameObject[0] } });
        var onAdd = new DragBuilderStatic.OnBSomethingDoOnSocket();
        onAdd.AddListener(data.AddPowerExtension);
        Set(data.PowerUpgrade, "onAddPart", onAdd);
        prefab.SetActive(true);
        var freeplay = EngineHost.SceneBuilders["Freeplay"];   // the free play scene's spawner holds the truck prefab
        EngineHost.SceneBuilders["Freeplay"] = s => { freeplay(s); Set(Object.FindObjectOfType<VehiclesSpawner>(), "truckPrefab", prefab); };
        Set(MonoSingleton<VehiclesSpawner>.Instance, "truckPrefab", prefab);
        var truck = MonoSingleton<VehiclesSpawner>.Instance.SpawnLightVehicle(VehicleType.Truck, new Vector3(10, 0, 5), Quaternion.identity, false);
        Frames(3);
        truck.GetReference<LightVehicleEnabler>().batteryController.UnChargeBattery(60f);

        var part = J33_DragBuilder.Part("TruckBattery", truck.transform.position);
        game.Player.SelectedDragableObject.Set(part);
        part.SendMessage("OnTriggerEnter", truck.GetReference<MarsTruckData>().PowerUpgrade.GetSockets()[0].Socket.GetComponent<Collider>());
        part.onSnap();
        game.Player.SelectedDragableObject.Set(null);
        Assert.Equal(90f, truck.GetReference<LightVehicleEnabler>().batteryController.GetBatteryLevel());

        var loaded = game.SaveAndLoad();
        Assert.True(loaded.GameControllerSecond.VehiclesManager.TryGetLightVehicle(truck.GetReference<LightVehicleData>().VehicleId, out truck));
        Assert.Equal(90f, truck.GetReference<LightVehicleEnabler>().batteryController.GetBatteryLevel());
    }

    /// <summary>The truck and the given number of quads spawned from their prefabs (each body under its vehicle's root) in a
    /// started free play game.</summary>
    static (LightVehicleReferencesHolder truck, LightVehicleReferencesHolder[] quads) TruckAndQuads(GameScene game, int quads)
    {
        var prefabs = new GameObject("Prefabs");   // assets: kept out of the scenes
        prefabs.SetActive(false);
        Object.DontDestroyOnLoad(prefabs);
        J71_LightVehicle.Rider(game);
        GameObject Rooted(GameObject body)
        {
            var root = new GameObject(body.name + "Root");
            root.transform.SetParent(prefabs.transform, false);
            body.transform.SetParent(root.transform, false);
            root.AddComponent<LightVehicleReferencesHolder>().internalVehicleReferences =
                new List<Component>(body.GetComponent<LightVehicleReferencesHolder>().internalVehicleReferences);
            body.SetActive(true);
            return root;
        }
        var truckBody = Truck(game);
        var attachments = Child<LightVehicleAttachmentHolder>(truckBody, "Attachments");
        attachments.LightVehicleReferenceHolder = truckBody.GetComponent<LightVehicleReferencesHolder>();
        attachments.LightVehicleReferenceHolder.internalVehicleReferences.Add(attachments);
        GameScene.Parts(attachments, "attachedVehiclePosition", "attachedVehicleSpawnPoint");
        var quadBody = J71_LightVehicle.Quad();
        var quadEnabler = quadBody.GetComponent<QuadEnabler>();
        Set(quadEnabler, "canBeAttachedToVehicles", true);
        GameScene.Parts(quadEnabler, "attachedVehicleVisualsObject", "cratesVisuals", "cratesParent", "onTruckCollider", "jetVisual");
        var truckPrefab = Rooted(truckBody);
        var quadPrefab = Rooted(quadBody);
        var freeplay = EngineHost.SceneBuilders["Freeplay"];   // the free play scene's spawner holds the prefabs
        EngineHost.SceneBuilders["Freeplay"] = s =>
        {
            freeplay(s);
            Set(Object.FindObjectOfType<VehiclesSpawner>(), "truckPrefab", truckPrefab);
            Set(Object.FindObjectOfType<VehiclesSpawner>(), "quadPrefab", quadPrefab);
        };
        Set(MonoSingleton<VehiclesSpawner>.Instance, "truckPrefab", truckPrefab);
        Set(MonoSingleton<VehiclesSpawner>.Instance, "quadPrefab", quadPrefab);
        var truck = MonoSingleton<VehiclesSpawner>.Instance.SpawnLightVehicle(VehicleType.Truck, new Vector3(10, 0, 5), Quaternion.identity, false);
        var spawned = new LightVehicleReferencesHolder[quads];
        for (int i = 0; i < quads; i++)
            spawned[i] = MonoSingleton<VehiclesSpawner>.Instance.SpawnLightVehicle(VehicleType.Quad, new Vector3(10 + 5 * i, 3, 5), Quaternion.identity, false);
        Frames(3);
        return (truck, spawned);
    }

    /// <summary>A quad and the truck spawned from their prefabs, the quad left on the truck's bed (attached, as its exit over
    /// the truck docks it): the truck is idle with a vehicle; saved and loaded, the loaded quad is on the loaded truck again.</summary>
    [Fact]
    public void AQuadOnTheTruckIsOnItAgainAfterASaveAndLoad()
    {
        var game = GameScene.NewFreePlay(false);
        game.DataManager.ClickStartButton();
        var (truck, quads) = TruckAndQuads(game, 1);
        var quad = quads[0];
        quad.GetReference<LightVehicleEnabler>().AttachToAnotherVehicle(truck.GetReference<LightVehicleEnabler>());
        var truckEnabler = (MarsTruckEnabler)truck.GetReference<LightVehicleEnabler>();
        Assert.Same(truckEnabler._marsTruckState_Idle_VehicleAttached, truckEnabler.CurrentState);

        var loaded = game.SaveAndLoad();
        var manager = loaded.GameControllerSecond.VehiclesManager;
        Assert.True(manager.TryGetLightVehicle(truck.GetReference<LightVehicleData>().VehicleId, out truck));
        Assert.True(manager.TryGetLightVehicle(quad.GetReference<LightVehicleData>().VehicleId, out quad));
        truckEnabler = (MarsTruckEnabler)truck.GetReference<LightVehicleEnabler>();
        Assert.Same(truckEnabler._marsTruckState_Idle_VehicleAttached, truckEnabler.CurrentState);
        Assert.True(quad.GetReference<LightVehicleEnabler>().IsAttachedToAnotherVehicle);
        Assert.Equal(new[] { quad.GetReference<LightVehicleEnabler>().LightVehicleReferenceHolder },
            truckEnabler.ThisLightVehicleAttachmentHolder.AttachedVehiclesReferenesHolders);
    }

    /// <summary>A second quad left over the truck that already carries one is refused (it stays where it is); entered again,
    /// the player is seated on it and the truck still carries the first quad, idle.</summary>
    [Fact]
    public void ASecondQuadRefusedByTheTruckIsEnteredWhereItStands()
    {
        var game = GameScene.NewFreePlay(false);
        game.DataManager.ClickStartButton();
        var (truck, quads) = TruckAndQuads(game, 2);
        var truckEnabler = (MarsTruckEnabler)truck.GetReference<LightVehicleEnabler>();
        var first = quads[0].GetReference<LightVehicleEnabler>();
        var second = quads[1].GetReference<LightVehicleEnabler>();
        first.AttachToAnotherVehicle(truckEnabler);
        second.AttachToAnotherVehicle(truckEnabler);
        Assert.False(second.IsAttachedToAnotherVehicle);

        second.EnableVehicle();
        Assert.True(second.isInside);
        Assert.True(first.IsAttachedToAnotherVehicle);
        Assert.Same(truckEnabler._marsTruckState_Idle_VehicleAttached, truckEnabler.CurrentState);
        Assert.Equal(new[] { first.LightVehicleReferenceHolder }, truckEnabler.ThisLightVehicleAttachmentHolder.AttachedVehiclesReferenesHolders);
    }
}
