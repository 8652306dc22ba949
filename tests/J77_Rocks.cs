using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J77: a rock hit (BaseRockDestroyer.applyDamage) turns into its next stage, the pieces a-b-c linked in a
/// chain; mining the middle piece b mines the loose ends with it, each piece detaches, and a mined piece broken by a
/// second full hit drops its ore as pick-ups. The game saved and loaded, the rock is back as its pieces without the broken
/// one; once the other two are broken too, the rock is gone. Start: applyDamage as a tool's hit calls it.</summary>
public class J77_Rocks : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    [Fact]
    public void HitRockBreaksIntoPiecesAndOre()
    {
        new GameObject("MarsCoopManager").AddComponent<Evlemex.OccupyMars.MarsCoop.MarsCoopManager>(); // kept from the start scene
        var scene = GameScene.NewFreePlay(false, Rock);
        var rock = GameObject.Find("Rock").GetComponent<BaseRockDestroyer>();
        GameObject spawned = null;
        rock.OnRockSpawned += go => spawned = go;

        rock.applyDamage(10, EntityEventHandler.DamageType.Normal, null);
        Frames(2);
        Assert.True(rock == null);
        Assert.NotNull(spawned);
        var controller = spawned.GetComponent<RockDestroyerController>();
        Assert.Equal(3, controller.SmallRocks.Count);
        Assert.All(controller.SmallRocks, p => Assert.Equal(RockResources.Iron, p.resources));

        // A hit short of its HP does nothing; mining the middle piece mines the loose ends too.
        var b = controller.SmallRocks[1];
        b.applyDamage(50, EntityEventHandler.DamageType.Normal, null);
        Assert.False(b.mined);
        b.applyDamage(100, EntityEventHandler.DamageType.Normal, null);
        Assert.All(controller.SmallRocks, p => Assert.True(p.mined));
        Assert.All(controller.SmallRocks, p => Assert.Empty(p.neighbors));
        Assert.NotNull(b.GetComponent<Rigidbody>());

        // A mined piece broken by a second full hit drops its ore and goes.
        int before = Object.FindObjectsOfType<SimpleItemPickup>().Length;
        b.applyDamage(100, EntityEventHandler.DamageType.Normal, null);
        var drops = Object.FindObjectsOfType<SimpleItemPickup>();
        Assert.InRange(drops.Length - before, 1, 2);
        Assert.All(drops, p => Assert.Equal(3, p.ItemToAdd.CurrentInStack));
        Assert.False(b.gameObject.activeSelf);

        // Saved and loaded: the rock comes back as its pieces, b broken and gone, a and c mined and loose.
        scene.SaveAndLoad();
        var again = Object.FindObjectOfType<RockDestroyerController>().SmallRocks;
        Assert.True(again[1] == null);
        Assert.All(new[] { again[0], again[2] }, p => Assert.True(p.mined && p.gameObject.activeSelf && p.resources == RockResources.Iron));

        // The two left broken too: the rock is gone.
        var loaded = Object.FindObjectOfType<RockDestroyerController>();
        again[0].applyDamage(100, EntityEventHandler.DamageType.Normal, null);
        again[2].applyDamage(100, EntityEventHandler.DamageType.Normal, null);
        Frames(2);
        Assert.True(loaded == null);
    }

    /// <summary>The campaign's terrain wakes with a chunk already on (its terrain events not yet added) and the rock prefab
    /// kept off (RocksForCampaign's PrefabRock, the scene's rock): the chunk gets one rock at its spot, and a hit breaks it.</summary>
    [Fact]
    public void ACampaignChunkOnAtTheStartGetsItsRock()
    {
        new GameObject("MarsCoopManager").AddComponent<Evlemex.OccupyMars.MarsCoop.MarsCoopManager>(); // kept from the start scene
        var scene = GameScene.Build();
        Rock(scene);
        foreach (var root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) GameScene.Deserialized(root);
        var prefab = GameObject.Find("Rock");
        prefab.SetActive(false);
        foreach (Transform tile in scene.GameControllerSecond.MapMagicObject.transform) tile.gameObject.AddComponent<Terrain>(); // the generator's tiles are terrains
        var chunk = new GameObject("Chunk 7");
        chunk.transform.SetParent(scene.GameControllerSecond.MapMagicObject.transform, false);
        chunk.AddComponent<Terrain>();
        var spot = new GameObject("Spot");
        spot.transform.SetParent(chunk.transform, false);
        spot.transform.localPosition = new Vector3(30, 0, 40);
        spot.AddComponent<RockSpot>();
        var terrain = new GameObject("CampaignRocks");
        terrain.SetActive(false);
        terrain.AddComponent<RocksForCampaign>().PrefabRock = prefab;
        GameScene.Deserialized(terrain);
        terrain.SetActive(true);
        Frames(2);

        var rock = Assert.Single(Object.FindObjectsOfType<BaseRockDestroyer>(), r => r.transform.parent != null && r.transform.parent.name == "Chunk 7");
        Assert.Equal(new Vector3(30, 0, 40), rock.transform.position);
        rock.applyDamage(10, EntityEventHandler.DamageType.Normal, null);
        Frames(2);
        Assert.NotNull(Object.FindObjectOfType<RockDestroyerController>());
    }

    /// <summary>A rock whose ore is rolled (not set), broken with no piece mined yet: each load brings its pieces back with the
    /// ore it rolled.</summary>
    [Fact]
    public void ABrokenRocksRolledOreIsKeptOverLoads()
    {
        new GameObject("MarsCoopManager").AddComponent<Evlemex.OccupyMars.MarsCoop.MarsCoopManager>(); // kept from the start scene
        var scene = GameScene.NewFreePlay(false, g => { Rock(g); Set(GameObject.Find("Rock").GetComponent<BaseRockDestroyer>(), "definiteResources", false); });
        var rock = GameObject.Find("Rock").GetComponent<BaseRockDestroyer>();
        var ore = rock.resources;
        rock.applyDamage(10, EntityEventHandler.DamageType.Normal, null);
        Frames(2);
        for (int i = 0; i < 3; i++)
        {
            scene = scene.SaveAndLoad();
            Assert.All(Object.FindObjectOfType<RockDestroyerController>().SmallRocks, p => Assert.Equal(ore, p.resources));
        }
    }

    /// <summary>A rock whose next stage keeps its own ore (useSelectedResources), broken, saved and loaded: the pieces hold
    /// the next stage's ore, not the rock's.</summary>
    [Fact]
    public void ANextStageKeepingItsOwnOreKeepsItOverALoad()
    {
        new GameObject("MarsCoopManager").AddComponent<Evlemex.OccupyMars.MarsCoop.MarsCoopManager>(); // kept from the start scene
        var scene = GameScene.NewFreePlay(false, g =>
        {
            Rock(g);
            var r = GameObject.Find("Rock").GetComponent<BaseRockDestroyer>();
            r.resources = RockResources.Aluminium;
            Set(r, "useSelectedResources", true);
            r.NextLevelRock.GetComponent<RockDestroyerController>().resources = RockResources.Calcium;
        });
        GameObject.Find("Rock").GetComponent<BaseRockDestroyer>().applyDamage(10, EntityEventHandler.DamageType.Normal, null);
        Frames(2);
        Assert.All(Object.FindObjectOfType<RockDestroyerController>().SmallRocks, p => Assert.Equal(RockResources.Calcium, p.resources));
        scene.SaveAndLoad();
        Assert.All(Object.FindObjectOfType<RockDestroyerController>().SmallRocks, p => Assert.Equal(RockResources.Calcium, p.resources));
    }

    /// <summary>A rock kept from breaking into pick-ups (a mission's), broken, saved and loaded: its mined piece still does not break.</summary>
    [Fact]
    public void ARockKeptFromPickupsKeepsItOverALoad()
    {
        new GameObject("MarsCoopManager").AddComponent<Evlemex.OccupyMars.MarsCoop.MarsCoopManager>(); // kept from the start scene
        var scene = GameScene.NewFreePlay(false, g => { Rock(g); GameObject.Find("Rock").GetComponent<BaseRockDestroyer>().NotDestroyToPickables = true; });
        GameObject.Find("Rock").GetComponent<BaseRockDestroyer>().applyDamage(10, EntityEventHandler.DamageType.Normal, null);
        Frames(2);
        scene.SaveAndLoad();
        var a = Object.FindObjectOfType<RockDestroyerController>().SmallRocks[0];
        a.applyDamage(100, EntityEventHandler.DamageType.Normal, null);
        a.applyDamage(100, EntityEventHandler.DamageType.Normal, null);
        Assert.True(a.mined && a.gameObject.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<SimpleItemPickup>());
    }

    /// <summary>A cuttable rock of the older kind (RockDestroyer3, its pieces from RockHolder) broken by a hit: its piece, hit
    /// too, is saved and loaded back with the rock's ore range (2 to 5), not its least amount twice, and drilled through
    /// drops that ore.</summary>
    [Fact]
    public void ABrokenCuttableRocksPieceKeepsItsOreRangeOverALoad()
    {
        var (scene, rock) = CuttableRockHitOnce();
        rock.applyDamage(rock.maxHP + 1000, EntityEventHandler.DamageType.Normal); // broken: the piece gets the rest of the hit
        Frames(20);
        Assert.NotNull(Object.FindObjectOfType<RockDestroyer3>());
        scene.SaveAndLoad();
        var piece = Assert.Single(Object.FindObjectsOfType<RockDestroyer3>());
        var loot = piece.m_Loot;
        Assert.Equal((2, 5), (loot[0].m_MinAmount, loot[0].m_MaxAmount));

        // Drilled through (the hand drill's hit on its mineable part): it drops its ore.
        piece.GetComponent<MineableObject>().OnToolHit(new[] { FPTool.ToolPurpose.BreakRocks }, 100, 1f);
        Assert.Contains(Object.FindObjectsOfType<SimpleItemPickup>(), p => p.ItemToAdd.Name == "Iron Ore");
    }

    /// <summary>A cuttable rock broken by a hit that leaves nothing over for its piece: the piece, not hit again, is
    /// saved once it has settled and is back after a load. Then pushed aside (as a blast or the crane moves it) and hit,
    /// it is saved where it lies: the next load brings it back once.</summary>
    [Fact]
    public void ABrokenCuttableRocksPieceNotHitAgainIsKeptOverALoad()
    {
        var (scene, rock) = CuttableRockHitOnce();
        rock.applyDamage(rock.HP, EntityEventHandler.DamageType.Normal); // broken, with nothing over
        for (int i = 0; i < 30; i++) EngineHost.Frame(0.1f);
        scene = scene.SaveAndLoad();
        var piece = Assert.Single(Object.FindObjectsOfType<RockDestroyer3>());

        piece.transform.position += new Vector3(3, 0, 0);
        piece.applyDamage(1, EntityEventHandler.DamageType.Normal);
        Frames(5);
        scene.SaveAndLoad();
        Assert.Single(Object.FindObjectsOfType<RockDestroyer3>());
    }

    /// <summary>A cuttable rock whose spawn id names its element in RockHolder ("00"), hit short of breaking, saved and
    /// loaded: it is back once, with the HP it was left with.</summary>
    [Fact]
    public void AHitCuttableRockNamingItsElementKeepsItsHPOverALoad()
    {
        var scene = GameScene.NewFreePlay(false, g => { CuttableRock(g); GameObject.Find("Kutable Basalt").GetComponent<RockDestroyer3>().rockspawnID = "00"; });
        scene.DataManager.ClickStartButton();
        var rock = GameObject.Find("Kutable Basalt").GetComponent<RockDestroyer3>();
        rock.applyDamage(1, EntityEventHandler.DamageType.Normal);
        Frames(5);
        rock.applyDamage(100, EntityEventHandler.DamageType.Normal);
        float left = rock.HP;
        scene.SaveAndLoad();
        var again = Assert.Single(Object.FindObjectsOfType<RockDestroyer3>());
        Assert.Equal(left, again.HP);
    }

    /// <summary>Free play with the cuttable rock, started, and the rock hit once (the first hit sets the rock up).</summary>
    static (GameScene, RockDestroyer3) CuttableRockHitOnce()
    {
        var scene = GameScene.NewFreePlay(false, CuttableRock);
        scene.DataManager.ClickStartButton();
        var rock = GameObject.Find("Kutable Basalt").GetComponent<RockDestroyer3>();
        rock.applyDamage(1, EntityEventHandler.DamageType.Normal);
        Frames(5);
        return (scene, rock);
    }

    /// <summary>The scene's RockHolder with a Basalt rock's two parts (prefabs): "00", the whole rock with its piece's place
    /// "01", and the piece "01"; and a cuttable Basalt rock holding Iron Ore (2 to 5), dropped as pick-ups (a prefab).</summary>
    static void CuttableRock(GameScene g)
    {
        var prefabs = new GameObject("RockPrefabs");
        prefabs.SetActive(false);
        var orePickup = new GameObject("IronOrePickup");
        orePickup.transform.SetParent(prefabs.transform);
        orePickup.AddComponent<SimpleItemPickup>().m_DefaultItem = "Iron Ore";
        g.AddItem("Iron Ore", 41, 20).WorldObject = orePickup;
        var whole = new GameObject("00");
        whole.transform.SetParent(prefabs.transform);
        new GameObject("01").transform.SetParent(whole.transform);
        var piece = new GameObject("01");
        piece.transform.SetParent(prefabs.transform);
        piece.AddComponent<Rigidbody>();
        new GameObject("Mesh").transform.SetParent(piece.transform);
        var holder = new GameObject("RockHolder").AddComponent<RockHolder>();
        holder.rockToSpown.Add(new RockToSpown { RockName = "Basalt", MainRock = whole, spawnElement = new List<Transform> { whole.transform, piece.transform } });

        var rock = new GameObject("Kutable Basalt");
        rock.transform.position = new Vector3(40, 0, 60);
        var inner = new GameObject("00");
        inner.transform.SetParent(rock.transform, false);
        var place = new GameObject("01");
        place.transform.SetParent(inner.transform, false);
        place.transform.localPosition = new Vector3(2, 0, 0);
        new GameObject("MapIcon").AddComponent<ShowInMap>().transform.SetParent(rock.transform, false);
        var destroyer = rock.AddComponent<RockDestroyer3>();
        destroyer.rockName = "Basalt";
        destroyer.resources = RockResources.Iron;
        destroyer.m_Loot = new[] { new LootItem { ItemName = "Iron Ore", m_MinAmount = 2, m_MaxAmount = 5 } };
    }

    /// <summary>The scene's rock: Iron, its next stage (a prefab) a controller over three pieces linked a-b-c, each
    /// breaking into Iron Ore pick-ups (a prefab).</summary>
    static void Rock(GameScene g)
    {
        var ore = g.AddItem("Iron Ore", 41, 20);
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var pickup = new GameObject("IronOrePickup");
        pickup.transform.SetParent(prefabs.transform);
        pickup.AddComponent<SimpleItemPickup>().m_DefaultItem = "Iron Ore";
        ore.WorldObject = pickup;

        // The next stage (a prefab): a controller over three pieces linked a-b-c.
        var stage = new GameObject("RockStage2");
        stage.transform.SetParent(prefabs.transform);
        stage.AddComponent<RockDestroyerController>();
        var pieces = new List<RockDestroyerFinal>();
        foreach (var (name, x) in new[] { ("a", -1f), ("b", 0f), ("c", 1f) })
        {
            var go = new GameObject(name);
            go.transform.SetParent(stage.transform);
            go.transform.localPosition = new Vector3(x, 0, 0);
            go.AddComponent<RockStats>();
            go.AddComponent<MineableObject>();
            var piece = go.AddComponent<RockDestroyerFinal>();
            piece.maxHP = piece.HP = 100;
            piece.m_Loot = new[] { new LootItem { ItemName = "Iron Ore", m_MinAmount = 3, m_MaxAmount = 3 } };
            pieces.Add(piece);
        }
        Set(pieces[0], "neighbors", new List<RockDestroyerFinal> { pieces[1] });
        Set(pieces[1], "neighbors", new List<RockDestroyerFinal> { pieces[0], pieces[2] });
        Set(pieces[2], "neighbors", new List<RockDestroyerFinal> { pieces[1] });

        var rock = new GameObject("Rock").AddComponent<BaseRockDestroyer>();
        rock.transform.position = new Vector3(50, 0, 80);
        rock.NextLevelRock = stage;
        rock.resources = RockResources.Iron;
        Set(rock, "definiteResources", true);
    }
}
