using System.Collections.Generic;
using System.Linq;
using _01_TelsaRen.Scripts.SDK;
using Freeplay.Data;
using UltimateSurvivalMod;
using UnityEngine;
using Xunit;

/// <summary>
/// J61: AchievementsManager.Init makes and saves the progress slots; AddProgress counts a step into its slot and
/// saves it (ES2 GameData), the step that reaches the maximum unlocks instead of saving; death types count once.
/// SDKFacade is reached, but behind the licence check it is not initialized, so nothing is reported to Steam.
/// </summary>
public class J61_Achievements : EngineTest
{
    public override void Dispose()
    {
        FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 0;
        base.Dispose();
    }

    [Fact]
    public void ProgressIsCountedSavedAndTheMaximumUnlocks()
    {
        FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 1;
        new GameObject("GameEvents").AddComponent<GameEvents>();
        var manager = new GameObject("Achievements").AddComponent<AchievementsManager>();
        manager.Init();

        Assert.Same(manager, GameControllerSecond.Achievements);
        Assert.Equal(new int[10], ES2.LoadList<int>("GameData?tag=AchievementsProgress"));
        Assert.Equal(19, ES2.LoadList<bool>("playerProfile?tag=DumpWaysStatus").Count);

        for (int i = 0; i < 2; i++) manager.AddProgress(Achievement.NEW_ACHIEVEMENT_SPACE_FOREST);
        manager.AddProgress(Achievement.ACHIEVEMENT_ZERO_WASTE);
        var saved = ES2.LoadList<int>("GameData?tag=AchievementsProgress");
        Assert.Equal(2, saved[8]);
        Assert.Equal(1, saved[1]);

        // The third space-forest step reaches the maximum (3): it unlocks, and the unlocking step is not saved.
        manager.AddProgress(Achievement.NEW_ACHIEVEMENT_SPACE_FOREST);
        Assert.Contains(Log, l => l.Contains("Unlocking NEW_ACHIEVEMENT_SPACE_FOREST (8)"));
        Assert.Equal(2, ES2.LoadList<int>("GameData?tag=AchievementsProgress")[8]);
        Assert.False(SDKFacade.Instance.Initialized);

        // A death type counts once; the flags are saved in the profile.
        manager.ProgressDumpWays(AchievementsManager.DumpWaysDead.Meteor);
        manager.ProgressDumpWays(AchievementsManager.DumpWaysDead.Meteor);
        var ways = ES2.LoadList<bool>("playerProfile?tag=DumpWaysStatus");
        Assert.Equal(1, ways.Count(w => w));
        Assert.True(ways[(int)AchievementsManager.DumpWaysDead.Meteor]);

        // A second manager picks up the saved counts.
        Object.DestroyImmediate(manager.gameObject);
        var again = new GameObject("Achievements2").AddComponent<AchievementsManager>();
        again.Init();
        again.AddProgress(Achievement.ACHIEVEMENT_ZERO_WASTE);
        Assert.Equal(2, ES2.LoadList<int>("GameData?tag=AchievementsProgress")[1]);
    }

    [Fact]
    public void NothingCountsWhenAchievementsAreOffOrWhileLoading()
    {
        FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 0;
        new GameObject("GameEvents").AddComponent<GameEvents>();
        var manager = new GameObject("Achievements").AddComponent<AchievementsManager>();
        manager.Init();
        manager.AddProgress(Achievement.ACHIEVEMENT_THE_COLLECTOR);
        Assert.Equal(0, ES2.LoadList<int>("GameData?tag=AchievementsProgress")[0]);

        FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 1;
        DataManager.isLoadData = true;
        try { manager.AddProgress(Achievement.ACHIEVEMENT_THE_COLLECTOR); }
        finally { DataManager.isLoadData = false; }
        Assert.Equal(0, ES2.LoadList<int>("GameData?tag=AchievementsProgress")[0]);

        manager.AddProgress(Achievement.ACHIEVEMENT_THE_COLLECTOR);
        Assert.Equal(1, ES2.LoadList<int>("GameData?tag=AchievementsProgress")[0]);
    }
}
