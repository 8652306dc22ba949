/*
 * Starts asynchronous scene loads and unloads through SceneManager without keeping or awaiting the
 * returned operations.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoader
{

    public void LoadScene(Slider _progressBar, string sceneName, LoadSceneMode LoadMode = LoadSceneMode.Single)
    {
        SceneManager.LoadSceneAsync(sceneName, LoadMode);
    }

    public void UnloadScene(string sceneName)
    {
        // The scene is unloaded by the build index found from its name.
        SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName(sceneName).buildIndex);
    }

}
