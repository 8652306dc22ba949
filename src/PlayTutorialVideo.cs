/*
 * Each time the object is enabled, plays the attached VideoPlayer in a loop into the attached
 * RawImage, and stops it when the object is disabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

[RequireComponent(typeof(UnityEngine.UI.RawImage))]
[RequireComponent(typeof(UnityEngine.Video.VideoPlayer))]
public class PlayTutorialVideo : MonoBehaviour
{
    RawImage targetimage;
    VideoPlayer VideoPlayer;

    void Start()
    {
        targetimage = GetComponent<RawImage>();
        VideoPlayer = GetComponent<VideoPlayer>();
    }

    void OnEnable()
    {
        StartCoroutine(PlayVideo());
    }
    void OnDisable()
    {
        VideoPlayer.Stop();
    }
    private IEnumerator PlayVideo()
    {
		// Fetched again here because OnEnable runs before Start, so on the first enable the fields
		// set in Start would still be null.
		targetimage = GetComponent<RawImage>();
        VideoPlayer = GetComponent<VideoPlayer>();
        VideoPlayer.Prepare();
        while (VideoPlayer.isPrepared == false)
        {
            yield return null;
        }
        targetimage.texture = VideoPlayer.texture;
        VideoPlayer.isLooping = true;
        VideoPlayer.Play();
    }
}
