// Stand-in for Unity's player loop: a host (the example program or a test) calls Frame() to run one frame in the engine's order; Application.Quit ends Run().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> s_PendingDestroy = new List<(Object, float)>();

        /// <summary>Raised once a frame after Update and the coroutines, before LateUpdate (tweens and service callbacks run here).</summary>
        public static event Action Tick;
        /// <summary>Builds a scene's objects when the scene loads (scenes are not written: the host makes what a scene holds).</summary>
        public static readonly Dictionary<string, Action<Scene>> SceneBuilders = new Dictionary<string, Action<Scene>>();
        /// <summary>Where the engine's log goes; the console by default.</summary>
        public static Action<string> LogSink = Console.WriteLine;
        public static bool QuitRequested { get; internal set; }
        public static int ExitCode { get; internal set; }
        public static float FrameTime { get; set; } = 1f / 60f;
        // The static methods marked [RuntimeInitializeOnLoadMethod]: the engine runs them as a run starts (libraries reset their statics there).
        static readonly System.Reflection.MethodInfo[] s_RunStart = typeof(EngineHost).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)).ToArray();

        /// <summary>Opens a scene at once, as the player does with the first scene of the build.</summary>
        public static Scene OpenScene(string name) { OnMainThread(); return SceneManager.LoadNow(name, LoadSceneMode.Single, true); }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!s_PendingDestroy.Any(p => ReferenceEquals(p.obj, obj))) s_PendingDestroy.Add((obj, Time.time + delay));
        }

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate, Update, async continuations, coroutines, Invoke, Tick, LateUpdate, end of frame, destroys.</summary>
        public static void Frame() => Frame(FrameTime);
        public static void Frame(float dt)
        {
            OnMainThread();
            Time.Advance(dt);
            SceneManager.ProcessPending();
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Started && Runs(b)) { b.m_Started = true; MonoBehaviour.InvokeMessage(b, "Start"); }
            float frameDelta = Time.deltaTime;
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.StepFixed();   // inside FixedUpdate, deltaTime reads the fixed step
                Call("FixedUpdate");
                Resume(c => c.WaitsForFixedUpdate);
            }
            Time.deltaTime = frameDelta;
            Call("Update");
            s_MainThread.RunPosted();
            Resume(c => !c.WaitsForEndOfFrame && !c.WaitsForFixedUpdate);
            foreach (var b in s_Behaviours.ToArray()) if (!b.m_Destroyed && b.gameObject.activeInHierarchy) b.RunDueInvokes();
            Tick?.Invoke();
            Call("LateUpdate");
            Resume(c => c.WaitsForEndOfFrame);
            foreach (var p in s_PendingDestroy.ToArray())
                if (p.at <= Time.time) { s_PendingDestroy.Remove(p); if (Object.IsAlive(p.obj)) p.obj.DestroyNow(); }
        }

        /// <summary>Runs frames until the game asks to quit, <paramref name="until"/> holds, or <paramref name="maxFrames"/> have run.
        /// As in the player, a quit takes effect at the end of the frame it was asked in, so at least one frame runs.</summary>
        public static int Run(int maxFrames, Func<bool> until = null)
        {
            int n = 0;
            do { Frame(); n++; } while (n < maxFrames && !QuitRequested && (until == null || !until()));
            return n;
        }

        // The main thread's context: continuations of async methods run in the player loop, after Update; what was posted
        // while they run waits for the next frame, and an exception is logged, as the engine does.
        static readonly MainThreadContext s_MainThread = new MainThreadContext();
        static void OnMainThread() { if (SynchronizationContext.Current != s_MainThread) SynchronizationContext.SetSynchronizationContext(s_MainThread); }
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback d, object state)> m_Posted = new System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => m_Posted.Enqueue((d, state));
            internal void RunPosted()
            {
                for (int n = m_Posted.Count; n > 0 && m_Posted.TryDequeue(out var p); n--)
                    try { p.d(p.state); } catch (Exception ex) { Debug.LogException(ex); }
            }
            internal void Clear() => m_Posted.Clear();
        }

        static bool Runs(MonoBehaviour b) => !b.m_Destroyed && b.m_IsEnabledCalled && b.enabled && b.gameObject.activeInHierarchy;
        static void Call(string message)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_Started && Runs(b)) MonoBehaviour.InvokeMessage(b, message);
        }
        static void Resume(Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done && which(c) && c.Ready()) c.Step();
        }

        internal static void RequestQuit(int code)
        {
            if (QuitRequested) return;
            QuitRequested = true;
            ExitCode = code;
            foreach (var b in s_Behaviours.ToArray()) if (!b.m_Destroyed) MonoBehaviour.InvokeMessage(b, "OnApplicationQuit");
        }

        /// <summary>Ends the run: every object is destroyed, scenes (and their builders), time and the quit request are reset, and the next run's [RuntimeInitializeOnLoadMethod] methods run (for tests that start the game again).</summary>
        public static void Reset()
        {
            foreach (var o in Object.s_Live.ToArray())
                if (o is GameObject g && g.transform.parent == null && !g.m_Destroyed) g.DestroyNow();
            foreach (var o in Object.s_Live.ToArray()) o.DestroyNow();
            s_Behaviours.Clear(); s_Coroutines.Clear(); s_PendingDestroy.Clear(); s_MainThread.Clear();
            Tick = null; SceneBuilders.Clear();
            QuitRequested = false; ExitCode = 0; Input.Held.Clear();
            Time.ResetClock();
            SceneManager.ResetScenes();
            Application.ResetEvents();
            foreach (var m in s_RunStart) m.Invoke(null, null);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        static float s_LevelLoad;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
        internal static void StepFixed() { fixedTime += fixedDeltaTime; deltaTime = fixedDeltaTime; }
        internal static void LevelLoaded() { s_LevelLoad = time; }
        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = s_LevelLoad = 0f;
            frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
