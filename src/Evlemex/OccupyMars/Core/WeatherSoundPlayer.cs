/*
 * Full weather sound player: it plays the alert background loop on the music source for the given
 * time, queues the indexed alert clip, and can queue one more fixed alert clip; priority music and
 * stopping are handed to SoundManager and the MusicPlayer.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    public class WeatherSoundPlayer : IWeatherSoundPlayer
    {
        public void PlayPriorityMusic(MusicPlayer musicPlayer)
        {
            SoundManager.Instance.PlayPriorityMusic(
                SoundManager.Instance.musicAudio,
                SoundManager.Instance.musicClips,
                musicPlayer);
        }

        public void PlayMusicAndSoundEffects(int id, float time)
        {
            SoundManager.Instance.PlayLoopForTime(SoundManager.Instance.musicAudio,
                SoundManager.Instance.AlertbackGroundLoop, 0, time);
            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds,
                SoundManager.Instance.alertsClips[id], 0);

            // Random.Range(1, 3) yields 1 or 2, so the extra clip is queued about half the time.
            if (Random.Range(1, 3) % 3 == 1)
            {
                SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds,
                    SoundManager.Instance.alertsClips[29], 0);
            }
        }

        public void StopPlayingMusicAndSoundEffects(MusicPlayer musicPlayer)
        {
            musicPlayer.MusicFinished();
        }
    }
}
