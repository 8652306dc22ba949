/*
 * Loads a registered sequence of scenes one after another and runs each scene's callback once that
 * scene finishes loading. Init must run first, because it creates the SceneLoader and sets the
 * DataManager that the load calls use. Queues are registered per SceneSet through AddLoadingQueue.
 * StartLoadingScenes copies the matching queue and loads its head with the requested mode. Each
 * OnSceneLoaded call whose scene matches the head runs that scene's callback, drops it and loads
 * the next scene additively, until the copy is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneLoadingQueueManager;

public class SceneLoadingQueueManager
{
    private SceneLoader sceneLoader;
    private DataManager dataManager;

    #region Load
    /// <summary>
    /// Working copy of the queue being loaded. It is null when no chain is running, and then
    /// OnSceneLoaded ignores every load.
    /// </summary>
    private SceneLoadingQueue currentLoadQueue;
    public SceneLoadingQueue CurrentLoadQueue { get => currentLoadQueue; }
    /// <summary>
    /// Registered template queues. They are copied before use, so consuming a chain never shrinks
    /// them.
    /// </summary>
    private List<SceneLoadingQueue> loadingQueues = new List<SceneLoadingQueue>();

    /// <summary>
    /// A queue for set must already be registered, because Find returns null when no queue matches.
    /// </summary>
    public void StartLoadingScenes(SceneSet set, Slider progressBar, LoadSceneMode loadSceneMode = LoadSceneMode.Single)
    {
        //*First one is used to sure that we start loading scene with the full black screen
        if(loadSceneMode == LoadSceneMode.Single)
        {
            dataManager.DuringSceneUnloading = true;
        }     
        //Time scale is always reset
        Time.timeScale = 0;
        //Start load
        currentLoadQueue = new SceneLoadingQueue(loadingQueues.Find(c => c.queueSet == set));
        sceneLoader.LoadScene(progressBar, currentLoadQueue.GetCurrentName(), loadSceneMode);
        //Clean the memory
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        // Collect, wait for finalizers, then collect again, so that objects released by finalizers
        // are reclaimed in the second pass.
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }

    public void Init(DataManager dataManager)
    {
        this.dataManager = dataManager;
        sceneLoader = new SceneLoader();
        loadingQueues.Clear();
    }

    public void AddLoadingQueue(SceneLoadingQueue loadingQueue)
    {
        loadingQueues.Add(loadingQueue);
    }

    /// <summary>
    /// When scene will be loaded then this method uses action assign to actual class and loads next one
    /// </summary>
    /// <param name="_scene"></param>
    /// <param name="_mode"></param>
    /// <param name="progressBar"></param>
    public void OnSceneLoaded(Scene _scene, LoadSceneMode _mode, Slider progressBar)
    {
        // Loads that arrive with no active chain, or after the chain has emptied, are ignored.
        if (currentLoadQueue == null || currentLoadQueue.loadingQueue.Count == 0)
            return;

        BetterDebug.Log("DataManager", "DataManager :: OnSceneLoaded(" + _scene.name + ") " + currentLoadQueue.loadingQueue.Count);

        //* Keep this condition to prevent loading different level, for example pipboy level during autosave
        if (currentLoadQueue.GetCurrentName().Equals(_scene.name))
        {
            // The action runs before the head is removed, so it belongs to the scene that just
            // loaded. For a queue [A, B]: A loads, A's action runs, A is dropped and B is loaded
            // additively. When B loads, its action runs, the head name becomes empty and the
            // cleanup branch ends the chain.
            currentLoadQueue.UseCurrentAction();
            currentLoadQueue.ReduceQueue();
            //Load another scene in queue if it exist 
            if (currentLoadQueue.GetCurrentName() != string.Empty)
                sceneLoader.LoadScene(progressBar, currentLoadQueue.GetCurrentName(), LoadSceneMode.Additive);
            else
            {
                //*Clean the memory
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                // Clearing the queue makes later OnSceneLoaded calls return early.
                currentLoadQueue = null;
            }
        }
    }
    #endregion

    #region Unload
    private SceneLoadingQueue currentUnloadQueue;

    public void StartUnLoadScenes(SceneSet unloadSet)
    {
        // Only the head scene of the matching set is unloaded here.
        currentUnloadQueue = new SceneLoadingQueue(loadingQueues.Find(c => c.queueSet == unloadSet));
        sceneLoader.UnloadScene(currentUnloadQueue.GetCurrentName());
    }
    #endregion

    public void LoadSceneInstantly(string sceneName, LoadSceneMode mode, Slider progressBar)
    {
        sceneLoader.LoadScene(progressBar, sceneName, mode);
    }

    public void UnloadScene(string sceneName)
    {
        sceneLoader.UnloadScene(sceneName);
    }

    /// <summary>
    /// Sets the active chain without starting a load. A later load of its head scene, by any path,
    /// then lets OnSceneLoaded run the actions and continue the chain.
    /// </summary>
    public void FindCurrentLoadQueue(SceneSet sceneSet)
    {
        currentLoadQueue = new SceneLoadingQueue(loadingQueues.Find(c => c.queueSet == sceneSet));
    }

    #region At the end
    /// <summary>
    /// Ordered list of scenes with callbacks for one SceneSet. Index 0 is the scene currently
    /// awaited.
    /// </summary>
    public class SceneLoadingQueue
    {
        public List<SceneQueueElement> loadingQueue;
        public SceneSet queueSet;

        public SceneLoadingQueue(List<SceneQueueElement> parameters, SceneSet setType)
        {
            // The list is copied but its elements are shared, so names and callbacks are the same
            // objects as in the source.
            loadingQueue = new List<SceneQueueElement>(parameters);
            queueSet = setType;
        }

        public SceneLoadingQueue(SceneLoadingQueue queue)
        {
            loadingQueue = new List<SceneQueueElement>(queue.loadingQueue);
            queueSet = queue.queueSet;
        }

        public string GetCurrentName()
        {
            // Returns string.Empty when the queue is empty, which OnSceneLoaded treats as the end
            // of the chain.
            if (loadingQueue.Count > 0)
                return loadingQueue[0].sceneName;
            else
                return string.Empty;
        }

        public void UseCurrentAction()
        {
            if (loadingQueue.Count > 0)
                loadingQueue[0].UseAction();
        }

        public void ReduceQueue()
        {
            if (loadingQueue.Count > 0)
                loadingQueue.RemoveAt(0);
        }
    }

    public class SceneQueueElement
    {
        public string sceneName;
        public UnityEngine.Events.UnityAction actionOnLoading;

        public SceneQueueElement(string sceneName, UnityEngine.Events.UnityAction action)
        {
            this.sceneName = sceneName;
            actionOnLoading = action;
        }

        public void UseAction()
        {
            actionOnLoading();
        }
    }
    #endregion

}
