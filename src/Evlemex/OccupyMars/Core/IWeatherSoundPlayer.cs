/*
 * Declares playing priority music through a MusicPlayer, playing music and effects by id and time,
 * and stopping them.
 */
using Evlemex.OccupyMars.Sounds;

namespace Evlemex.OccupyMars.Core
{
    public interface IWeatherSoundPlayer
    {
        void PlayPriorityMusic(MusicPlayer musicPlayer);

        void PlayMusicAndSoundEffects(int id, float time);

        void StopPlayingMusicAndSoundEffects(MusicPlayer musicPlayer);
    }
}
