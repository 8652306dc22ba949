/*
 * Pauses the video player while the pause menu is open and plays it again when the menu closes.
 * The handlers are added in OnEnable and removed in OnDisable, so a disabled component does not
 * react to the menu.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Video;

public class CanteenVideoPlayer : MonoBehaviour
{
    [SerializeField]
    VideoPlayer videoPlayer;

    private void OnEnable()
    {
        MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.OnPauseMenuActivated += PauseVideo;
        MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.OnPauseMenuDeactivated += PlayVideo;
    }

    private void OnDisable()
    {
        MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.OnPauseMenuActivated -= PauseVideo;
        MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.OnPauseMenuDeactivated -= PlayVideo;
    }

    private void PauseVideo()
    {
        videoPlayer.Pause();
    }

    private void PlayVideo()
    {
        videoPlayer.Play();
    }
}
