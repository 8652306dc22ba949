// Stand-in for Unity's director and timeline (UnityEngine.DirectorModule, UnityEngine.Playables, UnityEngine.Timeline): a director plays its asset's duration by the game clock and keeps its bindings; no track is evaluated.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

    public interface IPlayableAsset
    {
        double duration { get; }
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public virtual double duration => 0;
        /// <summary>The asset's tracks; a host that builds a timeline fills them, none by default.</summary>
        public virtual System.Collections.Generic.IEnumerable<PlayableBinding> outputs => System.Array.Empty<PlayableBinding>();
    }

    /// <summary>One output (track) of a playable asset: its name and the object bindings are keyed by.</summary>
    public struct PlayableBinding
    {
        public string streamName { get; set; }
        public Object sourceObject { get; set; }
    }

    public class PlayableDirector : Behaviour
    {
        Owned<Dictionary<Object, Object>> m_BindingsBox;
        Dictionary<Object, Object> m_Bindings => m_BindingsBox.Of(this, () => new Dictionary<Object, Object>(), d => new Dictionary<Object, Object>(d));
        double m_Time;
        float m_StartedAt = -1f;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;
        public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        public bool playOnAwake { get; set; } = true;
        public double initialTime { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0;
        public PlayState state => m_StartedAt >= 0f ? PlayState.Playing : PlayState.Paused;
        float Now => timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledTime : Time.time;
        public double time
        {
            get
            {
                if (m_StartedAt < 0f) return m_Time;
                double t = m_Time + (Now - m_StartedAt);
                double d = duration;
                if (d > 0 && t > d) t = extrapolationMode == DirectorWrapMode.Loop ? t % d : d;
                return t;
            }
            set { m_Time = value; if (m_StartedAt >= 0f) m_StartedAt = Now; }
        }

        public void Play(PlayableAsset asset) { playableAsset = asset; Play(); }
        public void Play()
        {
            if (m_StartedAt >= 0f) return;
            if (duration > 0 && m_Time >= duration) m_Time = initialTime;
            m_StartedAt = Now;
            EngineHost.Tick -= CheckEnd; EngineHost.Tick += CheckEnd;
            played?.Invoke(this);
        }
        public void Pause() { if (m_StartedAt < 0f) return; m_Time = time; m_StartedAt = -1f; EngineHost.Tick -= CheckEnd; paused?.Invoke(this); }
        public void Resume() => Play();
        public void Stop()
        {
            bool was = m_StartedAt >= 0f || m_Time > 0;
            m_StartedAt = -1f; m_Time = initialTime; EngineHost.Tick -= CheckEnd;
            if (was) stopped?.Invoke(this);
        }
        public void Evaluate() { }
        // With no wrap, the director stops by itself at the end of the asset; its time stays at the end until it is played or stopped again.
        void CheckEnd()
        {
            if (m_StartedAt < 0f || extrapolationMode != DirectorWrapMode.None) return;
            if (m_Time + (Now - m_StartedAt) < duration) return;
            m_StartedAt = -1f; m_Time = duration; EngineHost.Tick -= CheckEnd;
            stopped?.Invoke(this);
        }

        public Object GetGenericBinding(Object key) => key != null && m_Bindings.TryGetValue(key, out var v) ? v : null;
        public void SetGenericBinding(Object key, Object value) { if (key != null) m_Bindings[key] = value; }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public class TimelineAsset : PlayableAsset
    {
        public double fixedDuration { get; set; }
        public override double duration => fixedDuration;
    }
}
