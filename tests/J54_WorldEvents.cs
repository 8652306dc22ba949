using System.Collections.Generic;
using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using Evlemex.OccupyMars.QuestEventSystem;
using Evlemex.OccupyMars.QuestEventSystem.Meteorite;
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;
using MapMagic.Terrains;
using UltimateSurvival;
using UltimateSurvivalMod;
using UniStorm;
using UnityEngine;
using Xunit;

/// <summary>
/// J54 (world events): two event spots on a terrain tile are offered to the event spawner once the player has clicked
/// start (the spawners' part of DataManager.ClickStartButton, which also lets the clock run). EventSpawnerManager.Init
/// (as GameControllerSecond wakes) started a timer for each event kind; when the meteor's runs out (the other kinds
/// set far off, as SetupFreeplayEventTimers does) the event is spawned on a free spot: its meteorite object
/// sends a meteor down and the event is tracked; the timer starts again and a second meteor event takes the other
/// spot. The meteor's hit (Meteor.OnCollisionEnter, where the engine's physics calls it) turns on the crater, then
/// the rock. The spawner's save holds both spots with their event and the tracked events.
/// The wrist computer's quest log (its tabs get a notification) is the scene's.
/// </summary>
public class J54_WorldEvents : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>Runs the player loop for this many seconds of play, a second a frame.</summary>
    static void Seconds(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(1f); }

    static void SetAuto(object target, string property, object value) => Set(target, "<" + property + ">k__BackingField", value);

    /// <summary>The gameplay scene with the wrist's quest log tabs, the meteor event kind's assets (due 5 after its
    /// timer starts, close by) and a terrain tile with two event spots, 200 apart.</summary>
    static (GameScene scene, TabGroupQuestPanel tabs, EventData data, TerrainTile tile, List<EventMapObject> spots) MeteorScene() => MeteorObjects(GameScene.Build());

    /// <summary>The meteor scene's objects in <paramref name="scene"/> (also as a load makes the gameplay scene anew).</summary>
    static (GameScene scene, TabGroupQuestPanel tabs, EventData data, TerrainTile tile, List<EventMapObject> spots) MeteorObjects(GameScene scene)
    {
        new GameObject("RocketTargets").AddComponent<RocketTargetController>();
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var tabs = Child(scene.QuestLog.gameObject, "Tabs").AddComponent<TabGroupQuestPanel>();
        tabs.objectsForNotifications = new List<GameObject>();
        foreach (var name in new[] { "Missions", "Events", "Completed" })
        {
            var tab = Child(tabs.gameObject, name);
            tab.AddComponent<RectTransform>();
            Child(tab, "Label");
            tabs.objectsForNotifications.Add(tab);
        }
        GameScene.Deserialized(tabs.gameObject);
        Set(scene.QuestLog, "tabGroup", tabs);
        var badge = Child(prefabs, "NotificationBadge"); // the asset the wrist's tabs show a notification with
        badge.AddComponent<RectTransform>();
        badge.AddComponent<UnityEngine.UI.Image>();
        badge.AddComponent<NotificationElementTechTree>();
        Set(GameControllerSecond.Instance.NotificationSystemManager, "notificationImage", badge);

        // The assets: the falling meteor and the meteorite event (its crater and rock start hidden when it spawns).
        var meteorGo = Child(prefabs, "Meteor");
        meteorGo.AddComponent<Rigidbody>();
        meteorGo.AddComponent<SphereCollider>();
        meteorGo.AddComponent<AudioSource>();
        var meteorPrefab = meteorGo.AddComponent<Meteor>();
        var fire = Child(meteorGo, "Fire");
        Child(fire, "Particles").AddComponent<ParticleSystem>();
        Child(fire, "Glow").SetActive(false);
        meteorPrefab.lightPoint = Child(fire, "Light").AddComponent<Light>();
        Child(meteorGo, "Trail");
        meteorPrefab.GroupPicableRocks = Child(meteorGo, "Rocks");
        Set(scene.Weather, "meteoriteSinglePrefab", meteorGo);
        var eventGo = Child(prefabs, "MeteoriteEvent");
        var meteorite = eventGo.AddComponent<MeteoriteObject>();
        SetAuto(meteorite, "CraterPrefab", Child(eventGo, "Crater"));
        SetAuto(meteorite, "RockPrefab", Child(eventGo, "Rock").AddComponent<BaseRockDestroyer>());
        var data = GameControllerSecond.Instance.EventSpawnerManager.PossibleEvents[1]; // the scene's meteor event kind
        data.mapEvent = eventGo;
        data.minSpawnTime = data.maxSpawnTime = 5;
        data.spawnDistance = SpawnDistance.Close;

        var tile = new GameObject("Tile").AddComponent<TerrainTile>();
        var spots = new List<EventMapObject>();
        for (int i = 0; i < 2; i++)
        {
            var spot = Child(tile.gameObject, "Spot" + i);
            spot.transform.position = new Vector3(200 * i, 0, 300);
            spots.Add(spot.AddComponent<EventMapObject>());
        }
        return (scene, tabs, data, tile, spots);
    }

    /// <summary>The world's ids given out and the clock running; the timers EventSpawnerManager.Init started when
    /// GameControllerSecond woke: the free-play countdowns, the meteor due.</summary>
    static EventSpawnerManager Started(GameScene scene)
    {
        var spawner = GameControllerSecond.Instance.EventSpawnerManager;
        spawner.SetIDFOrNotAssigned();
        GameControllerSecond.Instance.MeteoriteEventSystemObjectController.SetIDFOrNotAssigned();
        scene.Clock.TimeFlow = UniStormSystem.EnableFeature.Enabled;
        Assert.Equal(2, spawner.MapEvents.Count);
        spawner.SetupFreeplayEventTimers();
        return spawner;
    }

    [Fact]
    public void MeteorEventsSpawnOnFreeSpotsAreTrackedHitAndSaved()
    {
        var (scene, tabs, data, tile, spots) = MeteorScene();
        Frames(1);

        var spawner = Started(scene);
        data.currentTimer = 5;
        Seconds(12);
        var first = tile.GetComponentsInChildren<MeteoriteObject>();
        Assert.Single(first);
        Assert.Single(spawner.MapEvents);
        Assert.Single(spawner.TrackedEvents);
        Assert.NotNull(tabs.objectsForNotifications[1].transform.GetChild(0).GetComponent<NotificationElement>()); // the wrist's event tab
        var meteor = first[0].MeteoriteObjectNotMono.Meteorite;
        Assert.NotNull(meteor);
        Assert.False(first[0].CraterPrefab.activeSelf);

        Seconds(12);
        Assert.Equal(2, tile.GetComponentsInChildren<MeteoriteObject>().Length);
        Assert.Empty(spawner.MapEvents);
        Assert.Equal(2, spawner.TrackedEvents.Count);

        // The first meteor hits the ground: the crater, then (a second later) the rock.
        var ground = tile.gameObject.AddComponent<BoxCollider>();
        meteor.SendMessage("OnCollisionEnter", new Collision(ground, first[0].transform.position, Vector3.down * 40f));
        Assert.True(first[0].CraterPrefab.activeSelf);
        Assert.True(first[0].MeteoriteObjectNotMono.MeteoriteHitGround);
        Seconds(2);
        Assert.True(first[0].RockPrefab.gameObject.activeSelf);

        spawner.Save();
        var saved = ES2.LoadList<EventMapObjectNotMonoES2>("TerrainObjectData?tag=EventSpawnerObjectList");
        Assert.Equal(2, saved.Count);
        Assert.All(saved, s => Assert.Equal(1, s.eventType)); // the meteor kind
        Assert.Equal(2, ES2.Load<EventSpawnerManagerES2>("GameData?tag=EventSpawnerManager").trackedEventData.Length);
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));
    }

    /// <summary>A meteor still falling when the game is saved and loaded: it is back in the air over its spot, and its
    /// event stays marked for the next save, which then takes where it is.</summary>
    [Fact]
    public void AMeteorFallingOverALoadIsMarkedForTheNextSave()
    {
        new GameObject("MarsCoopManager").AddComponent<Evlemex.OccupyMars.MarsCoop.MarsCoopManager>(); // kept from the start scene
        EventData data = null;
        TerrainTile tile = null;
        var scene = GameScene.NewFreePlay(false, g => (_, _, data, tile, _) = MeteorObjects(g));
        scene.DataManager.ClickStartButton();
        Frames(1);
        Started(scene);
        data.currentTimer = 5;
        Seconds(12);
        Assert.NotNull(tile.GetComponentInChildren<MeteoriteObject>().MeteoriteObjectNotMono.Meteorite);

        TerrainTile loadedTile = null;
        scene.SaveAndLoad(more: g => loadedTile = MeteorObjects(g).tile);
        var meteorite = loadedTile.GetComponentInChildren<MeteoriteObject>().MeteoriteObjectNotMono;
        Assert.NotNull(meteorite.Meteorite);
        Assert.True(meteorite.NeedUpdate);
    }

    /// <summary>A building stands under one of the two spots: the meteor event is spawned on the free spot, and when
    /// the meteor's timer runs out again no spot is left for it (EventMapObject.CheckIsOccupy tells the blocked one).</summary>
    [Fact]
    public void MeteorEventsSkipASpotWithABuildingUnderIt()
    {
        var (scene, _, _, tile, spots) = MeteorScene();
        var building = new GameObject("Habitat");
        building.transform.position = spots[1].transform.position + Vector3.down * 3f;
        building.AddComponent<BoxCollider>();
        Frames(1);

        var spawner = Started(scene);
        spawner.PossibleEvents[1].currentTimer = 5;
        Seconds(24); // the meteor's timer runs out twice
        Assert.Single(tile.GetComponentsInChildren<MeteoriteObject>());
        Assert.Single(spots[0].GetComponentsInChildren<MeteoriteObject>());
        Assert.Empty(spots[1].GetComponentsInChildren<MeteoriteObject>());
        Assert.Equal(-1, spots[1].EventMapObjectNotMono.EventID);
        Assert.Single(spawner.TrackedEvents);
    }

    /// <summary>A supply drop (its container spawned built, as the event's CreateSupply does) opened from the front: after
    /// a save and load the container's next save still holds the side it was opened from, and only that door is shown.</summary>
    [Fact]
    public void ASupplyDropOpenedFromTheFrontKeepsItsSideOverALoad()
    {
        new GameObject("MarsCoopManager").AddComponent<Evlemex.OccupyMars.MarsCoop.MarsCoopManager>(); // kept from the start scene
        var prefab = SupplyDropPrefab();
        var scene = GameScene.NewFreePlay(false, _ => Resources.Assets["Buildings/SupplyDrop"] = prefab.gameObject);
        scene.DataManager.ClickStartButton();
        Frames(1);
        var table = Object.FindObjectOfType<Outposts.MMItemDropTable>(); // the terrain's loot table with one drop's loot
        var loot = ScriptableObject.CreateInstance<DropEventLoot>();
        loot.items = new List<SavableItem>();
        loot.itemsData = new List<UltimateSurvival.ItemData>();
        table.lootData.eventDropItems.Add(loot);
        table.SetupItems();
        var drop = Object.Instantiate(prefab, new Vector3(0, 300, 20), Quaternion.identity);
        drop.SetState(UltimateSurvival.Building.PieceState.Placed, false, false);
        drop.SetState(UltimateSurvival.Building.PieceState.Builded, false, false);
        Frames(1);
        int id = drop.ID;
        drop.GetComponent<SupplyDropView>().CreateParts(true); // the front door's interaction

        scene.SaveAndLoad();
        var loaded = Object.FindObjectOfType<SupplyDropView>().transform;
        Assert.Equal(id, loaded.GetComponent<UltimateSurvival.Building.BuildingPiece>().ID);
        DataManager.Instance.InvokeOnSaveData();
        Assert.True(ES2.Load<SupplyDropViewES2>("EnviroData?tag=SupplyDropView" + id).WasOpenedFromFront);
        Assert.True(loaded.Find("FrontDoor").gameObject.activeSelf); // the opened door stays, the rest is hidden
        Assert.False(loaded.Find("BackDoor").gameObject.activeSelf);
    }

    /// <summary>The supply drop container asset: a building piece with health, its parachute (folded), doors, and the
    /// loot box it spawns when opened.</summary>
    static UltimateSurvival.Building.BuildingPiece SupplyDropPrefab()
    {
        var box = BuildingPieces.Plain("SupplyLootBox");
        Object.DestroyImmediate(box.GetComponent<GenericVitals>());
        var boxView = box.gameObject.AddComponent<SandstormInventoryBoxView>();
        Set(boxView, "<Monitor2>k__BackingField", box.gameObject.AddComponent<Monitor2>());
        Set(boxView, "<buildingPiece>k__BackingField", box);
        Set(boxView, "<pieceVitals>k__BackingField", box.gameObject.AddComponent<PieceVitals>());
        var rewards = Child(box.gameObject, "Rewards").AddComponent<RewardsSetupUI>();
        Set(rewards, "collectAllButton", Child(rewards.gameObject, "CollectAll"));
        Set(rewards, "allItemsCollectedText", Child(rewards.gameObject, "Collected").AddComponent<TMPro.TextMeshProUGUI>());
        Set(box.gameObject.AddComponent<EventLootRandomizer>(), "rewardsSetup", rewards);
        GameScene.Deserialized(box.gameObject);

        var piece = BuildingPieces.Plain("SupplyDrop");
        var go = piece.gameObject;
        Object.DestroyImmediate(go.GetComponent<GenericVitals>());
        var vitals = go.AddComponent<PieceVitals>();
        var view = go.AddComponent<SupplyDropView>();
        var parachute = Child(go, "Parachute");
        parachute.SetActive(false);
        Set(view, "parachute", parachute.AddComponent<PatachuteSim>());
        Set(view, "sandstormInventoryBoxView", boxView);
        Set(view, "lootSpawnPoint", Child(go, "LootPoint").transform);
        Set(view, "interact", Child(go, "Interact"));
        var doors = new List<IdentifiableSupplyDropPart>();
        foreach (var name in new[] { "FrontDoor", "BackDoor" })
            doors.Add(new IdentifiableSupplyDropPart { Resource = Child(go, name).AddComponent<ResourcesSourcue>() });
        Set(view, "frontDoor", doors[0].Resource);
        Set(view, "backDoor", doors[1].Resource);
        Set(view, "simpleRbAddPushes", doors);
        Set(view, "vitals", vitals);
        Set(view, "containerBuildingPiece", piece);
        Set(view, "rigidbody", go.AddComponent<Rigidbody>());
        Set(view, "collider", go.AddComponent<MeshCollider>());
        Set(view, "audioSource", go.AddComponent<AudioSource>());
        GameScene.Deserialized(go);
        return piece;
    }
}
