/*
 * Bootstraps the game from the startup scene. Awake applies the saved fullscreen setting and
 * narrows logging. Start subscribes to sceneLoaded and additively loads the main-menu UI and
 * terrain scenes. When the UI scene arrives, it becomes the active scene and the startGame scene
 * is unloaded.
 */
using Evlemex.OccupyMars.GameSettings;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGame : MonoBehaviour
{
    private void Awake()
    {
        // A stored value of 3 selects windowed mode, and any other integer selects fullscreen.
        // int.Parse throws if the value is not an integer. The current resolution is kept.
        if (SettingJsonLoader.Loader.GetValue("Fullscreen", out string fullscreenVal))
        {
            bool fullscreen = !(int.Parse(fullscreenVal) == 3);
            Screen.SetResolution(Screen.width, Screen.height, fullscreen);
        }

        // Assert, warning and plain log messages drop their stack traces, while errors and
        // exceptions keep script-only traces.
        Application.SetStackTraceLogType(LogType.Assert, StackTraceLogType.None);
        Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
        Application.SetStackTraceLogType(LogType.Error, StackTraceLogType.ScriptOnly);
        Application.SetStackTraceLogType(LogType.Exception, StackTraceLogType.ScriptOnly);
        // With the filter at Error, Log and Warning messages are suppressed, including the
        // Debug.Log calls below.
        Debug.unityLogger.filterLogType = LogType.Error;
    }

    void Start()
    {
        Debug.Log("Application version: " + Application.version);

        Application.backgroundLoadingPriority = ThreadPriority.High;

        // sceneLoaded is a static event, so OnDestroy removes this handler to avoid callbacks into
        // a destroyed component.
        SceneManager.sceneLoaded += OnSceneLoaded;

        StartScene();
    }

    private void StartScene()
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        // Both loads run concurrently, and their sceneLoaded callbacks can arrive in either order.
        SceneManager.LoadSceneAsync("mainMenuNewUI", LoadSceneMode.Additive);
        SceneManager.LoadSceneAsync("MainMenuTeren", LoadSceneMode.Additive);
        DataManager.Instance.PlayerPrefsManager.SetInitApplicationTag(1);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("[Startup] Scene loaded: " + scene.name);

        // The terrain scene is only logged. Only the UI scene's arrival makes it the active scene
        // and unloads startGame.
        if (scene.name == "mainMenuNewUI")
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("mainMenuNewUI"));
            SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("startGame"));
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
