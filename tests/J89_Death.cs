using System.Linq;
using Evlemex.OccupyMars.Core;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J89: a KILL trigger (PlayerDeadTrigger.OnTriggerEnter, as the engine calls it) takes the player's health to 0
/// and the player's death handler shows the end screen (EndGameView.ShowView) with the cause the damage tells; the end
/// screen's Respawn restores health; QuickLoad with no last save does nothing, with one loads it; BackToMenu loads the
/// menu scenes. A DAMAGE trigger hurts the player at once and each second while he is in it (another body leaving it
/// changes nothing), and stops when he leaves.</summary>
public class J89_Death : EngineTest
{
    GameScene scene;
    EndGameView view;

    public override void Dispose() { DataManager.isLoadData = false; base.Dispose(); }

    void Build()
    {
        GameScene.Words((nameof(KeyTranslation.YouDiedBy), "You died by"), (nameof(KeyTranslation.DeadTypeEnvironment), "the planet"), (nameof(KeyTranslation.DeadTypeSuffocation), "no air"), (nameof(KeyTranslation.DeadTypeFire), "fire")); // the project's string table, with the end screen's words
        scene = GameScene.Build();
        scene.Player.gameObject.AddComponent<PlayerDeathHandler>();
        for (int i = 0; i < 6; i++) scene.DataManager.infoTextList.Add(KeyTranslation.SplashscreenTextBackToMenu);
        new GameObject("Tip").transform.SetParent(scene.DataManager.transform.GetChild(0), false);
        view = EndScreen();
    }

    /// <summary>The end screen with its buttons, panels and texts.</summary>
    internal static EndGameView EndScreen()
    {
        var go = new GameObject("EndGameView");
        go.SetActive(false);
        go.AddComponent<Animator>();
        var view = go.AddComponent<EndGameView>();
        foreach (var f in new[] { "restartLevelButton", "quickLoadButton", "smallQuickLoadButton", "mainMenuButton", "detailsButton",
                                  "skipEscapeButton", "restartText", "tryAgainText", "viewPanel", "detailsPanel" })
            Set(view, f, Child(go, f));
        foreach (var f in new[] { "headerGameOver", "missionnumber", "timefromstart", "playername" })
            Set(view, f, Child(go, f).AddComponent<TextMeshProUGUI>());
        go.SetActive(true);
        Frames(1);
        return view;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    [Fact]
    public void FatalTriggerShowsTheEndScreenThenRespawnAndQuickLoad()
    {
        Build();
        var trigger = new GameObject("Lava").AddComponent<PlayerDeadTrigger>();
        Set(trigger, "mode", PlayerDeadTrigger.Mode.KILL);
        var body = new GameObject("Body").AddComponent<CharacterController>();
        trigger.gameObject.SendMessage("OnTriggerEnter", body);

        Assert.Equal(0f, scene.Player.Health.Get());
        Assert.True(view.ViewPanel.activeSelf);
        Assert.True(view.hasDied);
        Assert.Equal("YOU DIED BY THE PLANET", view.headerGameOver.text);

        view.Respawn();
        Assert.Equal(scene.Vitals.m_MaxHealth, scene.Player.Health.Get());
        Assert.False(view.ViewPanel.activeSelf);

        // Suffocation (the oxygen callers' damage) tells its own cause.
        scene.Player.ChangeHealth.Try(new HealthEventData(-1000f), EntityEventHandler.DamageType.Suffocation, true);
        Assert.Equal("YOU DIED BY NO AIR", view.headerGameOver.text);

        // No last save: nothing is loaded.
        view.QuickLoad();
        Assert.False(DataManager.isLoadData);

        ES2.Save(GameMode.Campaign, "SaveData/000_Run/GameData?tag=GameMode");
        ES2.Save(3, "SaveData/000_Run/GameData?tag=MissionComplete");
        scene.DataManager.PlayerPrefsManager.SetLastSaveTag("000 Run");
        view.QuickLoad();
        Assert.True(DataManager.isLoadData);
        Assert.Equal(3, ES2.Load<int>("GameData?tag=MissionComplete"));
    }

    [Fact]
    public void DamageZoneHurtsThePlayerEachSecondUntilHeLeavesIt()
    {
        Build();
        var trigger = new GameObject("Acid").AddComponent<PlayerDeadTrigger>();
        Set(trigger, "mode", PlayerDeadTrigger.Mode.DAMAGE);
        Set(trigger, "damage", 10f);
        var body = new GameObject("Body").AddComponent<CharacterController>();
        var rock = new GameObject("Rock").AddComponent<BoxCollider>();
        float full = scene.Player.Health.Get();
        trigger.gameObject.SendMessage("OnTriggerEnter", body);
        Assert.Equal(full - 10f, scene.Player.Health.Get());

        trigger.gameObject.SendMessage("OnTriggerExit", rock); // a rock rolls out; the player stays in
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.25f); // 2.5 s
        Assert.Equal(full - 30f, scene.Player.Health.Get());

        trigger.gameObject.SendMessage("OnTriggerExit", body); // the player walks out
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.25f); // 2.5 s
        Assert.Equal(full - 30f, scene.Player.Health.Get());
    }

    [Fact]
    public void BackToMenuLoadsTheMenuScenes()
    {
        Build();
        scene.Player.ChangeHealth.Try(new HealthEventData(-1000f), EntityEventHandler.DamageType.Fire, true);
        Assert.Equal("YOU DIED BY FIRE", view.headerGameOver.text);

        view.BackToMenu();
        Frames(30);
        Assert.Equal("mainMenuNewUI", SceneManager.GetActiveScene().name);
        Assert.True(SceneManager.GetSceneByName("MainMenuTeren").isLoaded);
        Assert.False(SceneManager.GetSceneByName(GameScene.SceneName).isLoaded);
    }
}
