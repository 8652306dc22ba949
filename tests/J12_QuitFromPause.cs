using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J12: the game paused (PlayerTouchscreen.ShowPausePanel: time stops, the pause menu opens), "back to menu"
/// (PauseMenuManager.BackToMainManu) clears the working save files, keeps the saved slot and swaps the gameplay scene
/// for the menu's scenes; "exit to Windows" asks the program to quit. After the pause menu is closed the tablet still opens and closes;
/// put away and taken out again at once, the helmet's clock is shown in full again.</summary>
public class J12_QuitFromPause : EngineTest
{
    [Fact]
    public void BackToMenuLoadsTheMenuScenes()
    {
        var scene = GameScene.Build();
        scene.Player.gameObject.AddComponent<UltimateSurvival.PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        GameScene.Crosshair();
        J16_FatigueCold.Tablet(scene); // the tablet, the HUD's tips, the interactables around the player
        var saves = DataManager.Instance.SaveFileManager;
        saves.SetSaveData("Base", "1 Base");
        saves.SaveGame();
        Assert.True(ES2.Exists("GameData"));

        scene.Touchscreen.ShowPausePanel();
        Frames(2);
        Assert.True(scene.PauseMenu.IsActive);
        Assert.Equal(0f, Time.timeScale);
        scene.PauseMenu.BackToMainManu();
        Frames(30);

        Assert.Equal("mainMenuNewUI", SceneManager.GetActiveScene().name);
        Assert.True(SceneManager.GetSceneByName("MainMenuTeren").isLoaded);
        Assert.False(SceneManager.GetSceneByName(GameScene.SceneName).isLoaded);
        Assert.False(ES2.Exists("GameData")); // the working files cleared
        Assert.Equal("Base", ES2.Load<string>("SaveData/1_Base/GameData?tag=RealSaveName")); // the slot kept
    }

    [Fact]
    public void TheTabletClosesAfterThePauseMenu()
    {
        var scene = TabletScene();
        scene.PauseMenu.GetComponentInChildren<Evlemex.OccupyMars.UI.ChangePanel.ChangePanel>(true).OnCancelEvents.AddListener(scene.PauseMenu.BackToGame); // the main page's cancel
        scene.Body.animator.Play("Locomotion");
        var walk = scene.Player.GetComponent<UltimateSurvival.CCDrivenController>();
        foreach (var w in scene.Player.GetComponents<UltimateSurvival.CCDrivenController>()) w.enabled = false; // on the floor: the stand-in has no ground
        scene.Player.IsGrounded.Set(true);
        var view = Camera.main.transform.parent;
        for (int i = 0; i < 12; i++) EngineHost.Frame(0.1f); // the input handler's Init (at 1 s): the walking map, the pause key free

        Press("PauseMenu");
        Assert.True(scene.PauseMenu.IsActive);
        Press("UICancel"); // back to the game
        Assert.False(scene.PauseMenu.IsActive);
        Press("Tablet");
        PlayerAnimatorController.Instance.LookingPipboy(); // the look animation's event: the tablet is up
        Assert.True(scene.Touchscreen.opened);
        Assert.NotSame(view, Camera.main.transform.parent);
        Press("TabletTouchScreen"); // the tablet key, as the tablet's input map names it

        Assert.False(scene.Touchscreen.opened);
        Assert.Same(view, Camera.main.transform.parent); // the camera back on the player (before: on the tablet)
        Assert.True(walk.enabled); // (before: off)
        Press("PauseMenu");
        Assert.True(scene.PauseMenu.IsActive); // (before: refused)
    }

    /// <summary>The tablet put away and taken out again as soon as it can be: the helmet's clock, fading out since it was
    /// put away, fades back in and is fully shown.</summary>
    [Fact]
    public void TheClockIsShownWhenTheTabletIsTakenOutAgainAtOnce()
    {
        var scene = TabletScene();
        scene.Body.animator.Play("Locomotion");
        var ground = new GameObject("Ground").AddComponent<BoxCollider>(); // the floor under the player
        ground.size = new Vector3(20f, 1f, 20f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        for (int i = 0; i < 12; i++) EngineHost.Frame(0.1f); // the input handler's Init (at 1 s): the walking map
        var clock = scene.HelmetGUI.UIClock.GetComponent<CanvasGroup>();

        Press("Tablet");
        PlayerAnimatorController.Instance.LookingPipboy(); // the look animation's event: the tablet is up
        Assert.True(scene.Touchscreen.opened);
        Assert.Equal(1f, clock.alpha);
        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState("TabletTouchScreen", true); // put away
        Frames(2);
        input.SetButtonState("TabletTouchScreen", false);
        for (int i = 0; i < 40 && !scene.Touchscreen.canChange; i++) EngineHost.Frame(0.05f); // until it can be taken out again
        Assert.False(scene.Touchscreen.opened);
        Assert.True(clock.alpha < 1f); // fading out

        Press("Tablet"); // taken out again
        PlayerAnimatorController.Instance.LookingPipboy();
        Assert.True(scene.Touchscreen.opened);
        for (int i = 0; i < 30; i++) EngineHost.Frame(0.1f);
        Assert.Equal(1f, clock.alpha);
    }

    /// <summary>The game scene with the player's input handler (Build leaves it out), the crosshair and the tablet.</summary>
    static GameScene TabletScene()
    {
        var scene = GameScene.Build();
        scene.Player.gameObject.AddComponent<UltimateSurvival.PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        GameScene.Crosshair();
        J16_FatigueCold.Tablet(scene);
        return scene;
    }

    static void Press(string button)
    {
        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState(button, true);
        Frames(2);
        input.SetButtonState(button, false);
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
    }

    [Fact]
    public void ExitToWindowsQuits()
    {
        var go = new GameObject("PauseMenu");
        go.SetActive(false);
        var pause = go.AddComponent<PauseMenuManager>();
        Assert.False(EngineHost.QuitRequested);

        pause.ExitToWindows();

        Assert.True(EngineHost.QuitRequested);
    }
}
