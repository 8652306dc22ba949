// Stand-in for the bought vehicle-physics kit's PELLANOR.VehiclePhysics2.Sound (SoundManager, SoundComponent): each component holds its AudioSource, volume, pitch and playing state as set, so the network sync can read and write them.
using System.Collections.Generic;
using UnityEngine;

namespace PELLANOR.VehiclePhysics2.Sound
{
    [System.Serializable]
    public class SoundManager
    {
        public List<SoundComponents.SoundComponent> components = new List<SoundComponents.SoundComponent>();
    }
}

namespace PELLANOR.VehiclePhysics2.Sound.SoundComponents
{
    [System.Serializable]
    public class SoundComponent
    {
        public AudioSource Source;

        private float volume = 1f;
        private float pitch = 1f;
        private bool isPlaying;

        public void SetVolume(float value) { volume = value; }
        public void SetPitch(float value) { pitch = value; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        public void GetNetworkState(out bool isPlaying, out float volume, out float pitch)
        {
            isPlaying = this.isPlaying;
            volume = this.volume;
            pitch = this.pitch;
        }
    }
}
