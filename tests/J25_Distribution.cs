using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine;
using Xunit;

/// <summary>
/// J25: a power switch's output share changed from its panel is kept on the switch, socket by socket. Narrower start
/// than ElecSubsPanel's handlers: PowerContainer.distributionChanged on output sockets with no cable plugged
/// (the plugged branch re-runs the hub's plug path of a built network).
/// </summary>
public class J25_Distribution : EngineTest
{
    [Fact]
    public void ShareIsStoredOnTheChangedSocketOnly()
    {
        var go = new GameObject("PowerSwitch");
        go.SetActive(false); // before the build completes: no panel wiring runs
        var powerSwitch = go.AddComponent<PowerContainer>();
        var hub = go.AddComponent<PowerHubManager>();
        hub.pluggedDragCable = new List<PowerDragCable> { null, null, null };
        powerSwitch.outHub = hub;
        powerSwitch.valueDistribution = new List<float> { 0.5f, 0.25f, 0.25f };

        powerSwitch.distributionChanged(1, 0.1f);
        powerSwitch.distributionChanged(2, 0.4f);

        Assert.Equal(new List<float> { 0.5f, 0.1f, 0.4f }, powerSwitch.valueDistribution);
    }
}
