using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.SaveSystem;
using Outposts;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J91: outpost loot. Start: a MapMagicOutpost spawned from its markers (two "Random" item spots under a
/// hut), then the engine's trigger call (OnTriggerEnter) for a collider entering it; the drop table's pools are set
/// up as DataManager does when the terrain has loaded (SetupItems).</summary>
public class J91_OutpostLoot : EngineTest
{
    [Fact]
    public void PlayerEnteringRollsEachSpotOnceAndSavesIt()
    {
        var scene = GameScene.Build();
        new GameObject("MarsCoopManager").AddComponent<MarsCoopManager>(); // kept from the start scene
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabs.transform, false);
            return go;
        }
        GameObject Pickup(string item)
        {
            scene.AddItem(item, 100 + prefabs.transform.childCount, 5);
            var go = Prefab(item);
            go.AddComponent<ItemPickup>().m_DefaultItem = item;
            return go;
        }
        var spotPrefab = Prefab("Random item spot");
        spotPrefab.AddComponent<MMOutpostItemSpot>();
        var hutPrefab = Prefab("Hut");

        var loot = ScriptableObject.CreateInstance<MMOutpostLootData>();
        loot.firstItems = new List<GameObject> { Pickup("Battery"), Pickup("Pipe") };
        loot.defaultItems = new List<GameObject> { Pickup("Scrap") };
        loot.secondItems = new List<GameObject>();
        loot.boxItems = new List<GameObject>();
        loot.specialItems = new List<GameObject>();
        loot.eventDropItems = new List<DropEventLoot>();
        // The terrain's MapMagic object carries the drop table.
        var table = scene.GameControllerSecond.MapMagicObject.gameObject.AddComponent<MMItemDropTable>();
        table.lootData = loot;
        table.dropChance = 1f;
        table.SetupItems();

        // The outpost as its prefab holds it: the markers (child 0) and the root the pieces are spawned under.
        var outpostGo = new GameObject("Outpost");
        outpostGo.SetActive(false);
        outpostGo.transform.position = new Vector3(40f, 0f, 40f);
        var outpost = outpostGo.AddComponent<MapMagicOutpost>();
        var markers = new GameObject("SpawnPos");
        markers.transform.SetParent(outpostGo.transform, false);
        var hut = new GameObject("Hut marker");
        hut.transform.SetParent(markers.transform, false);
        hut.AddComponent<OutpostElement>().element = hutPrefab;
        for (int i = 0; i < 2; i++)
        {
            var marker = new GameObject("Spot marker");
            marker.transform.SetParent(hut.transform, false);
            marker.transform.localPosition = new Vector3(i * 4f, 0f, 2f);
            marker.AddComponent<OutpostElement>().element = spotPrefab;
        }
        var baseRoot = new GameObject("Base");
        baseRoot.transform.SetParent(outpostGo.transform, false);
        outpost.spawnPos = markers;
        outpost.spawnedBaseRoot = baseRoot.transform;
        GameScene.Deserialized(outpostGo);
        outpostGo.SetActive(true);
        Frames(3);
        Assert.True(outpost.finished);
        var spots = outpost.ItemDropSpots;
        Assert.Equal(2, spots.Count);

        var enter = typeof(MapMagicOutpost).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic);
        // A rover driving in rolls nothing.
        enter.Invoke(outpost, new object[] { new GameObject("Rover").AddComponent<BoxCollider>() });
        Assert.All(spots, s => Assert.Null(s.spawnedItem));

        // The player (on the player's layer) entering rolls each spot from the first pool: both items, once each.
        scene.Player.gameObject.layer = 24; // the player prefab's layer ("PlayerLayer" in the project settings)
        var player = scene.Player.GetComponent<CharacterController>();
        enter.Invoke(outpost, new object[] { player });
        var items = spots.Select(s => s.spawnedItem).ToList();
        Assert.Equal(new[] { "Battery", "Pipe" }, items.Select(i => i.GetComponent<ItemPickup>().ItemName).OrderBy(n => n));
        Assert.All(items, i => Assert.True(i.GetComponent<ItemPickup>().ItemToAdd.LootItem));
        Assert.All(spots, s => Assert.True(ES2.Exists("EnviroData?tag=MMOutpostItem" + StandardCords.GetSaveString(s.transform.position))));
        var saver = baseRoot.GetComponent<ItemParentSaver>();
        Assert.Equal(items, saver.Elements.Select(e => e.Gameobject));

        // A second entry rolls nothing; a spot whose roll was saved rolls nothing either.
        enter.Invoke(outpost, new object[] { player });
        spots[0].RandItem();
        Assert.Equal(items, spots.Select(s => s.spawnedItem));
        Assert.Equal(2, saver.Elements.Count);
    }
}
