// Stand-in for Unity's audio module (UnityEngine.AudioModule, UnityEngine.Audio): sources keep their clip and settings and know whether they are still playing by the clip's length and the clock; mixers keep their exposed values; nothing is heard.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }

    /// <summary>Sample data kept as set (interleaved floats).</summary>
    public partial class AudioClip
    {
        float[] m_Data = new float[0];
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        /// <summary>
        /// Always reports DecompressOnLoad, unlike Unity, where a clip reports the load type it was
        /// imported with.
        /// </summary>
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
            => Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        /// <summary>
        /// The stream flag and the position callback are ignored here, and the reader callback runs
        /// only once, over the whole buffer of zeros. In Unity, a streamed clip calls the reader
        /// again and again while it plays.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Length of created clip, channels and frequency must be larger than 0.");
            var clip = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[(long)lengthSamples * channels] };
            pcmreadercallback?.Invoke(clip.m_Data);
            return clip;
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(start + i) % m_Data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0 || data == null) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) m_Data[(start + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public partial class AudioSource
    {
        float m_Start = -1f, m_PausedAt = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Now => Time.unscaledTime;
        float Elapsed => m_PausedAt >= 0f ? m_PausedAt - m_Start : Now - m_Start;
        float ClipSeconds => clip != null ? clip.length / Mathf.Max(1e-6f, Mathf.Abs(pitch)) : 0f;
        /// <summary>Playing from Play until the clip has run its length (for ever when looping), unless stopped or paused.</summary>
        public bool isPlaying => m_Start >= 0f && m_PausedAt < 0f && clip != null && (loop || Elapsed < ClipSeconds) && !(AudioListener.pause && !ignoreListenerPause);
        public float time
        {
            get
            {
                if (m_Start < 0f || clip == null || clip.length <= 0f) return 0f;
                float t = Elapsed * Mathf.Abs(pitch);
                return loop ? t % clip.length : Mathf.Min(t, clip.length);
            }
            set { if (m_Start >= 0f) m_Start = (m_PausedAt >= 0f ? m_PausedAt : Now) - value / Mathf.Max(1e-6f, Mathf.Abs(pitch)); }
        }

        public void Play() { if (clip == null) return; m_Start = Now; m_PausedAt = -1f; }
        /// <summary>
        /// The delay is ignored and playback starts at once, unlike Unity, which waits that many
        /// samples before starting.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() { m_Start = -1f; m_PausedAt = -1f; }
        public void Pause() { if (m_Start >= 0f && m_PausedAt < 0f) m_PausedAt = Now; }
        public void UnPause() { if (m_PausedAt >= 0f) { m_Start += Now - m_PausedAt; m_PausedAt = -1f; } }
        /// <summary>One-shots play over the source's clip without changing it; the stand-in only notes the last one.</summary>
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// Nothing plays and isPlaying does not change; the clip is only recorded. In Unity, the
        /// clip is mixed in over the source's own sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
        public AudioClip lastOneShot { get; private set; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        /// <summary>
        /// Does nothing, unlike Unity, which creates a temporary object that plays the clip at that
        /// position and then removes itself.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioReverbZone : Behaviour { }
    public class AudioLowPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000f; }
}

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    /// <summary>A mixer with its Master group; exposed parameters keep the values set on them.</summary>
    public class AudioMixer : Object
    {
        Owned<Dictionary<string, float>> m_ValuesBox;
        Dictionary<string, float> m_Values => m_ValuesBox.Of(this, () => new Dictionary<string, float>(), d => new Dictionary<string, float>(d));
        readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();
        public AudioMixer()
        {
            m_Groups.Add(new AudioMixerGroup { name = "Master", audioMixer = this });
            m_Snapshots.Add(new AudioMixerSnapshot { name = "Snapshot", audioMixer = this });
        }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }
        /// <summary>
        /// Any name is accepted and the call returns true, unlike Unity, which returns false for a
        /// parameter the mixer does not expose. Likewise GetFloat returns false for any name not
        /// set here first, even one that Unity would expose.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
            => m_Groups.Where(g => string.IsNullOrEmpty(subPath) || g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}

namespace UnityEngine
{
    /// <summary>The kinds of audio file the engine decodes.</summary>
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
}
