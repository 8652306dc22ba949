/*
 * Sound player for weather warnings that only queues the alert clip at the given index on the
 * alerts source; nothing else is played or stopped through it.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    public class WeatherEventSoundPlayer : IWeatherSoundPlayer
    {
        public void PlayPriorityMusic(MusicPlayer musicPlayer)
        {
        }

        public void PlayMusicAndSoundEffects(int id, float time)
        {
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds,
                SoundManager.Instance.alertsClips[id], 0);
        }

        public void StopPlayingMusicAndSoundEffects(MusicPlayer musicPlayer)
        {
        }
    }
}
