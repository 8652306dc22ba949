using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J12: from the pause menu, "back to menu" (PauseMenuManager.BackToMainManu) swaps the gameplay scene for the
/// menu's scenes; "exit to Windows" asks the program to quit.</summary>
public class J12_QuitFromPause : EngineTest
{
    [Fact]
    public void BackToMenuLoadsTheMenuScenes()
    {
        GameScene.Build().PauseMenu.BackToMainManu();
        Frames(30);

        Assert.Equal("mainMenuNewUI", SceneManager.GetActiveScene().name);
        Assert.True(SceneManager.GetSceneByName("MainMenuTeren").isLoaded);
        Assert.False(SceneManager.GetSceneByName(GameScene.SceneName).isLoaded);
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
