using System.Collections.Generic;
using System.Reflection;
using Evlemex.OccupyMars.MinerSpotSytem;
using Evlemex.OccupyMars.SemiTrailer;
using UltimateSurvival;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>J72: the truck (MarsTruckEnabler): a pickup dropped into its bucket (ItemRecycler.OnTriggerEnter) loads
/// resources and the idle truck holds them; entering drives it loaded; the unload button (MarsTruckPanelController)
/// tips nothing outside a drop zone; in a station's drop zone (its main trigger's OnTriggerEnter) the load is tipped
/// into the station and the truck drives on empty. Start: the recycler's trigger, EnableVehicle, the unload button.</summary>
public class J72_Truck : EngineTest
{
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void LoadedTruckTipsIntoAStationOnlyInItsDropZone()
    {
        var scene = GameScene.Build();
        J71_LightVehicle.Rider(scene);
        scene.AddItem("Iron", 80, 100).Category = "Resource";
        scene.AddItem("SteelPlate", 81, 50).Recipe = new InventoryRecipe { RequiredItems = new[] { new RequiredItem("Iron", 10) } };

        var go = J71_LightVehicle.Quad<MarsTruckEnabler>();
        var truck = go.GetComponent<MarsTruckEnabler>();
        var holder = go.GetComponent<LightVehicleReferencesHolder>();
        go.GetComponent<CarController>().enabled = false;   // the old quad drive the enabler requires; the truck drives on its VehicleController
        var root = new GameObject("MarsTruck");
        go.transform.SetParent(root.transform);
        var attachments = Child<LightVehicleAttachmentHolder>(root, "Attachments");
        attachments.LightVehicleReferenceHolder = holder;
        var hood = Child<QuadHood>(go, "Hood");
        Set(hood, "doorOpener", hood.gameObject.AddComponent<SimpleDoorOpener>());
        Set(hood, "boardController", go.GetComponentInChildren<QuadBoardController>(true));
        Set(truck, "hood", hood);
        Set(truck, "vehicleDoors", new List<VehicleDoor>());
        Set(truck, "truckInsideArea", Child<TruckInsideArea>(go, "Cabin"));

        // The tipper bucket (tagged as a feeder for drop zones), its recycler and the truck's panel.
        var bucket = Child<LightVehicleBucket>(go, "Bucket");
        bucket.gameObject.tag = "Feeder";
        var bucketCollider = bucket.gameObject.AddComponent<BoxCollider>();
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
        holder.internalVehicleReferences.AddRange(new Component[] { bucket, panel, attachments });
        GameScene.Deserialized(go);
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
}
