using Statistics;
using UnityEngine;
using Xunit;

/// <summary>
/// J62: in free play the wrist device's start (GlobalStatistics.Init) wires the statistics groups to GameEvents
/// (AssignEvents, once); the player entering the rover (RoverEnabler.OnInteract) is then recorded per vehicle type;
/// SaveStatisticsData writes the groups and LoadStatisticsData on a new statistics object reads back the same records.
/// In the campaign nothing is wired.
/// </summary>
public class J62_Statistics : EngineTest
{
    static ulong RoverEntries(GlobalStatistics stats) => stats.vehicleStatistics.vehicleEnterCount.GetRecordValue("Rover").value;

    /// <summary>The player steps into the rover's cabin (its interior trigger, the engine's call) and takes the seat.</summary>
    static void Enter(GameScene scene, RoverEnabler rover)
    {
        rover.Crain.RPC.inLightEnabler.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>());
        rover.OnInteract(scene.Player);
        Assert.True(rover.isInside);
    }

    [Fact]
    public void RoverEntriesAreRecordedAndTheSaveLoadsBack()
    {
        var scene = GameScene.Build(mode: GameMode.FreePlay);
        var stats = scene.Statistics;
        stats.AssignEvents(); // a second call must not wire twice
        var rover = J70_Rover.Rover(scene);

        Enter(scene, rover);
        rover.disableRover();
        Frames(60); // leaving takes a moment
        Enter(scene, rover);
        Assert.Equal(2uL, RoverEntries(stats));

        // The game's save, then a new statistics object (a new run) loads it, as the tech tree's start does.
        stats.SaveStatisticsData();
        var loaded = new GameObject("Statistics").AddComponent<GlobalStatistics>();
        GameScene.Deserialized(loaded.gameObject);
        loaded.LoadStatisticsData();
        Assert.Equal(2uL, RoverEntries(loaded));
    }

    [Fact]
    public void InTheCampaignNothingIsRecorded()
    {
        var scene = GameScene.Build(mode: GameMode.Campaign);
        Enter(scene, J70_Rover.Rover(scene));
        Assert.Equal(0uL, RoverEntries(scene.Statistics));
    }
}
