using System.Collections.Generic;
using Evlemex.OccupyMars.MinerSpotSytem;
using Evlemex.OccupyMars.SemiTrailer;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J76: a station (a miner built on a deposit) seen as the trailer's ISemiTrailerHandler: unloading adds
/// mass to its store, loading takes whole units of the deposit's resource back, each reported as a resource change.
/// Starts at the handler (the rover bucket that calls it is not built).</summary>
public class J76_StationResources : EngineTest
{
    [Fact]
    public void ResourcesAddedAndRemovedThroughTheHandler()
    {
        new GameObject("gameEvents").AddComponent<GameEvents>();
        var changes = new List<(RockResources, int)>();
        MonoSingleton<GameEvents>.Instance.OnResourceChange += (r, v, total) => changes.Add((r, v));

        var go = new GameObject("miner");
        go.SetActive(false);
        var miner = go.AddComponent<Miner>();
        Set(miner, "buildStepByStep", go.AddComponent<BuildStepByStep>());
        Set(miner, "m_AudioSource", go.AddComponent<AudioSource>());
        go.SetActive(true);

        var variation = new MinerSpotDatabase.Element();
        Set(variation, "resourceType", RockResources.Iron);
        var spot = new MinerSpotNotMono { MinerSpotVariation = variation };
        Set(miner, "spotNotMono", spot);

        ISemiTrailerHandler handler = go.GetComponent<ISemiTrailerHandler>();
        Assert.Same(miner, handler);
        handler.AddResources(RockResources.Iron, 5);
        handler.AddResources(RockResources.Iron, 2.6f);
        Assert.Equal(7.6f, miner.MinedResources, 3);

        Assert.Equal(7, handler.RemoveResources(out var kind, 10));
        Assert.Equal(RockResources.Iron, kind);
        Assert.Equal(0.6f, miner.MinedResources, 3);
        Assert.Equal(0, handler.RemoveResources(out kind, 10));
        Assert.Equal(new[] { (RockResources.Iron, 5), (RockResources.Iron, 2), (RockResources.Iron, -7), (RockResources.Iron, 0) }, changes);
    }
}
