// Stand-in for Unity's video module (UnityEngine.VideoModule, UnityEngine.Video): a player keeps its clip and settings, prepares at once and plays for the clip's length by the clock; no frame is decoded.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30;
        public uint width { get; set; } = 1920;
        public uint height { get; set; } = 1080;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        VideoClip m_Clip;
        string m_Url = "";
        double m_Time;
        float m_StartedAt = -1f;
        bool m_Prepared;
        RenderTexture m_Texture;

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoSource source { get; set; }
        public VideoClip clip { get => m_Clip; set { if (m_Clip == value) return; Stop(); m_Clip = value; source = VideoSource.VideoClip; } }
        public string url { get => m_Url; set { Stop(); m_Url = value ?? ""; source = VideoSource.Url; } }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public RenderTexture targetTexture { get; set; }
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
        public bool isPrepared => m_Prepared;
        public bool isPlaying => m_StartedAt >= 0f;
        public double length => source == VideoSource.VideoClip && m_Clip != null ? m_Clip.length : 0;
        public double time { get => m_StartedAt >= 0f ? m_Time + (Time.time - m_StartedAt) * playbackSpeed : m_Time; set { m_Time = value; if (m_StartedAt >= 0f) m_StartedAt = Time.time; } }
        public long frame => (long)(time * (m_Clip != null ? m_Clip.frameRate : 30));
        public ulong frameCount => m_Clip != null ? m_Clip.frameCount : 0;
        /// <summary>What the player renders into: the target texture, or one of the clip's size once prepared.</summary>
        public Texture texture => targetTexture != null ? targetTexture : m_Prepared && m_Clip != null
            ? m_Texture ?? (m_Texture = new RenderTexture((int)m_Clip.width, (int)m_Clip.height, 0)) : null;

        bool HasSource => source == VideoSource.VideoClip ? m_Clip != null : !string.IsNullOrEmpty(m_Url);
        public void Prepare()
        {
            if (m_Prepared) return;
            if (!HasSource) return;
            // A URL source always fails here with this message and is never prepared, unlike
            // Unity, which reads the URL.
            if (source == VideoSource.Url) { errorReceived?.Invoke(this, "Cannot read file."); return; }
            // Preparing finishes at once and prepareCompleted fires inside this call, unlike
            // Unity, which prepares asynchronously and fires the event later.
            m_Prepared = true;
            prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            if (isPlaying) return;
            Prepare();
            if (!m_Prepared) return;
            m_StartedAt = Time.time;
            EngineHost.Tick -= CheckEnd; EngineHost.Tick += CheckEnd;
            started?.Invoke(this);
        }
        public void Pause() { if (!isPlaying) return; m_Time = time; m_StartedAt = -1f; EngineHost.Tick -= CheckEnd; }
        public void Stop() { m_StartedAt = -1f; m_Time = 0; m_Prepared = false; EngineHost.Tick -= CheckEnd; }
        void CheckEnd()
        {
            if (!isPlaying || length <= 0 || time < length) return;
            if (isLooping) { m_Time = 0; m_StartedAt = Time.time; }
            else { m_Time = length; m_StartedAt = -1f; EngineHost.Tick -= CheckEnd; }
            loopPointReached?.Invoke(this);
        }
        bool[] m_Mute = new bool[8];
        public void SetDirectAudioMute(ushort trackIndex, bool mute) => m_Mute[trackIndex] = mute;
    }
}
