/*
 * At Start, applies the saved master-mute setting from ES2 storage, when one exists, to audio
 * track 0 of the video player on this object.
 */
using UnityEngine;
using UnityEngine.Video;

public class SoundInProlog : MonoBehaviour
{
    VideoPlayer player;
    void Start()
    {
        player = GetComponent<VideoPlayer>();

        if (ES2.Exists("SettingsData?tag=masterMute"))
            player.SetDirectAudioMute(0, ES2.Load<bool>("SettingsData?tag=masterMute"));
    }
}
