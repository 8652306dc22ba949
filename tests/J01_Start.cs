using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// J01: the program starts in "startGame" (StartGame, DataManager) as the example opens it. DataManager.Awake prepares
/// the data folder and prefs and starts Language, whose SDKFacade runs Steam's launch check: the stand-in refuses it
/// and the game asks to quit, as it does without Steam. StartGame.Start has asked for the menu scenes by then.
/// </summary>
public class J01_Start : EngineTest
{

    [Fact]
    public void StartRunsUpToTheSteamCheckAndQuits()
    {
        // Another test's Language.Get may have left the language system up (a static); a program start begins without it.
        typeof(Language).GetProperty("State").SetValue(null, Language.InitializationState.NotInitialized);
        StartScene.Register();
        EngineHost.OpenScene(StartScene.Name);
        EngineHost.Run(120);

        Assert.True(EngineHost.QuitRequested);
        Assert.Contains(Log, l => l.Contains("requested: load mainMenuNewUI (additive)"));
        Assert.Contains(Log, l => l.Contains("requested: load MainMenuTeren (additive)"));
        Assert.True(Directory.Exists(Path.Combine(DataPath, "SaveData")));
        Assert.True(File.Exists(Path.Combine(DataPath, "PlayerPrefs.json")));
        Assert.True(File.Exists(Path.Combine(DataPath, "version.txt")));
    }
}
