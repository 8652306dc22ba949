using System.Reflection;
using Statistics;
using UnityEngine;
using Xunit;

/// <summary>
/// J62: GlobalStatistics.Init in free play wires its groups to GameEvents (AssignEvents, once); game events are then
/// recorded per vehicle type; SaveStatisticsData writes the groups and LoadStatisticsData on a new statistics object
/// reads back the same records. No GameControllerSecond, so no dev points are sent. In other modes nothing is wired.
/// </summary>
public class J62_Statistics : EngineTest
{
    static void SetMode(GameMode mode)
        => typeof(DataManager).GetField("currentMode", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, mode);

    public override void Dispose()
    {
        SetMode(default(GameMode));
        DataManager.Instance = null;
        base.Dispose();
    }

    // As the scene holds it (its groups deserialized), set up as the tech tree's start does: LoadStatisticsData,
    // which reads the saved groups or starts each one empty.
    static GlobalStatistics MakeStatistics()
    {
        var stats = new GameObject("Statistics").AddComponent<GlobalStatistics>();
        GameScene.Deserialized(stats.gameObject);
        stats.LoadStatisticsData();
        return stats;
    }

    [Fact]
    public void EventsAreRecordedPerTypeAndTheSaveLoadsBack()
    {
        var dm = new GameObject("DataManager");
        dm.SetActive(false);
        DataManager.Instance = dm.AddComponent<DataManager>();
        var events = new GameObject("GameEvents").AddComponent<GameEvents>();

        // Campaign: nothing wired.
        SetMode(GameMode.Campaign);
        var campaign = MakeStatistics();
        campaign.Init();
        Assert.Null(events.OnVehicleEnter);
        Object.DestroyImmediate(campaign.gameObject);

        SetMode(GameMode.FreePlay);
        var stats = MakeStatistics();
        stats.Init();
        stats.AssignEvents(); // a second call must not wire twice

        events.OnVehicleEnter(VehicleType.Rover);
        events.OnVehicleEnter(VehicleType.Rover);
        events.OnVehicleEnter(VehicleType.Quad);
        events.OnVehicleDistanceTraveled(VehicleType.Rover, 12.9f);
        events.OnVehicleDistanceTraveled(VehicleType.Rover, 0.5f);
        events.OnVehicleDistanceTraveled(VehicleType.Rover, 30f);

        var v = stats.vehicleStatistics;
        Assert.Equal(2uL, v.vehicleEnterCount.GetRecordValue("Rover").value);
        Assert.Equal(1uL, v.vehicleEnterCount.GetRecordValue("Quad").value);
        Assert.Equal(42uL, v.vehicleDistanceTraveled.GetRecordValue("Rover").value);
        Assert.Equal(0uL, v.vehicleEnterCount.GetRecordValue("Motocross").value);

        // The game's save, then a new statistics object (a new run) loads it.
        stats.SaveStatisticsData();
        var loaded = MakeStatistics().vehicleStatistics;
        Assert.Equal(2uL, loaded.vehicleEnterCount.GetRecordValue("Rover").value);
        Assert.Equal(1uL, loaded.vehicleEnterCount.GetRecordValue("Quad").value);
        Assert.Equal(42uL, loaded.vehicleDistanceTraveled.GetRecordValue("Rover").value);

        // Unwired: events are no longer counted.
        stats.UnassignEvents();
        events.OnVehicleEnter?.Invoke(VehicleType.Rover);
        Assert.Equal(2uL, v.vehicleEnterCount.GetRecordValue("Rover").value);
    }
}
