using System.Collections.Generic;
using Evlemex.OccupyMars.MinerSpotSytem;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J76: a station (a miner built on an iron deposit) takes a tipper's load: the rover carrying a full tipper
/// enters the station's drop zone and the trailer is unloaded (Trailer.DropRocksFromKeeper); the bucket hands its rock
/// to the station (ISemiTrailerHandler.AddResources) tick by tick, each reported as a resource change, until it is empty.</summary>
public class J76_StationResources : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The rover's hook (the rover, its panel's progress notice).</summary>
    static Trailer Hook(GameScene scene)
    {
        var rover = J98_RemoteRover.Rover(scene);
        GameScene.Parts(rover.RoverPanelController, "progressTitle");   // the panel's progress notice
        var hook = rover.tyl.GetComponent<Trailer>();   // the rover's hook
        hook.m_Animator = hook.gameObject.AddComponent<Animator>();
        hook.gameObject.AddComponent<BoxCollider>();
        GameScene.Parts(hook, "ParentPoint", "checkPlace", "_as");
        GameScene.Deserialized(hook.gameObject);
        return hook;
    }

    /// <summary>The station: the miner on an iron deposit, its drop zone.</summary>
    static Miner Station(out GameObject zone)
    {
        var station = new GameObject("Miner");
        station.SetActive(false);
        var miner = station.AddComponent<Miner>();
        var build = station.AddComponent<BuildStepByStep>();
        build.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        build.TargetObject = Child(station, "Model");
        Set(miner, "buildStepByStep", build);
        GameScene.Parts(miner, "m_AudioSource", "rocksDropAudioSource", "playerDeadTrigger");
        var variation = new MinerSpotDatabase.Element();
        Set(variation, "resourceType", RockResources.Iron);
        Set(miner, "spotNotMono", new MinerSpotNotMono { MinerSpotVariation = variation });
        zone = Child(station, "DropZone");
        Set(zone.AddComponent<SemiTrailerCheck>(), "semiTrailerHandler", station);
        GameScene.Deserialized(station);
        station.SetActive(true);
        return miner;
    }

    /// <summary>The tipper (its bucket three levels under its body) holding <paramref name="iron"/> iron as a save left it,
    /// taken onto the rover's hook.</summary>
    static RoverBucket Tipper(Trailer hook, int iron, out GameObject keeper)
    {
        var tipper = new GameObject("Tipper") { tag = "RoverPickupElement" };
        tipper.SetActive(false);
        tipper.AddComponent<Rigidbody>();
        tipper.AddComponent<BoxCollider>();
        tipper.AddComponent<EntityEventHandler>();
        tipper.AddComponent<UnitVitals>();
        tipper.AddComponent<SemiTrailerData>().semiTrailerType = Trailer.SemiTruckType.Tipper;
        keeper = Child(tipper, "Keeper");
        keeper.tag = "Feeder";   // the load's collider, which the drop zone answers
        keeper.AddComponent<BoxCollider>();
        var bucketGo = Child(Child(keeper, "Frame"), "Bucket");
        bucketGo.AddComponent<AudioSource>();
        var bucket = bucketGo.AddComponent<RoverBucket>();
        GameScene.Parts(bucket, "bucket", "Doors", "rocksParticle", "tipperTrigger", "centralPoint");
        bucket.Bucket.material = new Material((Shader)null);
        GameScene.Deserialized(tipper);
        tipper.SetActive(true);
        Frames(1);
        bucket.FromLoad(new RoverBucketES2_V15 { actualRb = iron, mass = new[] { 0, iron, 0, 0, 0 } });
        hook.SendMessage("OnTriggerEnter", tipper.GetComponent<Collider>());
        hook.TryChangeStatus();
        hook.m_Animator.Play("PickUpHook");
        return bucket;
    }

    [Fact]
    public void ATipperUnloadedAtTheStationAddsItsRock()
    {
        var scene = GameScene.Build();
        var changes = new List<(RockResources, int)>();
        scene.GameEvents.OnResourceChange += (r, v, total) => changes.Add((r, v));
        float unloaded = 0;
        scene.GameEvents.OnSemiTrailerUnload += amount => unloaded = amount;
        var hook = Hook(scene);
        var miner = Station(out var zone);
        var bucket = Tipper(hook, 250, out var keeper);
        Frames(2);

        zone.SendMessage("OnTriggerEnter", keeper.GetComponent<Collider>());
        Assert.True(hook.DropRocksFromKeeper());
        for (int i = 0; i < 100 && unloaded == 0; i++) EngineHost.Frame(0.1f);

        Assert.Equal(250f, unloaded);
        Assert.True(bucket.IsEmpty());
        Assert.Equal(250f, miner.MinedResources);
        Assert.Equal(new[] { (RockResources.Iron, 100), (RockResources.Iron, 100), (RockResources.Iron, 50) }, changes);
    }

    /// <summary>The container trailer (the box three levels under its body, four slots) as a save left it, woken.</summary>
    static GameObject ContainerTrailer(GameScene scene, out GameObject keeper, out Container container, out UltimateSurvival.GUISystem.ItemContainer items)
    {
        var trailer = new GameObject("ContainerTrailer") { tag = "RoverPickupElement" };
        trailer.SetActive(false);
        trailer.AddComponent<Rigidbody>();
        trailer.AddComponent<BoxCollider>();
        trailer.AddComponent<EntityEventHandler>();
        trailer.AddComponent<UnitVitals>();
        trailer.AddComponent<SemiTrailerData>().semiTrailerType = Trailer.SemiTruckType.Container;
        trailer.AddComponent<Animator>();
        var panel = Child(trailer, "InventoryPanel").AddComponent<ConteinerInventoryPanel>();
        trailer.AddComponent<ConteinerDataHolder>().conInvPanel = panel;
        panel.conDataHolder = trailer.GetComponent<ConteinerDataHolder>();
        keeper = Child(trailer, "Keeper");
        keeper.tag = "Feeder";
        keeper.AddComponent<BoxCollider>();
        var box = Child(Child(keeper, "Frame"), "Box");
        container = box.AddComponent<Container>();
        items = panel.ContainerConteiner = scene.Container(box, "Items", 4);
        panel.ContainerPlayer = scene.Container(panel.gameObject, "Player", 4);
        panel.SlotsFoContainer = 4;
        Set(container, "itemContener", items);
        var recycler = Child(box, "Recycler").AddComponent<ItemRecyclerContainer>();
        Set(recycler, "itemDatabase", scene.Database);
        Set(recycler, "container", container);
        Set(recycler, "minPercentage", 0.3f);   // the share of the ore given back, 30 %
        Set(recycler, "maxPercentage", 0.3f);
        Set(container, "itemRecycler", recycler);
        GameScene.Parts(container, "m_AudioSource", "rocksParticle");
        GameScene.Parts(recycler, "m_AudioSource", "dropParticle");
        GameScene.Deserialized(trailer);
        trailer.SetActive(true);
        EngineHost.Frame(0.2f);   // the panel's slots set up
        return trailer;
    }

    /// <summary>A container trailer unloaded at the station: its items are broken down to their ore by their recipes
    /// (ItemRecyclerContainer), each level's amount counting, and the ore is added to the station.</summary>
    [Fact]
    public void AContainerUnloadedAtTheStationAddsTheOreOfItsItems()
    {
        var scene = GameScene.Build();
        scene.AddItem("Iron", 80, 100).Category = "Resource";
        scene.AddItem("SteelPlate", 81, 50).Recipe = new InventoryRecipe { RequiredItems = new[] { new RequiredItem("Iron", 10) } };
        scene.AddItem("Frame", 82, 10).Recipe = new InventoryRecipe { RequiredItems = new[] { new RequiredItem("SteelPlate", 2) } };
        var hook = Hook(scene);
        RoverChangeBitController.Instance.RPC = CrainManipulation.Instance.RPC;   // the rack's panel (the rover's welder bit)
        var miner = Station(out var zone);
        var trailer = ContainerTrailer(scene, out var keeper, out var container, out var items);
        items.TryAddItem("Frame", 3);
        hook.SendMessage("OnTriggerEnter", trailer.GetComponent<Collider>());
        hook.TryChangeStatus();
        hook.m_Animator.Play("PickUpHook");
        Frames(2);

        zone.SendMessage("OnTriggerEnter", keeper.GetComponent<Collider>());
        Assert.True(hook.DropRocksFromKeeper());
        for (int i = 0; i < 100 && !container.isContainerEmpty(); i++) EngineHost.Frame(0.1f);

        Assert.True(container.isContainerEmpty());
        Assert.Equal(18f, miner.MinedResources, 3);   // 30 % of 3 frames × 2 plates × 10 iron
    }

    /// <summary>A button of the rover's panel: its image on a frame, the frame's collider the click.</summary>
    static Image Button(RoverPanelController panel, string field)
    {
        var frame = Child(panel.gameObject, field);
        frame.AddComponent<BoxCollider>();
        var image = Child(frame, "Image").AddComponent<Image>();
        Set(panel, field, image);
        return image;
    }

    /// <summary>At a station's load zone the rover's panel shows the Load button (ShowUnloadPanel LOAD, as the miner's poll
    /// calls it) for the container trailer on the hook: usable while the container has room, not once it is full.</summary>
    [Fact]
    public void TheLoadButtonIsUsableWhileTheContainerHasRoom()
    {
        var scene = GameScene.Build();
        scene.AddItem("Iron", 80, 10).Category = "Resource";
        var hook = Hook(scene);
        var panel = RoverChangeBitController.Instance.RPC = CrainManipulation.Instance.RPC;   // the rover's panel, the rack's too
        Button(panel, "buttonUnload");
        var load = Button(panel, "buttonLoad");
        var trailer = ContainerTrailer(scene, out _, out _, out var items);
        items.TryAddItem("Iron", 25);   // three of four slots taken, one of them half full
        hook.SendMessage("OnTriggerEnter", trailer.GetComponent<Collider>());
        hook.TryChangeStatus();
        hook.m_Animator.Play("PickUpHook");
        for (int i = 0; i < 130; i++) EngineHost.Frame(0.1f);   // the 12 s of connecting

        panel.ShowUnloadPanel(true, RoverPanelController.UnloadRoverNotification.UnloadType.LOAD, hook);
        Assert.True(load.enabled);

        items.TryAddItem("Iron", 15);   // all four slots full
        panel.ShowUnloadPanel(true, RoverPanelController.UnloadRoverNotification.UnloadType.LOAD, hook);
        Assert.False(load.enabled);
    }

    /// <summary>A station's enter trigger, which hands the station the rover's panel as it wakes.</summary>
    static void EnterTrigger(GameObject station)
    {
        var trigger = Child(station, "EnterTrigger");
        trigger.SetActive(false);
        Set(trigger.AddComponent<Evlemex.OccupyMars.SemiTrailer.SemiTrailerHandlerEnterExitTrigger>(), "semiTrailerHandler", station);
        trigger.SetActive(true);
    }

    /// <summary>A tipper with room, offered Unload at a crusher (its own check, the rover on its place and the tipper in its
    /// drop zone) and driven off, then parked at a miner with ore: the miner's poll offers Load and the Load button is usable.</summary>
    [Fact]
    public void AfterAnUnloadOfferTheLoadButtonIsUsableAtAMiner()
    {
        var scene = GameScene.Build();
        scene.AddItem("Iron", 80, 100).Category = "Resource";
        var hook = Hook(scene);
        var panel = RoverChangeBitController.Instance.RPC = CrainManipulation.Instance.RPC;
        Button(panel, "buttonUnload").enabled = false;   // as an Unload offer for an empty trailer leaves it
        var load = Button(panel, "buttonLoad");

        // The crusher (a small one with its panel and power device) and its drop zone; its enter trigger hands it the rover's panel.
        var building = new GameObject("SmallShredder");
        building.SetActive(false);
        var crusher = building.AddComponent<SmallShredder>();
        var crusherPanel = Child(building, "Panel").AddComponent<SmallShredderPanel>();
        Set(crusherPanel, "playerInventory", scene.Container(crusherPanel.gameObject, "PlayerInventory", 24));
        Set(crusherPanel, "crusherInventory", scene.Container(crusherPanel.gameObject, "CrusherInventory", 6));
        Set(crusherPanel, "changePanel", crusherPanel.gameObject.AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanel>());
        Set(crusherPanel, "smallShredder", crusher);
        Set(crusher, "smallShredderPanel", crusherPanel);
        GameScene.Parts(crusher, "deadSmokes", "powerDevice");
        var crusherZone = Child(building, "DropZone");
        Set(crusherZone.AddComponent<SemiTrailerCheck>(), "semiTrailerHandler", building);
        GameScene.Deserialized(building);
        building.SetActive(true);
        EnterTrigger(building);
        GameScene.Cable(GameScene.Generator(12f), crusher.GetPowerDevice());

        // The miner holding 500 iron, its panel and crane, its enter trigger.
        var miner = Station(out var minerZone);
        miner.MinedResources = 500;
        EnterTrigger(miner.gameObject);
        GameScene.Parts(miner, "minerPanel", "craneA", "craneARotationHelperPoint");
        GameScene.Parts(Get<MinerPanel>(miner, "minerPanel"), "loadTipper", "loadContainer");
        var bucket = Tipper(hook, 120, out var keeper);
        for (int i = 0; i < 130; i++) EngineHost.Frame(0.1f);   // the 12 s of connecting; the stations find the rover's hook
        miner.transform.position = bucket.CentralPoint.position + new Vector3(5f, 0f, 0f);   // the tipper parked 5 m from its crane

        crusher.SetPlayerPlace(true);
        crusherZone.SendMessage("OnTriggerEnter", keeper.GetComponent<Collider>());
        Assert.True(Get<Image>(panel, "buttonUnload").enabled);   // Unload offered for the tipper's iron
        crusherZone.SendMessage("OnTriggerExit", keeper.GetComponent<Collider>());
        crusher.SetPlayerPlace(false);   // driven off, nothing unloaded

        miner.SetPlayerPlace(true);
        minerZone.SendMessage("OnTriggerEnter", keeper.GetComponent<Collider>());
        EngineHost.Frame(0.3f);
        Assert.True(load.enabled);
    }
}
