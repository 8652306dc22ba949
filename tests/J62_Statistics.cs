using System.Linq;
using Statistics;
using UnityEngine;
using Xunit;

/// <summary>
/// J62: in free play the wrist device's start (GlobalStatistics.Init) wires the statistics groups to GameEvents
/// (AssignEvents, once); the player entering the rover (RoverEnabler.OnInteract) is then recorded per vehicle type;
/// the game's save writes the groups, and in the loaded game the tech tree's start (TreeController.Init) reads back the
/// same records. In the campaign nothing is wired.
/// </summary>
public class J62_Statistics : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    static ulong RoverEntries(GlobalStatistics stats) => stats.vehicleStatistics.vehicleEnterCount.GetRecordValue("Rover").value;

    /// <summary>The player steps into the rover's cabin (its interior trigger, the engine's call) and takes the seat.</summary>
    internal static void Enter(GameScene scene, RoverEnabler rover)
    {
        rover.Crain.RPC.inLightEnabler.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>());
        rover.OnInteract(scene.Player);
        Assert.True(rover.isInside);
    }

    [Fact]
    public void RoverEntriesAreRecordedAndTheSaveLoadsBack()
    {
        var scene = GameScene.NewFreePlay(false, g => new TechTreeScreen(g)); // the wrist device holds the tech tree
        scene.DataManager.ClickStartButton(); // the loading screen's start button
        int logged = Log.Count;
        var stats = scene.Statistics;
        stats.AssignEvents(); // a second call must not wire twice
        var rover = J70_Rover.Rover(scene);

        Enter(scene, rover);
        rover.disableRover();
        Frames(60); // leaving takes a moment
        Enter(scene, rover);
        Assert.Equal(2uL, RoverEntries(stats));
        Assert.DoesNotContain(Log.Skip(logged), l => l.StartsWith("[Exception]")); // the player's input handler with his body, each frame

        // The game saved and the save loaded: the new scene's tree (TreeController.Init) loads the statistics.
        var loaded = scene.SaveAndLoad();
        Assert.NotSame(stats, loaded.Statistics);
        Assert.Equal(2uL, RoverEntries(loaded.Statistics));
    }

    /// <summary>Steel ×5 lying there (as J18's), with room for 2: a plain pickup is taken up and stowed by interact, a
    /// pickup tool goes into the inventory once held; the statistics count the 2 taken.</summary>
    [Theory]
    [InlineData(typeof(UltimateSurvival.ItemPickup))]
    [InlineData(typeof(ItemPickupTool))]
    public void AStackTakenInPartRecordsWhatWasTaken(System.Type kind)
    {
        var scene = J18_PickupSaved.Start(s => J18_PickupSaved.Carried(s, kind, 5), out _);
        Assert.True(scene.Backpack.TryAddItem("Steel", 8, out _)); // room left for 2 steel only
        scene.Backpack.TryAddItem("Boulder", 30, out _);
        scene.HotbarContainer.TryAddItem("Boulder", 30, out _);

        J18_PickupSaved.TakeUp(scene.Body.GetComponent<Animator>());
        J18_PickupSaved.Interact();
        Assert.Equal(10, scene.Backpack.GetItemCount("Steel"));
        Assert.Equal(2uL, scene.Statistics.itemsStatistics.item.GetRecordValue("Steel").value);
    }

    [Fact]
    public void InTheCampaignNothingIsRecorded()
    {
        var scene = GameScene.Build(mode: GameMode.Campaign);
        Enter(scene, J70_Rover.Rover(scene));
        Assert.Equal(0uL, RoverEntries(scene.Statistics));
    }
}
