/*
 * Plays an intro video, then starts the tutorial, and fades the sound manager's music in or out.
 * PlayMovieWithExplosion shows the video objects, loads the explosion clip if needed and starts
 * PlayMovie. PlayMovie stops the music, waits for the player to be ready, plays the clip until it
 * ends, then starts the tutorial, hides the video and enables the cinema effect. Start caches the
 * music volume and clip length, which the fade coroutines and the music timer use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Video;
using UltimateSurvival;

public class IntroController : MonoBehaviour
{
	public VideoPlayer VP;

	public GameObject img;

	public AudioMixer _am;

	public GameObject cinemaEffect;

	public VideoClip videoWithExplosion;

	[Space(10f)]
	public bool PlayIntro;

	public bool PlayIntroMusic;

	private float startIntroMusicVolume;

	private float introTrackDuration;

	private float volumeSFX;

	private void Start()
	{
		startIntroMusicVolume = MonoSingleton<SoundManager>.Instance.musicAudio.volume;
		introTrackDuration = MonoSingleton<SoundManager>.Instance.musicAudio.clip.length;
		cinemaEffect.SetActive(value: false);
		PlayIntroMusic = true;
	}

	private void OnDestroy()
	{
		DataManager.OnStartButtonClick -= TryPlay;
	}

	[ContextMenu("Play Intro")]
	private void TryPlay()
	{
		// Unpauses the game if paused, so scaled time and coroutines waiting on WaitForSeconds
		// advance again.
		if (Time.timeScale == 0f)
		{
			Time.timeScale = 1f;
		}
		DataManager.OnStartButtonClick -= TryPlay;
		img.SetActive(value: true);
	}

	public void LoadMovieWithExplode()
	{
		VP.clip = videoWithExplosion;
		VP.Prepare();
	}

	[ContextMenu("Play movie with explosion")]
	public void PlayMovieWithExplosion()
	{
		Debug.Log("PlayMovieWithExplosion");
		base.gameObject.SetActive(value: true);
		// Skips re-assigning and re-preparing when the explosion clip is already set, for example
		// after LoadMovieWithExplode was called ahead of time.
		if (VP.clip != videoWithExplosion)
		{
			LoadMovieWithExplode();
		}
		VP.gameObject.SetActive(value: true);
		img.SetActive(value: true);
		PlayIntro = true;
		StartCoroutine(PlayMovie());
	}

	private IEnumerator PlayMovie()
	{
		if (PlayIntro)
		{
			MonoSingleton<SoundManager>.Instance.background = false;
			MonoSingleton<SoundManager>.Instance.musicAudio.Stop();
			// Polls once per second of scaled time, so playback can start up to a second after the
			// clip is ready.
			while (!VP.isPrepared)
			{
				yield return new WaitForSeconds(1f);
			}
			yield return null;
			VP.Play();
			StartCoroutine(WaitForSound());
			// Playback counts as finished as soon as isPlaying turns false.
			while (VP.isPlaying)
			{
				yield return null;
			}
			TutorialController.Instance.StartTutorial();
			yield return null;
			VP.gameObject.SetActive(value: false);
		}
		else
		{
			yield return null;
			TutorialController.Instance.StartTutorial();
			VP.gameObject.SetActive(value: false);
		}
		// Both branches deactivate the video object, so the cinema effect is enabled here.
		if (!VP.gameObject.activeSelf)
		{
			cinemaEffect.SetActive(value: true);
		}
	}

	private IEnumerator WaitForSound()
	{
		yield return new WaitForSeconds(introTrackDuration);
		PlayIntroMusic = false;
	}

	public void SetIntroMusicVolumeOn()
	{
		// A fade-in starts only when the music is not playing.
		if (!MonoSingleton<SoundManager>.Instance.musicAudio.isPlaying)
		{
			StartCoroutine(SoundFadeIn());
		}
	}

	public void SetIntroMusicVolumeOff()
	{
		StartCoroutine(SoundFadeOut());
	}

	private IEnumerator SoundFadeOut()
	{
		while (MonoSingleton<SoundManager>.Instance.musicAudio.volume > 0f)
		{
			// With a starting volume of 0.5, each frame removes 0.5 × deltaTime × 2, so the fade
			// takes about half a second.
			MonoSingleton<SoundManager>.Instance.musicAudio.volume -= startIntroMusicVolume * Time.deltaTime * 2f;
			yield return null;
		}
		MonoSingleton<SoundManager>.Instance._asOneShoot.Pause();
	}

	private IEnumerator SoundFadeIn()
	{
		// The fade-in runs until the volume reaches 1, not the cached starting volume.
		while (MonoSingleton<SoundManager>.Instance.musicAudio.volume < 1f)
		{
			MonoSingleton<SoundManager>.Instance.musicAudio.volume += startIntroMusicVolume * Time.deltaTime * 2f;
			yield return null;
		}
	}
}
