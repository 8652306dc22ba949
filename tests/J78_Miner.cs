using Evlemex.OccupyMars.MinerSpotSytem;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J78: a miner's 10-minute ticks store ore at its production rate until its storage is full.
/// Narrow start: the tick MinerSpotController hands each registered miner (GetProduction then
/// After10MinutesUpdate); the building steps, deposit search and save ID manager are not in the scene, so the
/// miner sits on an inactive object (no Awake hooking the build steps). Collecting needs the inventory scene.</summary>
public class J78_Miner : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }
    [Fact]
    public void TicksFillStorageAtTheRateThenStop()
    {
        var go = new GameObject("miner");
        go.SetActive(false);
        var miner = go.AddComponent<MinerBase>();
        Set(miner, "productionRate", 1.5f);
        Set(miner, "storageSize", 10f);

        float total = 0;
        var added = new System.Collections.Generic.List<float>();
        for (int tick = 0; tick < 8; tick++)
        {
            float a = miner.After10MinutesUpdate(miner.GetProduction());
            added.Add(a);
            total += a;
        }

        Assert.Equal(10f, miner.MinedResources, 3);
        Assert.Equal(10f, total, 3);
        Assert.Equal(1.5f, added[0], 3);
        Assert.Equal(1.0f, added[6], 3);          // 6 ticks give 9, the 7th only fills the last 1
        Assert.Equal(0f, added[7], 3);            // full: nothing more is taken from the deposit
        Assert.Equal(0f, miner.GetProduction(), 3);

        // An offer larger than the free room (the controller splits a nearly empty deposit) is capped too.
        miner.MinedResources = 9.5f;
        Assert.Equal(0.5f, miner.After10MinutesUpdate(3f), 3);
        Assert.Equal(10f, miner.MinedResources, 3);
    }

    static MinerSpotDatabase.Element Variation(RockResources type, bool excludedFromRandom)
    {
        var variation = new MinerSpotDatabase.Element();
        Set(variation, "resourceType", type);
        Set(variation, "range", 10f);
        Set(variation, "resourcesCount", 1000f);
        Set(variation, "excludedFromRandom", excludedFromRandom);
        return variation;
    }

    /// <summary>The deposits' database (its first variation kept out of the random roll) and the terrain generator
    /// placing a deposit on the tile it generates.</summary>
    static void Deposits(GameScene g)
    {
        var database = ScriptableObject.CreateInstance<MinerSpotDatabase>();
        var group = new MinerSpotDatabase.ElementsGroup("Deposits");
        group.Variations.Add(Variation(RockResources.Calcium, true));
        group.Variations.Add(Variation(RockResources.Iron, false));
        database.VariationsGroups.Add(group);
        Set(g.GameControllerSecond.MinerSpotController, "minerSpotDatabase", database);
        g.GameControllerSecond.MapMagicObject.OnTileGenerate += tile =>
        {
            if (tile.GetComponentInChildren<MinerSpot>(true)) return;
            var go = new GameObject("Deposit");
            go.SetActive(false);
            go.transform.SetParent(tile.transform, false);
            go.transform.localPosition = new Vector3(5f, 0f, 5f);
            var spot = go.AddComponent<MinerSpot>();
            Set(spot, "variationsGroups", "Deposits");
            var look = go.AddComponent<MeshRenderer>();
            look.sharedMaterial = new Material((Shader)null);
            Set(spot, "meshRenderer", look);
            go.SetActive(true);
        };
    }

    /// <summary>In a free play game: a miner finished by a deposit mines it on the clock's tick; the game saved and
    /// loaded, the deposit comes back with its variation and what is left in it.</summary>
    [Fact]
    public void AMinedDepositIsLoadedAsSaved()
    {
        var scene = GameScene.NewFreePlay(false, Deposits);
        scene.DataManager.ClickStartButton(); // links the deposit: iron (the only variation rolled), full
        Frames(3);
        var spot = Object.FindObjectOfType<MinerSpot>();

        // A miner built next to it (its build steps finishing find the deposit), then the clock's 10-minute tick.
        var go = new GameObject("Miner");
        go.SetActive(false);
        go.transform.position = spot.transform.position + new Vector3(3f, 0f, 0f);
        var steps = go.AddComponent<BuildStepByStep>();
        steps.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        steps.TargetObject = new GameObject("Model");
        var miner = go.AddComponent<MinerBase>();
        Set(miner, "buildStepByStep", steps);
        Set(miner, "piece", go.AddComponent<BuildingPiece>());
        Set(miner, "audioSource", go.AddComponent<AudioSource>());
        Set(miner, "productionRate", 4f);
        GameScene.Deserialized(go);
        go.SetActive(true);
        Frames(1);
        steps.CheckIfFinished(false);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        Assert.Equal(996f, spot.MinerSpotNotMono.CurrentResourcesCount, 3);

        scene.SaveAndLoad();
        var loaded = Object.FindObjectOfType<MinerSpot>().MinerSpotNotMono;
        Assert.Equal(RockResources.Iron, loaded.MinerSpotVariation.ResourceType);
        Assert.Equal(996f, loaded.CurrentResourcesCount, 3);
    }
}
