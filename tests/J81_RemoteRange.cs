using System.Collections.Generic;
using Evlemex.OccupyMars.RemoteControlling;
using UnityEngine;
using Xunit;

/// <summary>J81: each finished range building is put in the grid, finds its neighbours (XZ distance under the sum
/// of ranges) and is added to theirs; a search from a point walks the graph. Narrow start: the steps
/// RemoteRangeBuilding.OnBuildComplete makes on the RemoteRangeController, with small range points standing for the
/// buildings (their pieces, build steps and power devices are not in the scene).</summary>
public class J81_RemoteRange : EngineTest
{
    class Point : IRemoteRange
    {
        public Transform Transform { get; set; }
        public float Range { get; set; }
        public float RangeSqr => Range * Range;
        public List<IRemoteRange> Neighbors { get; } = new List<IRemoteRange>();
        public bool BFSChecked { get; set; }
        public int ID { get; set; }
        public bool Powered = true;
        public bool CheckConditions() => Powered;
        public void ToggleVisabilityMapRangeSprite(bool visible) { }
    }

    static Point Build(RemoteRangeController c, int id, float x, float range)
    {
        var go = new GameObject("range" + id);
        go.transform.position = new Vector3(x, 5 * id, 0);   // height is ignored
        var p = new Point { Transform = go.transform, Range = range, ID = id };
        // as RemoteRangeBuilding.OnBuildComplete does on a fresh build
        c.AddRemoteRangeObject(p);
        var n = p.Neighbors;
        c.SearchNeighbours(p, ref n, false);
        c.AddRemoteControllerObjectToNeightbours(p);
        return p;
    }

    [Fact]
    public void BuildingsLinkAndTheWalkReachesTheChain()
    {
        StandardCords.currentX = 0;
        StandardCords.currentY = 0;
        var c = new RemoteRangeController();
        var a = Build(c, 1, 0, 10);
        var b = Build(c, 2, 15, 10);     // 15 < 10+10: linked to a
        var d = Build(c, 4, 60, 5);      // far from all
        var e = Build(c, 5, 35, 5);      // 20 from b: not under 10+5
        var cc = Build(c, 3, 28, 5);     // 13 < 15 to b, 7 < 10 to e, 28 > 15 to a

        Assert.Equal(new IRemoteRange[] { b }, a.Neighbors);
        Assert.Equal(new IRemoteRange[] { a, cc }, b.Neighbors);
        Assert.Equal(new IRemoteRange[] { b, e }, cc.Neighbors);
        Assert.Empty(d.Neighbors);

        // From a point only a covers, the walk reaches b, then cc, then e; d is not reached.
        var ids = new List<int>();
        c.GetRemoteRangeObjectConnectionList(new Vector3(2, 0, 0), ref ids, false);
        Assert.Equal(new[] { 1, 2, 3, 5 }, ids);

        // With conditions: an unpowered b cuts the chain beyond it.
        b.Powered = false;
        ids.Clear();
        c.GetRemoteRangeObjectConnectionList(new Vector3(2, 0, 0), ref ids, true);
        Assert.Equal(new[] { 1 }, ids);

        // The connection check finds a listed neighbour of a point.
        var near = new List<IRemoteRange>();
        Assert.True(c.CheckIsInRemoteRange(new Vector3(33, 0, 0), ref near, new List<int> { 5 }, out IRemoteRange by, false));
        Assert.Same(e, by);

        // Removed buildings are not found any more.
        c.RemoveRemoteRangeObject(a);
        ids.Clear();
        c.GetRemoteRangeObjectConnectionList(new Vector3(2, 0, 0), ref ids, false);
        Assert.Empty(ids);
    }
}
