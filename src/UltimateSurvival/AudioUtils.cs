using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>The game's audio helper (GameController.Audio): plays 2D sounds and makes positioned audio sources.</summary>
    public class AudioUtils : MonoBehaviour
    {
        [SerializeField] private AudioSource m_2DAudioSource;

        private AudioSource Source2D
        {
            get
            {
                if (m_2DAudioSource == null)
                {
                    m_2DAudioSource = CreateAudioSource("2D Audio Source", transform, Vector3.zero, true, 1f, 1f);
                }
                return m_2DAudioSource;
            }
        }

        public void Play2D(AudioClip clip, float volume)
        {
            if (clip != null)
                Source2D.PlayOneShot(clip, volume);
        }

        /// <summary>A new audio source on a child of <paramref name="parent"/> (2D, or 3D starting to fade at minDistance).</summary>
        public AudioSource CreateAudioSource(string name, Transform parent, Vector3 localPosition, bool is2D, float startVolume, float minDistance)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.localPosition = localPosition;
            var source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.volume = startVolume;
            source.spatialBlend = is2D ? 0f : 1f;
            source.minDistance = minDistance;
            return source;
        }
    }
}
