using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Evlemex.OccupyMars.GameSettings;
using System;

public class StartProlog : MonoBehaviour
{
    public UnityEngine.Video.VideoPlayer videoPlayer;
    private float currentTime;
    private AsyncOperation MainmenuAO;
    private SkipCutscene skip;

    private bool enable = true;

    private bool allreadyloaded;

    void Start()
    {
        Debug.Log("Version :" + Application.version);
        // Turns all logging off, so the Debug.Log calls in this class print nothing.
        Debug.unityLogger.logEnabled = false;
        Application.backgroundLoadingPriority = ThreadPriority.High;
        allreadyloaded = false;
        StartCoroutine(PlayCinematic());
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    IEnumerator PlayCinematic()
    {
        videoPlayer.Prepare();
        // Polls every 0.1 s until the video is prepared.
        while (!videoPlayer.isPrepared)
        {
            yield return new WaitForSeconds(0.1f);
        }
        videoPlayer.Play();
        skip = this.GetComponent<SkipCutscene>();
        yield return new WaitForSeconds(1f);
        // Skipping is enabled one second after playback starts. SkipCutscene must sit on this same
        // object.
        skip.Init(LoadMenu);

        // A realtime wait is unaffected by timeScale. The menu loads about 39 s after Play unless
        // skipped.
        yield return new WaitForSecondsRealtime(38f);
        skip.Deinit();
        LoadMenu();
    }

    private void LoadMenu()
    {
        // Both the skip callback and the timer end here, so this flag makes the menu load only
        // once.
        if (!allreadyloaded)
        {
            allreadyloaded = true;
            skip.Deinit();
            this.videoPlayer.Stop();
            DataManager.Instance.PlayerPrefsManager.SetInitApplicationTag(1);
            this.enable = false;
            StartScene();
        }
    }

    private void StartScene()
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        // Loads additively, and the operation is kept in MainmenuAO.
        MainmenuAO = SceneManager.LoadSceneAsync("mainMenuNewUI", LoadSceneMode.Additive);
        DataManager.Instance.PlayerPrefsManager.SetInitApplicationTag(1);
        this.enable = false;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("OnSceneLoaded: " + scene.name);

        // Only a scene named mainMenuProlog triggers activation and the unloading of StartProlog.
        if (scene.name == "mainMenuProlog")
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("mainMenuProlog"));
            SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("StartProlog"));
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
