using System.Reflection;
using Evlemex.OccupyMars.TechTree;
using Statistics;
using UnityEngine;
using Xunit;

/// <summary>
/// J38: a player task counts what the statistics recorded and is completed once the total reaches the requirement.
/// Narrower start: checkRecipe's box/UI bookkeeping needs the whole tree screen, so the test starts at the task's own
/// check (what checkRecipe asks first), with the consumption going through the game's statistics record.
/// </summary>
public class J38_TechnologyTasks : EngineTest
{
    [Fact]
    public void FruitTaskCompletesWhenTheFourCropsReachTheRequirement()
    {
        // The statistics object stays inactive (its Awake wants the whole scene); it is the singleton the scene holds.
        var statsObject = new GameObject("GlobalStatistics");
        statsObject.SetActive(false);
        var stats = statsObject.AddComponent<GlobalStatistics>();
        stats.playerStatistics = new GlobalStatistics.PlayerStatistics();
        stats.playerStatistics.Init();
        typeof(UltimateSurvival.MonoSingleton<GlobalStatistics>).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic)
            .SetValue(null, stats);

        var task = ScriptableObject.CreateInstance<TreePlayerRecipe>();
        Set(task, "requirementType", TechTreeEnums.PlayerRequirementType.consumeFruit);
        task.taskRequirement = 5f;
        task.Init();

        stats.playerStatistics.OnConsumed("Tomato", 2);
        stats.playerStatistics.OnConsumed("Water", 10); // not a crop
        Assert.False(task.CheckReceipeConditions());
        Assert.Equal(2f, task.currentValue);

        stats.playerStatistics.OnConsumed("Corn", 3);
        Assert.True(task.CheckReceipeConditions());
        Assert.True(task.isCompleted);
        Assert.Equal(5f, task.GetCurrentTaskValue());

        var named = ScriptableObject.CreateInstance<TreePlayerRecipe>();
        Set(named, "requirementType", TechTreeEnums.PlayerRequirementType.consume);
        named.consumeName = "Water";
        named.taskRequirement = 12f;
        named.Init();
        Assert.False(named.CheckReceipeConditions());
        stats.playerStatistics.OnConsumed("Water", 2);
        Assert.True(named.CheckReceipeConditions());
    }
}
