/*
 * Loads two Olympus scenes additively when the player enters this trigger and unloads them on
 * exit. The trigger's position and loaded flag are saved through ES2 on the data manager's save
 * event. On its load event they are read back, and the scenes are loaded again if the flag was
 * set.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OlympusLoader : MonoBehaviour
{
    /// <summary>
    /// Guards against loading the scenes twice while the player stays inside, or unloading them
    /// when they are not loaded.
    /// </summary>
    private bool allreadyloaded;
    private const string OlYMPUS_LOADER = "OlympusLoader";

    private void OnEnable()
    {
        DataManager.OnSaveData += new DataManager.OnDataManagerEvent(this.SavePosition);
        DataManager.OnLoadData += new DataManager.OnDataManagerEvent(this.LoadPosition);
    }

    private void OnDisable()
    {
        DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(this.SavePosition);
        DataManager.OnLoadData -= new DataManager.OnDataManagerEvent(this.LoadPosition);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!this.allreadyloaded && other.gameObject.CompareTag("Player"))
        {
            this.allreadyloaded = true;
            this.LoadOlympus();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (this.allreadyloaded && other.gameObject.CompareTag("Player"))
        {
            this.allreadyloaded = false;
            this.UnloadOlympus();
        }
    }

    private void SavePosition()
    {
        try
        {
            // Saved under one fixed tag, so only one loader's state is kept.
            ES2.Save<OlympusLoaderES2>(new OlympusLoaderES2(this.transform.position, this.allreadyloaded), "EnviroData?tag=WBOlympusLoader");
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed so the rest of saving goes on.
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    private void LoadPosition()
    {
        try
        {
            // With no saved entry the scene's own position and state stay in place.
            if (!ES2.Exists("EnviroData?tag=WBOlympusLoader"))
                return;
            OlympusLoaderES2 olympusLoaderEs2 = ES2.Load<OlympusLoaderES2>("EnviroData?tag=WBOlympusLoader");
            this.transform.position = olympusLoaderEs2.Position;
            this.allreadyloaded = olympusLoaderEs2.AllReadyLoaded;
            // Scenes are reloaded only if they were loaded when the game was saved.
            if (!this.allreadyloaded)
                return;
            this.LoadOlympus();
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }

    private void LoadOlympus()
    {
        // Additive LoadScene completes on the next frame rather than inside this call.
        SceneManager.LoadScene("Olympus scene_additive", LoadSceneMode.Additive);
        SceneManager.LoadScene("Olympus scene_additive_Stuff", LoadSceneMode.Additive);
    }

    private void UnloadOlympus()
    {
        // The async unload operations are not awaited; both scenes are requested at once.
        SceneManager.UnloadSceneAsync("Olympus scene_additive");
        SceneManager.UnloadSceneAsync("Olympus scene_additive_Stuff");
    }
}
