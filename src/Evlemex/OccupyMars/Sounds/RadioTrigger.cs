/*
 * Interactable radio building piece that plays a chosen playlist through the shared SoundManager
 * while the player is inside its sphere. The SoundManager holds a single current active radio.
 * Entering range, through the trigger or the per-frame distance check in Update, calls
 * PlayRadio(true), which claims the shared flags and loops the playlist. Leaving range saves the
 * clip index and playback time, then returns music to the background loop. Interacting opens the
 * touchscreen radio panel. Deletion events shift the stored playlist and clip indices so they keep
 * pointing at the same entries. Range, pause and playlist state are saved and reloaded per
 * building ID.
 */
namespace Evlemex.OccupyMars.Sounds
{
	using Evlemex.OccupyMars.UI;
	using Evlemex.OccupyMars.UI.Notification;
	using System;
	using System.Collections;
	using Evlemex.OccupyMars.Utils.Keys;
	using UltimateSurvival;
	using UltimateSurvival.Building;
	using static UltimateSurvival.GUISystem.MessageForPlayer;
	using UltimateSurvivalMod;
	using UnityEngine;

	public class RadioTrigger : InteractableObject
	{
		[SerializeField]
		private BuildingPiece buildingPiece;

		[SerializeField]
		private SphereCollider radioTrigger;

		[SerializeField]
		private AudioSource radioSource;

		[SerializeField]
		[Range(0f, 1f)]
		private float outsideVolume;

		[SerializeField]
		[Range(0f, 1f)]
		private float insideVolume;

		[SerializeField]
		private int playlistId;

		[SerializeField]
		private KeyTranslation onItem;

		[SerializeField]
		private KeyTranslation radioInactive;

		[SerializeField]
		private KeyTranslation otherRadioPlaying;

		[SerializeField]
		private KeyTranslation playlistMessage;

		[SerializeField]
		private KeyTranslation pausedRadio;

		[SerializeField]
		private string playerTag;

		[SerializeField]
		private CrossairType crossairType;

		/// <summary>
		/// True when this radio has claimed playback for the player. Update clears it when another
		/// radio is already playing, so it can read false even with the player inside the sphere.
		/// </summary>
		[SerializeField]
		private bool isPlayerInThisRadioRange;

		[SerializeField]
		private bool canInteract = true;

		/// <summary>
		/// Index of the clip to resume from. It is captured on exit and shifted by UpdateClips when
		/// earlier clips are deleted.
		/// </summary>
		private int currentClipId;

		/// <summary>
		/// Playback time in seconds, taken from the audio source on exit. It is reset to 0 when the
		/// current clip or playlist is removed.
		/// </summary>
		private float musicSavedMoment;

		[SerializeField]
		private bool isMusicPaused = true;

		/// <summary>
		/// Set by LoadRadio so that Update resumes playback once the player is in range and the
		/// SoundManager playlists are initialized.
		/// </summary>
		private bool playAfterLoad;

		/// <summary>
		/// Shared touchscreen panel, fetched in OnEnable. Its radioPrefab field marks which radio
		/// the panel is showing.
		/// </summary>
		private RadioPanel radioPanel;

		/// <summary>
		/// This is the collider's local center. Update measures distance from the transform
		/// position instead.
		/// </summary>
		public Vector3 SpherePosition
		{
			get
			{
				return radioTrigger.center;
			}

			set
			{
				radioTrigger.center = value;
			}
		}

		public float SphereRadius
		{
			get
			{
				return radioTrigger.radius;
			}

			set
			{
				radioTrigger.radius = value;
			}
		}

		public int PlaylistId
		{
			get
			{
				return playlistId;
			}

			set
			{
				playlistId = value;
			}
		}

		public float MusicSavedMoment
		{
			get
			{
				return musicSavedMoment;
			}

			set
			{
				musicSavedMoment = value;
			}
		}

		public bool IsPlayerInThisRadioRange
		{
			get
			{
				return isPlayerInThisRadioRange;
			}

			set
			{
				isPlayerInThisRadioRange = value;
			}
		}

		public bool IsMusicPaused
		{
			get
			{
				return isMusicPaused;
			}

			set
			{
				isMusicPaused = value;
			}
		}

		public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
		{
			if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
			{
				return;
			}

			// The base call always receives true, while the prompt toggle uses the caller's flag.
			base.OnRaycastStart(player, true);
			// The crossair type is cast to an index into the crossair message list.
			GameController.Crossair.listOfMessages[(int)crossairType].Toggle(true, allowInteraction);
			GameController.Crossair.listOfMessages[(int)crossairType].SetText(Language.Get(onItem));
		}

		public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
		{
			if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
			{
				return;
			}

			base.OnRaycastUpdate(player, allowInteraction);
			GameController.Crossair.listOfMessages[(int)crossairType].Toggle(true, allowInteraction);
		}

		public override void OnRaycastEnd(PlayerEventHandler player)
		{
			base.OnRaycastEnd(player);
			GameController.Crossair.listOfMessages[(int)crossairType].Toggle(false, false);
			GameController.Crossair.listOfMessages[(int)crossairType].SetText(string.Empty);
		}

		public override void OnInteract(PlayerEventHandler player)
		{
			if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
			{
				return;
			}

			// If this radio has not claimed playback, the player gets a notice instead of the
			// panel.
			if (!isPlayerInThisRadioRange)
			{
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(otherRadioPlaying), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
				return;
			}

			OpenRadioPanel();
		}

		private void OnEnable()
		{
			// These subscriptions are mirrored in OnDisable. The panel reference is taken again on
			// each enable.
			GameControllerSecond.OnPlayerStateChange += ChangeRadioVolume;
			MonoSingleton<GameEvents>.Instance.OnPlaylistDelete += UpdatePlaylist;
			MonoSingleton<GameEvents>.Instance.OnClipDelete += UpdateClips;
			DataManager.OnSaveData += SaveRadio;
			DataManager.OnLoadDataAfter2xBuildings += LoadRadio;
			radioPanel = MonoSingleton<Touchscreen>.Instance.RadioPanel;
		}

		private void OnDisable()
		{
			GameControllerSecond.OnPlayerStateChange -= ChangeRadioVolume;
			MonoSingleton<GameEvents>.Instance.OnPlaylistDelete -= UpdatePlaylist;
			MonoSingleton<GameEvents>.Instance.OnClipDelete -= UpdateClips;
			DataManager.OnSaveData -= SaveRadio;
			DataManager.OnLoadDataAfter2xBuildings -= LoadRadio;
		}

		private void OnDestroy()
		{
			// A radio destroyed while it owns unpaused playback returns music to the background
			// loop.
			if (isPlayerInThisRadioRange && !isMusicPaused)
			{
				PlayRadio(false);
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.CompareTag(playerTag))
			{
				// If any radio, including this one, already has playback, the trigger does nothing
				// and Update decides ownership.
				if (MonoSingleton<SoundManager>.Instance.radioPlaying)
				{
					return;
				}

				isPlayerInThisRadioRange = true;
				if (!isMusicPaused)
				{
					PlayRadio(true);
				}
			}
		}

		private void Update()
		{
			// Squared distances avoid a square root. Example: with radius 5, a player 4 away gives
			// 16 < 25, so the player is in range.
			if ((GameController.LocalPlayer.transform.position - transform.position).sqrMagnitude < SphereRadius * SphereRadius)
			{
				if (!MonoSingleton<SoundManager>.Instance.PlaylistInitialized)
				{
					return;
				}

				// Resuming after a load runs before the ownership test. PlayRadio makes this radio
				// CurrentActiveRadio, so the test below then passes.
				if (playAfterLoad)
				{
					PlayRadio(true);
					playAfterLoad = false;
				}

				// Another radio owns playback, so this one steps aside even with the player in
				// range.
				if (MonoSingleton<SoundManager>.Instance.radioPlaying && MonoSingleton<SoundManager>.Instance.CurrentActiveRadio != this)
				{
					isPlayerInThisRadioRange = false;
					return;
				}

				// Only the first in-range frame after losing the claim goes on to take it.
				if (isPlayerInThisRadioRange)
				{
					return;
				}

				isPlayerInThisRadioRange = true;
				if (!isMusicPaused && MonoSingleton<SoundManager>.Instance.radioCorutine == null)
				{
					PlayRadio(true);
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			// A radio that never claimed the player ignores the exit, so leaving a second radio's
			// sphere cannot stop the one that is playing.
			if (!isPlayerInThisRadioRange)
			{
				return;
			}

			if (other.CompareTag(playerTag))
			{
				isPlayerInThisRadioRange = false;
				if (!isMusicPaused)
				{
					// Position is kept only while unpaused, so a paused radio keeps the values
					// stored earlier.
					currentClipId = MonoSingleton<SoundManager>.Instance.CurrentClipID;
					musicSavedMoment = radioSource.time;
				}

				if (MonoSingleton<SoundManager>.Instance.radioPlaying)
				{
					PlayRadio(false);
				}
			}
		}

		public void PlayRadio(bool play)
		{
			if (MonoSingleton<SoundManager>.Instance.CurrentActiveRadio == this)
			{
				if (play && radioPanel.ContainerId == MonoSingleton<SoundManager>.Instance.CurrentPlaylistId && radioPanel.ContainerId != PlaylistId)
				{
					return;
				}
			}

			// While a SoundManager radio coroutine runs, the request is deferred.
			// WaitForAudioChange retries it once that field is cleared.
			if (MonoSingleton<SoundManager>.Instance.radioCorutine != null)
			{
				StartCoroutine(WaitForAudioChange(play));
				return;
			}

			// Stopping all SoundManager coroutines cancels any music change still running there
			// before the switch.
			MonoSingleton<SoundManager>.Instance.StopAllCoroutines();
			// With no playlists, a play request falls through to the stop branch.
			if (play && MonoSingleton<SoundManager>.Instance.PlaylistClips.Count != 0)
			{
				if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside)
				{
					radioSource.volume = outsideVolume;
				}
				else
				{
					radioSource.volume = insideVolume;
				}

				// These flags make this radio the owner that Update, OnTriggerEnter and other
				// radios check.
				MonoSingleton<SoundManager>.Instance.CurrentActiveRadio = this;
				MonoSingleton<SoundManager>.Instance.radioPlaying = true;
				MonoSingleton<SoundManager>.Instance.background = true;
				MonoSingleton<SoundManager>.Instance.StopMenuMusic();

				// playlistId indexes PlaylistClips directly, and playback starts at currentClipId.
				// The deletion handlers shift both so they stay valid after removals.
				MonoSingleton<SoundManager>.Instance.PlayLoop(radioSource, MonoSingleton<SoundManager>.Instance.PlaylistClips[playlistId].playlist, currentClipId);
				MonoSingleton<SoundManager>.Instance.CurrentPlaylistId = playlistId;
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(playlistMessage) + MonoSingleton<SoundManager>.Instance.PlaylistClips[playlistId].playlistName, Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
			}
			else
			{
				// The fade-out coroutine starts only on an active, enabled object. Otherwise only
				// the shared state is reset.
				if (isActiveAndEnabled)
				{
					StartCoroutine(StopMusic(0.5f));
				}

				MonoSingleton<SoundManager>.Instance.radioPlaying = false;
				MonoSingleton<SoundManager>.Instance.CurrentActiveRadio = null;
				// Music returns to the SoundManager background loop, starting from its first clip.
				MonoSingleton<SoundManager>.Instance.PlayLoop(MonoSingleton<SoundManager>.Instance.musicAudio, MonoSingleton<SoundManager>.Instance.backGroundLoop, 0);
			}
		}

		public void OpenRadioPanel()
		{
			// Interaction is disabled and the prompt cleared before the panel opens. Setting
			// radioPanel.radioPrefab tells the panel and UpdatePlaylist which radio is open.
			MonoSingleton<GameControllerSecond>.Instance.CanInteract = false;
			GameController.Crossair.listOfMessages[(int)crossairType].Toggle(false, false);
			GameController.Crossair.listOfMessages[(int)crossairType].SetText(string.Empty);
			
			// changeCamera is called only while the camera is in third person.
			if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
			{
				GameControllerSecond.cameraTypeToggler.changeCamera();
			}

			MonoSingleton<PlayerTouchscreen>.Instance.Show();
			radioPanel.radioPrefab = this;
			MonoSingleton<PlayerTouchscreen>.Instance.PipboyChangePanelGroup.EnableGroup("Radio");
		}

		/// <summary>
		/// Handles deletion of the playlist at index playlistID. The radio open in the panel and
		/// all other radios shift their indices by different rules.
		/// </summary>
		public void UpdatePlaylist(int playlistID)
		{
			if (this == radioPanel.radioPrefab)
			{
				UpdatePlaylistCurrentRadio(playlistID);
				return;
			}

			UpdatePlaylistOtherRadio(playlistID);
		}

		public void UpdatePlaylistCurrentRadio(int playlistID)
		{
			// The count is read after the deletion, so 0 means the last playlist was removed. All
			// indices are then reset, and playback stops if this radio holds the player.
			if (MonoSingleton<SoundManager>.Instance.PlaylistClips.Count == 0)
			{
				currentClipId = 0;
				playlistId = 0;
				MonoSingleton<SoundManager>.Instance.CurrentPlaylistId = 0;
				musicSavedMoment = 0;
				if (isPlayerInThisRadioRange)
				{
					PlayRadio(false);
				}

				return;
			}

			// Deleting this radio's own playlist moves it to the previous index, unpaused and from
			// its first clip. Example: on 2, deleting 2 gives 1, while index 0 stays 0.
			if (playlistId == playlistID)
			{
				currentClipId = 0;
				musicSavedMoment = 0;
				if (playlistID != 0)
				{
					playlistId = playlistId - 1;
				}

				IsMusicPaused = false;
			}
			else if (playlistId > playlistID)
			{
				playlistId = playlistId - 1;
			}

			// The shared current playlist id is lowered only while this radio plays and that id is
			// above the radio's new index.
			if (!isMusicPaused && MonoSingleton<SoundManager>.Instance.CurrentPlaylistId > playlistId)
			{
				MonoSingleton<SoundManager>.Instance.CurrentPlaylistId = MonoSingleton<SoundManager>.Instance.CurrentPlaylistId - 1;
			}

			if (playlistId == playlistID && this != radioPanel.radioPrefab)
			{
				IsMusicPaused = true;
			}
		}

		public void UpdatePlaylistOtherRadio(int playlistID)
		{
			// When a radio not open in the panel loses its playlist, it is paused, so the check
			// below returns.
			if (playlistId == playlistID)
			{
				IsMusicPaused = true;
			}

			// A paused radio keeps its stored index untouched.
			if (isMusicPaused)
			{
				return;
			}

			// A radio on an earlier playlist is unaffected by the deletion.
			if (playlistId < playlistID)
			{
				return;
			}

			// The last playlist was removed, so everything resets, as for the radio open in the
			// panel.
			if (MonoSingleton<SoundManager>.Instance.PlaylistClips.Count == 0)
			{
				currentClipId = 0;
				playlistId = 0;
				MonoSingleton<SoundManager>.Instance.CurrentPlaylistId = 0;
				musicSavedMoment = 0;
				if (isPlayerInThisRadioRange)
				{
					PlayRadio(false);
				}

				return;
			}

			if (playlistId == playlistID)
			{
				currentClipId = 0;
				musicSavedMoment = 0;
				if (playlistID != 0)
				{
					playlistId = playlistId - 1;
				}

				IsMusicPaused = false;
				return;
			}

			// A later playlist shifts down by one. Example: on 4, deleting 2 gives 3.
			playlistId = playlistId - 1;
		}

		/// <summary>
		/// Keeps currentClipId on the same clip after a deletion in this radio's playlist. Example:
		/// resuming at clip 3, deleting clip 1 gives 2. Deleting clip 3 restarts at clip 0 from
		/// time 0, and deleting clip 5 changes nothing.
		/// </summary>
		private void UpdateClips(int playlistID, int clipID)
		{
			if (playlistID != playlistId)
			{
				return;
			}

			if (clipID > currentClipId)
			{
				return;
			}

			if (clipID < currentClipId)
			{
				currentClipId -= 1;
			}
			else if (clipID == currentClipId)
			{
				currentClipId = 0;
				musicSavedMoment = 0;
			}
		}

		/// <summary>
		/// Each frame removes startVolume * unscaledDeltaTime * speed, so speed 0.5 fades out in
		/// about 2 seconds regardless of timeScale. Afterwards the volume is reset to 1, and
		/// PlayRadio sets it again on the next play.
		/// </summary>
		private IEnumerator StopMusic(float speed)
		{
			float tempVolume = radioSource.volume;
			while (radioSource.volume > 0f)
			{
				radioSource.volume -= tempVolume * Time.unscaledDeltaTime * speed;
				yield return null;
			}

			radioSource.Stop();
			radioSource.volume = 1f;
		}

		/// <summary>
		/// The step per frame is proportional to the starting volume. With speed 2 and a start of
		/// 1, lowering to 0.4 takes about 0.3 seconds. The loop stops on the first frame past the
		/// target.
		/// </summary>
		private IEnumerator FadeMusic(float targetVolume, float speed, bool lower = true)
		{
			float tempVolume = radioSource.volume;
			if (lower)
			{
				while (radioSource.volume > targetVolume)
				{
					radioSource.volume -= tempVolume * Time.unscaledDeltaTime * speed;
					yield return null;
				}
			}
			else
			{
				while (radioSource.volume < targetVolume)
				{
					radioSource.volume += tempVolume * Time.unscaledDeltaTime * speed;
					yield return null;
				}
			}
		}
		/// <summary>
		/// radioPlaying is set at once, so other radios see the pending state before PlayRadio is
		/// retried.
		/// </summary>
		private IEnumerator WaitForAudioChange(bool play)
		{
			MonoSingleton<SoundManager>.Instance.radioPlaying = play;
			yield return new WaitUntil(() => MonoSingleton<SoundManager>.Instance.radioCorutine == null);
			PlayRadio(play);
		}


		/// <summary>
		/// Runs when the player state changes. Fading toward outsideVolume always lowers the
		/// volume, and fading toward insideVolume always raises it.
		/// </summary>
		private void ChangeRadioVolume()
		{
			if (MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside)
			{
				StartCoroutine(FadeMusic(outsideVolume, 2f));
			}
			else
			{
				StartCoroutine(FadeMusic(insideVolume, 2f, false));
			}
		}

		/// <summary>
		/// Three values are stored under keys ending in the building piece ID, so each radio
		/// restores its own state. Errors are logged, not rethrown.
		/// </summary>
		private void SaveRadio()
		{
			try
			{
				ES2.Save(isPlayerInThisRadioRange, "BuildingSpecificData?tag=radioActive" + buildingPiece.ID);
				ES2.Save(isMusicPaused, "BuildingSpecificData?tag=radioPaused" + buildingPiece.ID);
				ES2.Save(playlistId, "BuildingSpecificData?tag=lastPlaylistIndex" + buildingPiece.ID);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
		}

		private void LoadRadio()
		{
			try
			{
				// Each key is read only if it exists, so missing entries keep the current field
				// values.
				if (ES2.Exists("BuildingSpecificData?tag=radioActive" + buildingPiece.ID))
				{
					isPlayerInThisRadioRange = ES2.Load<bool>("BuildingSpecificData?tag=radioActive" + buildingPiece.ID);
				}

				if (ES2.Exists("BuildingSpecificData?tag=radioPaused" + buildingPiece.ID))
				{
					isMusicPaused = ES2.Load<bool>("BuildingSpecificData?tag=radioPaused" + buildingPiece.ID);
				}

				if (ES2.Exists("BuildingSpecificData?tag=lastPlaylistIndex" + buildingPiece.ID))
				{
					playlistId = ES2.Load<int>("BuildingSpecificData?tag=lastPlaylistIndex" + buildingPiece.ID);
				}

				// A radio saved as owning unpaused playback claims the SoundManager flags now.
				// playAfterLoad then defers the actual start to Update.
				if (!isMusicPaused && isPlayerInThisRadioRange)
				{
					MonoSingleton<SoundManager>.Instance.radioPlaying = true;
					MonoSingleton<SoundManager>.Instance.CurrentPlaylistId = playlistId;
					playAfterLoad = true;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
		}
	}
}
