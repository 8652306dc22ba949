/*
 * A serializable set of clips, one played per call. ItemSelection picks the clip by the given
 * method, and m_LastPlayed keeps the pick across calls so the sequence and exclude-last modes
 * work. The volume is a random value between m_MinVolume and m_MaxVolume, times volumeFactor.
 */
using System;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>A set of clips of which one is played per call, with a random volume in the given range.</summary>
    [Serializable]
    public class SoundPlayer
    {
        [SerializeField] private AudioClip[] m_Sounds = new AudioClip[0];
        [SerializeField] private float m_MinVolume = 0.8f;
        [SerializeField] private float m_MaxVolume = 1f;

        /// <summary>
        /// -1 before the first play, so InSequence starts at the first clip.
        /// </summary>
        private int m_LastPlayed = -1;

        public AudioClip[] Sounds => m_Sounds;

        public void Play(ItemSelectionMethod selectionMethod, AudioSource audioSource, float volumeFactor = 1f)
        {
            if (audioSource == null)
                return;
            var clip = ItemSelection.Select(m_Sounds, selectionMethod, ref m_LastPlayed);
            // An empty clip array gives null here, so nothing plays.
            if (clip != null)
                audioSource.PlayOneShot(clip, RandomVolume() * volumeFactor);
        }

        public void PlayAtPosition(ItemSelectionMethod selectionMethod, Vector3 position, float volumeFactor = 1f)
        {
            var clip = ItemSelection.Select(m_Sounds, selectionMethod, ref m_LastPlayed);
            if (clip != null)
                AudioSource.PlayClipAtPoint(clip, position, RandomVolume() * volumeFactor);
        }

        private float RandomVolume()
        {
            return UnityEngine.Random.Range(m_MinVolume, m_MaxVolume);
        }
    }
}
