using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J12: the game paused (PlayerTouchscreen.ShowPausePanel: time stops, the pause menu opens), "back to menu"
/// (PauseMenuManager.BackToMainManu) clears the working save files, keeps the saved slot and swaps the gameplay scene
/// for the menu's scenes; "exit to Windows" asks the program to quit.</summary>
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
