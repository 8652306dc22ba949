/*
 * A trigger volume that asks SoundManager to play its MusicPlayer asset while the player is
 * inside, and signals that music has finished on exit.
 */
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class MusicQueuePusher : MonoBehaviour
{
    [SerializeField] MusicPlayer musicPlayer;

    private void OnTriggerEnter(Collider other)
    {
        // Only colliders on the player layer count; other objects entering the trigger are
        // ignored.
        if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER)
        {
            MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(
                MonoSingleton<SoundManager>.Instance.musicAudio,
                MonoSingleton<SoundManager>.Instance.musicClips,
                musicPlayer);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER)
        {
            // Raises the asset's OnMusicFinished, which every subscriber to that shared asset
            // receives.
            musicPlayer.MusicFinished();
        }
    }
}
