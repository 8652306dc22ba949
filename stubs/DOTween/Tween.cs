// Stand-in for DOTween's core (DG.Tweening): tweens, tweeners and sequences run on the engine's player loop (EngineHost.Tick).
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }
    public enum PathType { Linear, CatmullRom, CubicBezier }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    /// <summary>Anything that runs over time: a tweener or a sequence.</summary>
    public abstract class Tween
    {
        public object id;
        public object target;
        public bool active { get; internal set; }

        internal float m_Duration;
        internal float m_Delay;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Ease m_Ease;
        internal bool m_Independent;
        internal bool m_AutoKill = true;
        internal bool m_Playing = true;
        internal bool m_Started, m_Complete;
        internal float m_Elapsed;          // time since the tween began, its delay included
        internal Sequence m_Parent;
        /// <summary>
        /// The complete callback is the only one kept and fired; DOTween also runs OnStart,
        /// OnUpdate, OnStepComplete and OnKill callbacks at their points of the timeline, which
        /// this stub never does.
        /// </summary>
        internal TweenCallback m_OnComplete;

        internal Tween() { active = true; }

        internal int LoopCount => m_Loops == 0 ? 1 : m_Loops;
        internal float FullLength => m_Delay + (m_Loops < 0 ? m_Duration : m_Duration * LoopCount);

        internal virtual void Startup() { }
        /// <summary>Shows the tween at <paramref name="position"/> (delay excluded) of loop <paramref name="loop"/>.</summary>
        internal abstract void Render(float position, int loop, bool complete);

        /// <summary>Moves the tween to a point of its timeline (delay included), firing its callbacks on the way.</summary>
        internal void GoTo(float fullPosition)
        {
            if (fullPosition < 0f) fullPosition = 0f;
            if (fullPosition < m_Delay)
            {
                if (m_Started) Render(0f, 0, false);
                m_Complete = false;
                return;
            }
            float pos = fullPosition - m_Delay;
            if (!m_Started) { m_Started = true; Startup(); }
            bool complete = m_Loops >= 0 && pos >= m_Duration * LoopCount;
            int loop; float inLoop;
            if (complete) { loop = LoopCount - 1; inLoop = m_Duration; }
            else if (m_Duration <= 0f) { loop = 0; inLoop = 0f; }
            else
            {
                loop = (int)(pos / m_Duration);
                inLoop = pos - loop * m_Duration;
            }
            Render(inLoop, loop, complete);
            if (complete && !m_Complete)
            {
                m_Complete = true;
                m_OnComplete?.Invoke();
            }
            else if (!complete) m_Complete = false;
        }

        /// <summary>The eased 0..1 progress of a point of one loop, yoyo loops running back.</summary>
        internal float Progress(float inLoop, int loop, Ease defaultEase)
        {
            float t = m_Duration > 0f ? Mathf.Clamp01(inLoop / m_Duration) : 1f;
            if (m_LoopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
            return EaseManager.Evaluate(m_Ease == Ease.Unset ? defaultEase : m_Ease, t);
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            m_Playing = false;
            TweenManager.Remove(this);
        }

        internal void DoComplete()
        {
            if (!active || m_Loops < 0) return;
            m_Elapsed = FullLength;
            GoTo(m_Elapsed);
            if (m_AutoKill && m_Parent == null) DoKill();
        }
    }

    /// <summary>A tween that drives one value from its start to its end.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener() { }
        internal abstract void Evaluate(float eased);
        internal override void Render(float position, int loop, bool complete)
        {
            Evaluate(Progress(position, loop, DOTween.defaultEaseType));
        }
    }

    /// <summary>A timeline of tweens and intervals.</summary>
    public sealed class Sequence : Tween
    {
        internal sealed class Entry
        {
            public float at;
            public Tween tween;    // null for an interval, which only lengthens the sequence
            public float End => tween != null ? at + tween.FullLength : at;
        }

        internal readonly List<Entry> m_Entries = new List<Entry>();
        internal float m_LastAppendAt;
        float m_Local;
        int m_RenderedLoop;

        internal Sequence() { m_Ease = Ease.Linear; }

        internal void Add(float at, Tween t)
        {
            if (t != null)
            {
                // A tween that is already nested in a sequence, or already killed, is skipped here
                // without a message, while DOTween logs an error when such a tween is added to a
                // sequence.
                if (t.m_Parent != null || !t.active) return;
                TweenManager.Remove(t);
                t.m_Parent = this;
                m_LastAppendAt = at;
            }
            m_Entries.Add(new Entry { at = at, tween = t });
            Measure();
        }

        internal void Measure()
        {
            float d = 0f;
            foreach (var e in m_Entries) d = Math.Max(d, e.End);
            m_Duration = d;
        }

        internal override void Startup() { Measure(); }

        internal override void Render(float position, int loop, bool complete)
        {
            float local = m_Duration > 0f ? Progress(position, loop, Ease.Linear) * m_Duration : 0f;
            if (loop != m_RenderedLoop)
            {
                // Finishes the loop that was left, then (Restart) rewinds every tween for the new one.
                bool wasBackward = m_LoopType == LoopType.Yoyo && (m_RenderedLoop & 1) == 1;
                Drive(wasBackward ? 0f : m_Duration);
                if (m_LoopType != LoopType.Yoyo)
                {
                    for (int i = m_Entries.Count - 1; i >= 0; i--)
                    {
                        var t = m_Entries[i].tween;
                        if (t != null && t.m_Started) t.GoTo(0f);
                    }
                    m_Local = 0f;
                }
                m_RenderedLoop = loop;
            }
            Drive(local);
        }

        void Drive(float to)
        {
            if (to >= m_Local)
            {
                foreach (var e in m_Entries.ToArray())
                    if (e.tween != null && (to >= e.at || e.tween.m_Started)) e.tween.GoTo(to - e.at);
            }
            else
            {
                for (int i = m_Entries.Count - 1; i >= 0; i--)
                {
                    var t = m_Entries[i].tween;
                    if (t != null && t.m_Started) t.GoTo(to - m_Entries[i].at);
                }
            }
            m_Local = to;
        }
    }

    /// <summary>DOTween's entry points: makes tweens and sequences and controls them by target or id.</summary>
    public static class DOTween
    {
        internal static Ease defaultEaseType = Ease.OutQuad;

        public static TweenerCore<float, float, Plugins.Options.FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => TweenManager.Make<float, float, Plugins.Options.FloatOptions>(getter, setter, endValue, duration, v => v, Mathf.LerpUnclamped);
        public static TweenerCore<int, int, Plugins.Options.NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => TweenManager.Make<int, int, Plugins.Options.NoOptions>(getter, setter, endValue, duration, v => v, (a, b, t) => Mathf.RoundToInt(Mathf.LerpUnclamped(a, b, t)));
        public static TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => TweenManager.Make<Vector3, Vector3, Plugins.Options.VectorOptions>(getter, setter, endValue, duration, v => v, Vector3.LerpUnclamped);
        public static TweenerCore<Color, Color, Plugins.Options.ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => TweenManager.Make<Color, Color, Plugins.Options.ColorOptions>(getter, setter, endValue, duration, v => v, Color.LerpUnclamped);

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        /// <summary>Kills every running tween whose target or id is <paramref name="targetOrId"/>; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) => TweenManager.KillBy(targetOrId, complete);
    }

    /// <summary>Runs the tweens once a frame on the engine's player loop.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_Active = new List<Tween>();
        static int s_LastFrame;
        static DOTweenComponent s_Component;

        internal static TweenerCore<T1, T2, TOptions> Make<T1, T2, TOptions>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            Func<T1, T2> toStart, Func<T2, T2, float, T1> lerp) where TOptions : struct
        {
            var t = new TweenerCore<T1, T2, TOptions>
            {
                getter = getter, setter = setter, endValue = endValue, m_Duration = duration,
                m_ToStart = toStart, m_Lerp = lerp,
            };
            Add(t);
            return t;
        }

        internal static void Add(Tween t)
        {
            // EngineHost.Reset clears the frame clock and the Tick subscribers: tweens of the old run are dropped.
            if (Time.frameCount < s_LastFrame) s_Active.Clear();
            s_LastFrame = Time.frameCount;
            EngineHost.Tick -= Update;
            EngineHost.Tick += Update;
            s_Active.Add(t);
        }

        internal static void Remove(Tween t) => s_Active.Remove(t);

        internal static void Update()
        {
            s_LastFrame = Time.frameCount;
            foreach (var t in s_Active.ToArray())
            {
                if (!t.active || !t.m_Playing) continue;
                if (t.target is UnityEngine.Object o && !o) { t.DoKill(); continue; }
                t.m_Elapsed += t.m_Independent ? Time.unscaledDeltaTime : Time.deltaTime;
                try { t.GoTo(t.m_Elapsed); }
                catch (Exception ex) { Debug.LogException(ex); t.DoKill(); continue; }
                if (t.m_Complete) { if (t.m_AutoKill) t.DoKill(); else t.m_Playing = false; }
            }
        }

        internal static int KillBy(object targetOrId, bool complete)
        {
            if (targetOrId == null || targetOrId is UnityEngine.Object o && ReferenceEquals(o, null)) return 0;
            int n = 0;
            foreach (var t in s_Active.ToArray())
            {
                if (!t.active) continue;
                if (!Equals(t.target, targetOrId) && !Equals(t.id, targetOrId)) continue;
                if (complete) t.DoComplete();
                t.DoKill();
                n++;
            }
            return n;
        }

        /// <summary>The hidden object whose coroutines wait for tweens, as DOTween's own component does.</summary>
        internal static DOTweenComponent Component
        {
            get
            {
                if (!s_Component)
                {
                    var go = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    s_Component = go.AddComponent<DOTweenComponent>();
                }
                return s_Component;
            }
        }
    }

    /// <summary>DOTween's hidden behaviour; it runs the coroutines that wait for tweens.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        internal IEnumerator WaitForCompletion(Tween t)
        {
            while (t.active && !t.m_Complete) yield return null;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tweener of a value of type T1, its start and end kept as T2.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        /// <summary>
        /// plugOptions is stored but never read by Startup or Evaluate, so options such as snapping
        /// have no effect here, unlike DOTween, where snapping rounds the tweened value.
        /// </summary>
        public TPlugOptions plugOptions;
        internal Func<T1, T2> m_ToStart;
        internal Func<T2, T2, float, T1> m_Lerp;

        internal TweenerCore() { }
        internal override void Startup() { startValue = m_ToStart(getter()); }
        internal override void Evaluate(float eased) { setter(m_Lerp(startValue, endValue, eased)); }
    }
}

namespace DG.Tweening.Core.Easing
{
    /// <summary>The ease curves: maps a 0..1 time to a 0..1 progress.</summary>
    public static class EaseManager
    {
        const float PiOver2 = Mathf.PI * 0.5f;
        /// <summary>
        /// The back eases always use this fixed overshoot, whereas DOTween lets SetEase pass
        /// another overshoot; the elastic eases likewise use a fixed amplitude and period here.
        /// </summary>
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - Mathf.Cos(t * PiOver2);
                case Ease.OutSine: return Mathf.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
                case Ease.InOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: { float u = t - 1f; return 1f + u * u * u * u * u; }
                case Ease.InOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = t - 1f; return 1f + 16f * u * u * u * u * u; }
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: { float u = t - 1f; return Mathf.Sqrt(1f - u * u); }
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f; }
                case Ease.InOutBack:
                {
                    float s = Overshoot * 1.525f;
                    if (t < 0.5f) { float u = 2f * t; return 0.5f * (u * u * ((s + 1f) * u - s)); }
                    float v = 2f * t - 2f; return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
                }
                case Ease.InElastic: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * (2f * Mathf.PI) / 0.3f);
                case Ease.OutElastic: return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
                case Ease.InOutElastic:
                    if (t <= 0f || t >= 1f) return t;
                    return t < 0.5f ? 0.5f * Evaluate(Ease.InElastic, 2f * t) : 0.5f + 0.5f * Evaluate(Ease.OutElastic, 2f * t - 1f);
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
                case Ease.INTERNAL_Zero: return 1f;
                // The flash eases fall to a plain linear curve in this stub, whereas DOTween gives
                // them a curve that flashes back and forth over the tween.
                default: return t; // Linear and the flash eases
            }
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { public bool snapping; }
    public struct VectorOptions { public bool snapping; }
    public struct QuaternionOptions { public RotateMode rotateMode; }
    public struct ColorOptions { public bool alphaOnly; }
    public struct StringOptions { public bool richTextEnabled; public ScrambleMode scrambleMode; }
    public struct PathOptions { public PathMode mode; }
    public struct NoOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>A path through waypoints, walked at constant speed (straight segments).</summary>
    public class Path
    {
        public PathType type;
        public Vector3[] wps;
        float[] m_Lengths;
        float m_Length;

        public Path(PathType type, Vector3[] waypoints)
        {
            this.type = type;
            wps = waypoints ?? new Vector3[0];
            m_Lengths = new float[Math.Max(0, wps.Length - 1)];
            for (int i = 0; i < m_Lengths.Length; i++) { m_Lengths[i] = Vector3.Distance(wps[i], wps[i + 1]); m_Length += m_Lengths[i]; }
        }

        /// <summary>
        /// GetPoint ignores type, so CatmullRom and CubicBezier paths are walked as straight
        /// segments between waypoints here, unlike DOTween, which curves them.
        /// </summary>
        internal Vector3 GetPoint(float t)
        {
            if (wps.Length == 0) return Vector3.zero;
            if (wps.Length == 1 || m_Length <= 0f) return wps[wps.Length - 1];
            float d = Mathf.Clamp01(t) * m_Length;
            for (int i = 0; i < m_Lengths.Length; i++)
            {
                if (d <= m_Lengths[i] || i == m_Lengths.Length - 1)
                    return Vector3.LerpUnclamped(wps[i], wps[i + 1], m_Lengths[i] > 0f ? Mathf.Clamp01(d / m_Lengths[i]) : 1f);
                d -= m_Lengths[i];
            }
            return wps[wps.Length - 1];
        }
    }
}
