using UnityEngine;
using Xunit;

/// <summary>J12 (quit part only): the pause menu's "exit to Windows" button asks the program to quit.
/// The back-to-menu path (DataManager.BackToMainManu) needs the loading screen, sound and input pieces of a full
/// scene and is not covered here. The panel's object stays inactive, so none of its scene wiring runs.</summary>
public class J12_QuitFromPause : EngineTest
{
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
