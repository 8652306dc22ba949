using Evlemex.OccupyMars.MinerSpotSytem;
using UnityEngine;
using Xunit;

/// <summary>J78: a miner's 10-minute ticks store ore at its production rate until its storage is full.
/// Narrow start: the tick MinerSpotController hands each registered miner (GetProduction then
/// After10MinutesUpdate); the building steps, deposit search and save ID manager are not in the scene, so the
/// miner sits on an inactive object (no Awake hooking the build steps). Collecting needs the inventory scene.</summary>
public class J78_Miner : EngineTest
{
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
}
