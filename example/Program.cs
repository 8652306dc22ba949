using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: opens the first scene of the build and runs the engine stand-in's player loop frame by frame,
/// printing the game's log and each scene loaded, unloaded or made active, until the game quits or the menu
/// scenes stand.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        EngineHost.LogSink = line => Console.WriteLine($"[{Time.frameCount,4}] {line}");
        Console.WriteLine("data folder: " + Application.persistentDataPath);
        StartScene.Register();
        EngineHost.OpenScene(StartScene.Name);

        int frames = EngineHost.Run(600, MenuStands);

        Console.WriteLine();
        Console.WriteLine($"after {frames} frames:");
        for (int i = 0; i < SceneManager.sceneCount; i++)
            Console.WriteLine("  scene loaded: " + SceneManager.GetSceneAt(i).name);
        Console.WriteLine("  active scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("  quit requested: " + EngineHost.QuitRequested + " (Steam's launch check, reached through Language and SDKFacade)");
        foreach (string entry in System.IO.Directory.GetFileSystemEntries(Application.persistentDataPath))
            Console.WriteLine("  data folder holds: " + System.IO.Path.GetFileName(entry));
        return 0;
    }

    static bool MenuStands() =>
        SceneManager.GetSceneByName("mainMenuNewUI").isLoaded && SceneManager.GetSceneByName("MainMenuTeren").isLoaded
        && !SceneManager.GetSceneByName(StartScene.Name).IsValid();
}
