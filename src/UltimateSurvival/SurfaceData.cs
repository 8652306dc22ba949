using System;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// One kind of surface (sand, rock, metal...): the physic materials and texture names that mark it, its footstep
    /// and hit sounds and the effect spawned where a tool hits it.
    /// </summary>
    [Serializable]
    public class SurfaceData
    {
        [SerializeField] private string m_Name;
        [SerializeField] private PhysicMaterial[] m_Materials = new PhysicMaterial[0];
        [SerializeField] private string[] m_Textures = new string[0];
        [SerializeField] private SoundPlayer m_FootstepSounds = new SoundPlayer();
        [SerializeField] private SoundPlayer m_ToolHitSounds = new SoundPlayer();
        [SerializeField] private GameObject m_HitFX;

        public string Name => m_Name;

        public bool HasMaterial(PhysicMaterial material)
        {
            return material != null && Array.IndexOf(m_Materials, material) >= 0;
        }

        public bool HasTexture(string textureName)
        {
            return !string.IsNullOrEmpty(textureName) && Array.IndexOf(m_Textures, textureName) >= 0;
        }

        public void PlaySound(ItemSelectionMethod selectionMethod, SoundType soundType, float volumeFactor, AudioSource audioSource)
        {
            if (soundType == SoundType.Footstep)
                m_FootstepSounds.Play(selectionMethod, audioSource, volumeFactor);
            else
                m_ToolHitSounds.Play(selectionMethod, audioSource, volumeFactor);
        }

        /// <summary>Spawns the hit effect (gone after a few seconds) and plays a hit sound there.</summary>
        public void CreateHitFX(PlayerTools tool, Vector3 position, Quaternion rotation)
        {
            if (m_HitFX != null)
                UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(m_HitFX, position, rotation), 5f);
            m_ToolHitSounds.PlayAtPosition(ItemSelectionMethod.RandomlyButExcludeLast, position, 1f);
        }
    }
}
