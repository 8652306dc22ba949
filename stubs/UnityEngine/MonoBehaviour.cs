// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions, run by the player loop in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_IsEnabledCalled;
        internal readonly List<InvokeEntry> m_Invokes = new List<InvokeEntry>();
        internal class InvokeEntry { public string method; public float due; public float rate; }

        public static void print(object message) => Debug.Log(message);

        internal void DoAwake()
        {
            if (m_Awoken) return;
            m_Awoken = true;
            EngineHost.s_Behaviours.Add(this);
            InvokeMessage(this, "Awake");
        }
        internal void DoEnable() { m_IsEnabledCalled = true; InvokeMessage(this, "OnEnable"); }
        internal void DoDisable() { m_IsEnabledCalled = false; InvokeMessage(this, "OnDisable"); }
        internal void DestroyBehaviour(bool wasActive)
        {
            if (m_IsEnabledCalled) DoDisable();
            if (m_Awoken) InvokeMessage(this, "OnDestroy");
            StopAllCoroutines();
            m_Invokes.Clear();
            EngineHost.s_Behaviours.Remove(this);
        }
        internal void StopCoroutinesOnDeactivate() => StopAllCoroutines();
        internal bool CallMessage(string name, object value) => InvokeMessage(this, name, value, true);

        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= (withArg ? 1 : 0))
                     .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return s_Methods[key] = m;
        }
        // Calls a message method (Awake, Update, OnTriggerEnter, ...) if the object's class has one; an exception is logged, as the engine does.
        internal static bool InvokeMessage(object target, string name, object arg = null, bool withArg = false)
        {
            var m = FindMethod(target.GetType(), name, withArg || arg != null);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineHost.s_Coroutines.Add(c);
            c.Step();
            return c.m_Done ? null : c; // null for a routine that ended in its first step, as in the engine
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = FindMethod(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            var c = StartCoroutine(e);
            if (c != null) c.m_MethodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineHost.s_Coroutines.ToArray()) if (c.m_Owner == this && c.m_Root == routine) c.Stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in EngineHost.s_Coroutines.ToArray()) if (c.m_Owner == this && c.m_MethodName == methodName) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.s_Coroutines.ToArray()) if (c.m_Owner == this) c.Stop();
        }

        public void Invoke(string methodName, float time) => m_Invokes.Add(new InvokeEntry { method = methodName, due = Time.time + time, rate = -1f });
        public void InvokeRepeating(string methodName, float time, float repeatRate)
            => m_Invokes.Add(new InvokeEntry { method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => m_Invokes.Clear();
        public void CancelInvoke(string methodName) => m_Invokes.RemoveAll(i => i.method == methodName);

        internal void RunDueInvokes()
        {
            foreach (var e in m_Invokes.ToArray())
            {
                if (e.due > Time.time || !m_Invokes.Contains(e)) continue;
                if (e.rate > 0f) e.due += e.rate; else m_Invokes.Remove(e);
                if (!InvokeMessage(this, e.method)) Debug.LogError($"Trying to Invoke method: {GetType().Name}.{e.method} couldn't be called.");
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_WaitFrame;
        float m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Root = routine; m_Stack.Push(routine); }
        internal void Stop() { m_Done = true; EngineHost.s_Coroutines.Remove(this); }
        internal bool WaitsForEndOfFrame => m_Wait is WaitForEndOfFrame;
        internal bool WaitsForFixedUpdate => m_Wait is WaitForFixedUpdate;

        internal bool Ready()
        {
            switch (m_Wait)
            {
                case null: return Time.frameCount > m_WaitFrame;
                case WaitForSeconds _: return Time.frameCount > m_WaitFrame && Time.time >= m_WaitUntil;
                case WaitForSecondsRealtime _: return Time.frameCount > m_WaitFrame && Time.realtimeSinceStartup >= m_WaitUntil;
                case CustomYieldInstruction c: return Time.frameCount > m_WaitFrame && !c.keepWaiting;
                case Coroutine co: return co.m_Done;
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: case WaitForFixedUpdate _: return true;
                default: return Time.frameCount > m_WaitFrame;
            }
        }

        // Runs the routine up to its next yield.
        internal void Step()
        {
            while (!m_Done)
            {
                var top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (m_Done) return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                // A yielded instruction (a CustomYieldInstruction is an IEnumerator too) resumes on a later frame; a routine runs on at once.
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
                m_Wait = y;
                m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds ws) m_WaitUntil = Time.time + ws.m_Seconds;
                else if (y is WaitForSecondsRealtime wr) m_WaitUntil = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_Until;
                if (!wait) m_Until = -1f;
                return wait;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        Action<AsyncOperation> m_Completed;
        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : m_Progress;
        public int priority { get; set; }
        /// <summary>
        /// This stub only stores allowSceneActivation and priority, and nothing in this class reads
        /// either one. In Unity, setting allowSceneActivation to false holds a scene load at
        /// progress 0.9 with isDone false until it is set back to true, and priority orders queued
        /// asynchronous operations.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }
        internal void Complete()
        {
            m_Done = true; m_Progress = 1f;
            var c = m_Completed; m_Completed = null;
            c?.Invoke(this);
        }
    }
}
