// Stand-in for DOTween's extension methods: tween settings, tween control and the Transform shortcuts (DG.Tweening).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.m_Ease = ease; return t; }
        /// <summary>
        /// loops is stored exactly as given; DOTween turns 0 into 1 and anything below -1 into -1,
        /// and it ignores SetLoops on a tween that has already started.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.m_Loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null) { t.m_Loops = loops; t.m_LoopType = loopType; }
            return t;
        }
        /// <summary>true: the tween runs on unscaled time (Time.timeScale is ignored).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.m_Independent = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.m_OnComplete = action; return t; }
        /// <summary>Ties the tween to <paramref name="target"/>, so DOTween.Kill(target) stops it.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s?.Add(s.m_Duration, t); return s; }
        /// <summary>Starts the tween together with the tween appended last.</summary>
        public static Sequence Join(this Sequence s, Tween t) { s?.Add(s.m_LastAppendAt, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s?.Add(s.m_Duration + interval, null); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with <paramref name="complete"/> it first jumps to its end (OnComplete fires).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.DoComplete();
            t.DoKill();
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null || !t.active) return;
            if (changeDelayTo >= 0f) t.m_Delay = changeDelayTo;
            t.m_Elapsed = includeDelay ? 0f : t.m_Delay;
            if (t.m_Started) t.GoTo(t.m_Elapsed);
            t.m_Complete = false;
            t.m_Playing = true;
        }

        /// <summary>Sends the tween back to its start (its start value rendered) and pauses it.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active) return;
            t.m_Elapsed = includeDelay ? 0f : t.m_Delay;
            if (t.m_Started) t.GoTo(t.m_Elapsed);
            t.m_Complete = false;
            t.m_Playing = false;
        }

        /// <summary>A yield instruction that waits until the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            var host = TweenManager.Component;
            return host.StartCoroutine(host.WaitForCompletion(t));
        }
    }

    /// <summary>The shortcuts on engine objects; each tween's target is the object, so DOKill/DOTween.Kill find it.</summary>
    public static partial class ShortcutExtensions
    {
        internal static T Target<T>(this T t, object target) where T : Tween { t.target = target; return t; }

        static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;

        static TweenerCore<Vector3, Vector3, VectorOptions> Move(Transform target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, bool snapping)
            => TweenManager.Make<Vector3, Vector3, VectorOptions>(get, set, end, duration, v => v, (a, b, k) => Snap(Vector3.LerpUnclamped(a, b, k), snapping)).Target(target);

        static TweenerCore<Vector3, float, VectorOptions> MoveAxis(Transform target, DOGetter<Vector3> get, DOSetter<Vector3> set, int axis, float end, float duration, bool snapping)
        {
            // Only one axis runs; the others keep what they have at each step.
            return TweenManager.Make<Vector3, float, VectorOptions>(get, set, end, duration, v => v[axis], (a, b, k) =>
            {
                var v = get();
                v[axis] = Snap(Mathf.LerpUnclamped(a, b, k), snapping);
                return v;
            }).Target(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Move(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        public static TweenerCore<Vector3, float, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => MoveAxis(target, () => target.position, v => target.position = v, 1, endValue, duration, snapping);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Move(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        public static TweenerCore<Vector3, float, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => MoveAxis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping);
        public static TweenerCore<Vector3, float, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => MoveAxis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping);
        public static TweenerCore<Vector3, float, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => MoveAxis(target, () => target.localPosition, v => target.localPosition = v, 2, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Move(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        public static TweenerCore<Vector3, float, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
            => MoveAxis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration, false);

        static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(Transform target, bool local, Vector3 end, float duration, RotateMode mode)
        {
            Func<Vector3, Vector3, float, Quaternion> lerp;
            switch (mode)
            {
                case RotateMode.FastBeyond360: lerp = (a, b, k) => Quaternion.Euler(Vector3.LerpUnclamped(a, b, k)); break;
                case RotateMode.LocalAxisAdd: lerp = (a, b, k) => Quaternion.Euler(a) * Quaternion.Euler(b * k); break;
                case RotateMode.WorldAxisAdd: lerp = (a, b, k) => Quaternion.Euler(b * k) * Quaternion.Euler(a); break;
                default: lerp = (a, b, k) => Quaternion.SlerpUnclamped(Quaternion.Euler(a), Quaternion.Euler(b), k); break;
            }
            DOGetter<Quaternion> get = local ? (DOGetter<Quaternion>)(() => target.localRotation) : () => target.rotation;
            DOSetter<Quaternion> set = local ? (DOSetter<Quaternion>)(q => target.localRotation = q) : q => target.rotation = q;
            var t = TweenManager.Make<Quaternion, Vector3, QuaternionOptions>(get, set, end, duration, q => q.eulerAngles, lerp).Target(target);
            t.plugOptions.rotateMode = mode;
            return t;
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, false, endValue, duration, mode);
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, true, endValue, duration, mode);

        /// <summary>Turns the transform by <paramref name="byValue"/> a step at a time, so other tweens of its rotation add up with it.</summary>
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 applied = Vector3.zero;
            return TweenManager.Make<Vector3, Vector3, VectorOptions>(() => applied, v =>
            {
                var diff = Quaternion.Euler(v) * Quaternion.Inverse(Quaternion.Euler(applied));
                target.localRotation = mode == RotateMode.LocalAxisAdd ? target.localRotation * diff : diff * target.localRotation;
                applied = v;
            }, byValue, duration, v => v, Vector3.LerpUnclamped).Target(target);
        }

        /// <summary>Shakes the scale towards <paramref name="punch"/> and back, <paramref name="vibrato"/> times, ending where it began.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var t = TweenManager.Make<Vector3, Vector3, VectorOptions>(() => target.localScale, v => target.localScale = v, punch, duration, v => v, (a, b, k) =>
            {
                float wave = Mathf.Sin(k * Mathf.PI * Math.Max(1, vibrato));
                if (wave < 0f) wave *= Mathf.Clamp01(elasticity);
                return a + b * (wave * (1f - k));
            }).Target(target);
            t.m_Ease = Ease.Linear;
            return t;
        }

        /// <summary>Moves along the waypoints (local space), starting from where the transform is.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // resolution and gizmoColor are ignored here; in DOTween, resolution sets how finely
            // curved paths are subdivided and gizmoColor colours the path gizmo in the editor.
            var t = TweenManager.Make<Vector3, Path, PathOptions>(() => target.localPosition, v => target.localPosition = v, new Path(pathType, path), duration, v =>
            {
                var wps = new Vector3[(path?.Length ?? 0) + 1];
                wps[0] = v;
                if (path != null) Array.Copy(path, 0, wps, 1, path.Length);
                return new Path(pathType, wps);
            }, (a, b, k) => a.GetPoint(k)).Target(target);
            t.plugOptions.mode = pathMode;
            return t;
        }

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => TweenManager.KillBy(target, complete);
    }
}
