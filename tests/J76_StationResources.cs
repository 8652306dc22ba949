using System.Collections.Generic;
using Evlemex.OccupyMars.MinerSpotSytem;
using UltimateSurvival;
using UnityEngine;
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

    [Fact]
    public void ATipperUnloadedAtTheStationAddsItsRock()
    {
        var scene = GameScene.Build();
        var changes = new List<(RockResources, int)>();
        scene.GameEvents.OnResourceChange += (r, v, total) => changes.Add((r, v));
        float unloaded = 0;
        scene.GameEvents.OnSemiTrailerUnload += amount => unloaded = amount;
        var rover = J98_RemoteRover.Rover(scene);
        GameScene.Parts(rover.RoverPanelController, "progressTitle");   // the panel's progress notice
        var hook = rover.tyl.GetComponent<Trailer>();   // the rover's hook
        hook.m_Animator = hook.gameObject.AddComponent<Animator>();
        hook.gameObject.AddComponent<BoxCollider>();
        GameScene.Parts(hook, "ParentPoint", "checkPlace", "_as");
        GameScene.Deserialized(hook.gameObject);

        // The station: the miner, its drop zone.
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
        var zone = Child(station, "DropZone");
        Set(zone.AddComponent<SemiTrailerCheck>(), "semiTrailerHandler", station);
        GameScene.Deserialized(station);
        station.SetActive(true);

        // The tipper (its bucket three levels under its body) on the rover's hook, its bucket full of iron as a save left it.
        var tipper = new GameObject("Tipper") { tag = "RoverPickupElement" };
        tipper.SetActive(false);
        tipper.AddComponent<Rigidbody>();
        tipper.AddComponent<BoxCollider>();
        tipper.AddComponent<EntityEventHandler>();
        tipper.AddComponent<UnitVitals>();
        tipper.AddComponent<SemiTrailerData>().semiTrailerType = Trailer.SemiTruckType.Tipper;
        var keeper = Child(tipper, "Keeper");
        keeper.tag = "Feeder";   // the load's collider, which the drop zone answers
        keeper.AddComponent<BoxCollider>();
        var bucketGo = Child(Child(keeper, "Frame"), "Bucket");
        bucketGo.AddComponent<AudioSource>();
        var bucket = bucketGo.AddComponent<RoverBucket>();
        GameScene.Parts(bucket, "bucket", "Doors", "rocksParticle", "tipperTrigger");
        bucket.Bucket.material = new Material((Shader)null);
        GameScene.Deserialized(tipper);
        tipper.SetActive(true);
        Frames(1);
        bucket.FromLoad(new RoverBucketES2_V15 { actualRb = 250, mass = new[] { 0, 250, 0, 0, 0 } });
        hook.SendMessage("OnTriggerEnter", tipper.GetComponent<Collider>());
        hook.TryChangeStatus();
        hook.m_Animator.Play("PickUpHook");
        Frames(2);

        zone.SendMessage("OnTriggerEnter", keeper.GetComponent<Collider>());
        Assert.True(hook.DropRocksFromKeeper());
        for (int i = 0; i < 100 && unloaded == 0; i++) EngineHost.Frame(0.1f);

        Assert.Equal(250f, unloaded);
        Assert.True(bucket.IsEmpty());
        Assert.Equal(250f, miner.MinedResources);
        Assert.Equal(new[] { (RockResources.Iron, 100), (RockResources.Iron, 100), (RockResources.Iron, 50) }, changes);
    }
}
