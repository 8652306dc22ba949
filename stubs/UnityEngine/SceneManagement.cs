// Stand-in for Unity's UnityEngine.SceneManagement: scenes are not written, so a scene loads empty under its name, and a host's builder (EngineHost.SceneBuilders) may fill it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum LocalPhysicsMode { None, Physics2D, Physics3D }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        internal SceneManager.SceneData Data => SceneManager.Find(m_Handle);
        public string name => Data?.name ?? "";
        /// <summary>
        /// The path is always built as Assets/Scenes/&lt;name&gt;.unity here, while Unity gives the
        /// scene's real asset path.
        /// </summary>
        public string path => Data == null ? "" : "Assets/Scenes/" + Data.name + ".unity";
        public int buildIndex => Data == null ? -1 : SceneManager.BuildIndexOf(Data.name);
        public bool isLoaded => Data != null && Data.loaded;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Object.s_Live.OfType<GameObject>().Where(g => !g.m_Destroyed && g.transform.parent == null && g.m_Scene.m_Handle == h).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal class SceneData { public int handle; public string name; public bool loaded; }
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly SceneData s_DontDestroy = new SceneData { handle = -1, name = "DontDestroyOnLoad", loaded = true };
        static readonly List<(AsyncOperation op, Action run)> s_Pending = new List<(AsyncOperation, Action)>();
        static int s_NextHandle = 1;
        static SceneData s_Active;
        static SceneData s_Building;

        /// <summary>The scenes of the build, by build index (the host sets them).</summary>
        public static readonly List<string> BuildScenes = new List<string>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static Scene DontDestroyScene => new Scene(s_DontDestroy.handle);
        internal static SceneData Find(int handle) => handle == -1 ? s_DontDestroy : s_Scenes.FirstOrDefault(s => s.handle == handle);
        internal static int BuildIndexOf(string name) => BuildScenes.IndexOf(name);
        internal static bool Building => s_Building != null;
        internal static Scene CreationScene => s_Building != null ? new Scene(s_Building.handle) : GetActiveScene();

        public static int sceneCount => s_Scenes.Count;
        public static Scene GetActiveScene()
        {
            if (s_Active == null) { s_Active = new SceneData { handle = s_NextHandle++, name = "", loaded = true }; s_Scenes.Add(s_Active); }
            return new Scene(s_Active.handle);
        }
        public static bool SetActiveScene(Scene scene)
        {
            var d = Find(scene.handle);
            if (d == null || !d.loaded || d == s_DontDestroy) return false;
            var old = GetActiveScene();
            s_Active = d;
            EngineHost.LogSink?.Invoke("[scene] active: " + d.name);
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].handle);
        public static Scene GetSceneByName(string name)
        {
            var d = s_Scenes.FirstOrDefault(s => s.name == name || s.name == System.IO.Path.GetFileNameWithoutExtension(name));
            return new Scene(d?.handle ?? 0);
        }
        public static Scene GetSceneByPath(string scenePath) => GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(scenePath));
        public static Scene GetSceneByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < BuildScenes.Count ? GetSceneByName(BuildScenes[buildIndex]) : new Scene(0);
        /// <summary>
        /// A GameObject that has a parent is left where it is, without any error, unlike Unity,
        /// which throws an ArgumentException for a non-root object.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go.transform.parent == null) go.MoveToScene(scene); }

        /// <summary>
        /// An index outside BuildScenes still yields a name ("Scene5" for index 5) and loads under
        /// it, whereas Unity refuses an invalid build index and logs an error.
        /// </summary>
        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < BuildScenes.Count ? BuildScenes[buildIndex] : "Scene" + buildIndex;

        // The engine loads a scene on the next frame.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(new AsyncOperation(), () => LoadNow(sceneName, mode, true), "load " + sceneName);
        /// <summary>
        /// This stub always returns the invalid scene with handle 0, unlike Unity, which returns
        /// the scene being loaded.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters p) { LoadScene(sceneName, p.loadSceneMode); return new Scene(0); }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters p) => LoadSceneAsync(sceneName, p.loadSceneMode);
        /// <summary>
        /// Any name is queued and loads as an empty scene, even one not in BuildScenes, whereas
        /// Unity logs an error and returns null for a scene missing from the build settings.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Queue(op, () => LoadNow(sceneName, mode, true), "load " + sceneName + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        /// <summary>
        /// The options are ignored here, so UnloadAllEmbeddedSceneObjects does nothing more than
        /// None, unlike in Unity.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded) { Debug.LogError("Scene to unload is invalid"); return null; }
            var op = new AsyncOperation();
            Queue(op, () => UnloadNow(Find(scene.handle)), "unload " + scene.name);
            return op;
        }

        static void Queue(AsyncOperation op, Action run, string what)
        {
            EngineHost.LogSink?.Invoke("[scene] requested: " + what);
            op.m_Progress = 0f;
            s_Pending.Add((op, run));
        }

        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (!p.op.allowSceneActivation) { p.op.m_Progress = 0.9f; continue; }
                s_Pending.Remove(p);
                p.run();
                p.op.Complete();
            }
        }

        /// <summary>Loads a scene at once: a Single load unloads the others, the host's builder fills it, its objects wake, sceneLoaded fires.</summary>
        internal static Scene LoadNow(string name, LoadSceneMode mode, bool build)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Scenes.ToArray()) UnloadNow(s);
            var d = new SceneData { handle = s_NextHandle++, name = name, loaded = true };
            s_Scenes.Add(d);
            var scene = new Scene(d.handle);
            EngineHost.LogSink?.Invoke("[scene] loaded: " + name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            if (mode == LoadSceneMode.Single) { s_Active = d; Time.LevelLoaded(); activeSceneChanged?.Invoke(new Scene(0), scene); }
            if (build && EngineHost.SceneBuilders.TryGetValue(name, out var builder))
            {
                var prev = s_Building; s_Building = d;
                try { builder(scene); } finally { s_Building = prev; }
                GameObject.ActivateTrees(scene.GetRootGameObjects());
            }
            // A handler's exception is logged and the other handlers still run.
            foreach (var h in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                try { ((UnityAction<Scene, LoadSceneMode>)h)(scene, mode); } catch (Exception e) { Debug.LogException(e); }
            return scene;
        }
        static void UnloadNow(SceneData d)
        {
            if (d == null || !d.loaded) return;
            var scene = new Scene(d.handle);
            // As in the engine, the scene no longer counts as loaded while its objects are destroyed.
            var roots = scene.GetRootGameObjects();
            d.loaded = false;
            foreach (var g in roots) g.DestroyNow();
            if (d.name != "") EngineHost.LogSink?.Invoke("[scene] unloaded: " + d.name);
            if (s_Active == d)
            {
                s_Active = s_Scenes.FirstOrDefault(s => s.loaded);
                if (s_Active != null) activeSceneChanged?.Invoke(scene, new Scene(s_Active.handle));
            }
            // The handler gets the scene with its name, as in the engine; it goes from the list after.
            if (d.name != "") sceneUnloaded?.Invoke(scene);
            s_Scenes.Remove(d);
        }
        internal static void ResetScenes()
        {
            s_Scenes.Clear(); s_Pending.Clear(); s_Active = null; s_Building = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
