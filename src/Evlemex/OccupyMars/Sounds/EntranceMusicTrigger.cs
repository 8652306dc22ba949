/*
 * Ties a cave entrance's enter and leave events to music. Entering asks the SoundManager to play
 * its music clips as priority music through the assigned player, and leaving tells that player its
 * music finished. The handlers are attached in Start and detached in OnDestroy.
 */
namespace Evlemex.OccupyMars.Sounds
{
	using Evlemex.OccupyMars.Terrain.Caves;
	using UltimateSurvival;
	using UnityEngine;

	public class EntranceMusicTrigger : MonoBehaviour
	{
		[SerializeField]
		private Entrance entrance;

		[SerializeField]
		private MusicPlayer musicPlayer;

		private void Start()
		{
			entrance.PlayerEntered += OnPlayerEntered;
			entrance.PlayerLeft += OnPlayerLeft;
		}

		private void OnDestroy()
		{
			entrance.PlayerEntered -= OnPlayerEntered;
			entrance.PlayerLeft -= OnPlayerLeft;
		}

		private void OnPlayerEntered()
		{
			MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(MonoSingleton<SoundManager>.Instance.musicAudio, MonoSingleton<SoundManager>.Instance.musicClips, musicPlayer);
		}

		private void OnPlayerLeft()
		{
			musicPlayer.MusicFinished();
		}
	}
}
