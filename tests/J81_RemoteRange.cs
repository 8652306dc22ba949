using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.RemoteControlling;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J81: each finished range building (RemoteRangeBuilding.OnBuildComplete) is put in the grid, finds its
/// neighbours (XZ distance under the sum of ranges) and is added to theirs; a search from a point walks the graph
/// through powered buildings; a destroyed building leaves it. Start: each building's build steps finishing
/// (BuildStepByStep.CheckIfFinished with nothing left to add, as the last tool hit calls it) in the gameplay scene.</summary>
public class J81_RemoteRange : EngineTest
{
    static RemoteRangeBuilding Build(int id, float x, float range, float need = 0)
    {
        var go = new GameObject("range" + id);
        go.SetActive(false);
        go.transform.position = new Vector3(x, 5 * id, 0);   // height is ignored
        go.AddComponent<BuildingPiece>().ID = id;
        var steps = go.AddComponent<BuildStepByStep>();
        steps.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();   // nothing left to add
        steps.TargetObject = new GameObject("model");
        var device = go.AddComponent<SinglePowerDevice>();
        go.AddComponent<EntityEventHandler>();
        var vitals = go.AddComponent<PieceVitals>();
        var building = go.AddComponent<RemoteRangeBuilding>();
        Set(building, "buildStepByStep", steps);
        Set(building, "pieceVitals", vitals);
        Set(building, "rangeImage", new GameObject("rangeSprite").AddComponent<SpriteRenderer>());
        Set(building, "range", range);
        GameScene.Deserialized(go);
        go.SetActive(true);
        Frames(1);
        if (need > 0) device.AddPowerUsedByDevice(need, need);
        steps.CheckIfFinished(false);
        return building;
    }

    [Fact]
    public void BuildingsLinkAndTheWalkReachesTheChain()
    {
        var scene = GameScene.Build();
        var c = scene.GameControllerSecond.RemoteRangeController;
        var a = Build(1, 0, 10);
        var b = Build(2, 15, 10);     // 15 < 10+10: linked to a
        var d = Build(4, 60, 5);      // far from all
        var e = Build(5, 35, 5);      // 20 from b: not under 10+5
        var cc = Build(3, 28, 5);     // 13 < 15 to b, 7 < 10 to e, 28 > 15 to a

        Assert.Equal(new IRemoteRange[] { b }, a.Neighbors);
        Assert.Equal(new IRemoteRange[] { a, cc }, b.Neighbors);
        Assert.Equal(new IRemoteRange[] { b, e }, cc.Neighbors);
        Assert.Empty(d.Neighbors);

        // From a point only a covers, the walk reaches b, then cc, then e; d is not reached.
        var ids = new List<int>();
        c.GetRemoteRangeObjectConnectionList(new Vector3(2, 0, 0), ref ids, false);
        Assert.Equal(new[] { 1, 2, 3, 5 }, ids);

        // With conditions: a building short of power cuts the chain beyond it.
        var f = Build(6, -12, 10, 6f);   // linked to a, but draws power it does not get
        ids.Clear();
        c.GetRemoteRangeObjectConnectionList(new Vector3(-14, 0, 0), ref ids, true);
        Assert.Empty(ids);
        ids.Clear();
        c.GetRemoteRangeObjectConnectionList(new Vector3(-14, 0, 0), ref ids, false);
        Assert.Equal(new[] { 6, 1, 2, 3, 5 }, ids);

        // A destroyed building is not found any more.
        Object.Destroy(f.gameObject);
        Object.Destroy(a.gameObject);
        Frames(1);
        ids.Clear();
        c.GetRemoteRangeObjectConnectionList(new Vector3(2, 0, 0), ref ids, false);
        Assert.Empty(ids);
    }

    [Fact]
    public void TheCheckedWalkFromAPointReachesBuildingsBeyondThePointsReach()
    {
        var scene = GameScene.Build();
        var c = scene.GameControllerSecond.RemoteRangeController;
        var a = Build(1, 0, 10);
        var b = Build(2, 15, 10);     // 13 from the point: out of its reach, linked to a
        var e = Build(5, 35, 5);
        var cc = Build(3, 28, 5);     // links b to e
        // Each powered by a generator of its own, on the clock's 10-minute tick.
        foreach (var building in new[] { a, b, e, cc })
            GameScene.Cable(GameScene.Generator(12f), building.GetComponent<SinglePowerDevice>());
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);

        // The walk the map panel and the remote controller run from the player: the chain is reached through b,
        // and nothing is held as failing its conditions, so the cached walk stays valid.
        var found = new List<IRemoteRange>();
        var failing = new List<IRemoteRange>();
        var ids = new List<int>();
        c.GetRemoteRangeObjectConnectionList(new Vector3(2, 0, 0), ref found, ref failing, ref ids, true);
        Assert.Equal(new[] { 1, 2, 3, 5 }, ids);
        Assert.Empty(failing);
        Assert.True(c.CheckRemoteRangeObjectsIdNotNeedsRegenerate(found, failing));
    }

    [Fact]
    public void ADestroyedBuildingNoLongerLinksItsNeighbours()
    {
        var scene = GameScene.Build();
        var c = scene.GameControllerSecond.RemoteRangeController;
        var a = Build(1, 0, 10);
        var b = Build(2, 15, 10);
        Build(5, 35, 5);
        var cc = Build(3, 28, 5);     // the only link from b to e

        // Destroyed before any search: the walk from a reaches b, and nothing beyond the gone cc.
        Object.Destroy(cc.gameObject);
        Frames(1);
        Assert.Equal(new IRemoteRange[] { a }, b.Neighbors);
        var ids = new List<int>();
        c.GetRemoteRangeObjectConnectionList(new Vector3(2, 0, 0), ref ids, false);
        Assert.Equal(new[] { 1, 2 }, ids);
    }
}
