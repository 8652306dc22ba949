using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System;
using Sirenix.OdinInspector;
using Evlemex.OccupyMars.Sounds;
using Evlemex.OccupyMars.Audio;
using Mirror;

namespace Evlemex.OccupyMars.UI
{
    /// <summary>
    /// Panel for building, naming, switching and deleting playlists of imported clips. Saved
    /// playlists live in SoundManager.Instance.PlaylistClips at index containerId. One unsaved,
    /// still-empty playlist may sit after them at containerId == PlaylistClips.Count.
    /// </summary>
    public class RadioPanel : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup contentCanvas;
        [SerializeField]
        private NAudioImporter audioImport;
        [SerializeField]
        private TMP_InputField playlistNameContainer;
        [SerializeField]
        private RadioPanelNavigation radioPanelNavigation;
        [SerializeField]
        private Transform playlistCounter;
        [SerializeField]
        private Transform counterTemplate;
        [SerializeField]
        private Sprite activePlaylist;
        [SerializeField]
        private Sprite inActivePlaylist;
        /// <summary>
        /// Upper bound on playlists and dots; containerId never goes past playlistNumber - 1.
        /// </summary>
        [SerializeField]
        [MinAttribute(1)]
        private int playlistNumber;
        [SerializeField]
        private Transform playlistButtonTempContainer;
        [SerializeField]
        private AudioButtonTemplate audioButtonTemplate;
        [SerializeField]
        private AudioButtonTemplate playlistButtonTemplate;
        [SerializeField]
        private Image playButtonImage;
        [SerializeField]
        private Sprite playMusicSprite;
        [SerializeField]
        private Sprite pauseMusicSprite;
        [SerializeField]
        private KeyTranslation defaultPlaylistName;

        /// <summary>
        /// Kept parallel with playlistButtons: index i in both lists refers to the same imported
        /// clip.
        /// </summary>
        private List<AudioButtonTemplate> audioButtons = new List<AudioButtonTemplate>();
        private List<AudioButtonTemplate> playlistButtons = new List<AudioButtonTemplate>();

        private List<AudioClip> playlist = new List<AudioClip>();
        private PlaylistsContainer container = new PlaylistsContainer();
        private int containerId = 0;
        /// <summary>
        /// Number of visible dots. It starts at 1 for the first playlist's dot, which is never
        /// removed.
        /// </summary>
        private int dotCounter = 1;
        private string playlistName = "";
        /// <summary>
        /// While true, RestoreSavedPlaylist also rebuilds one dot per saved playlist. SetContent
        /// clears it after the first open.
        /// </summary>
        private bool firstOpen = true;
        [SerializeField]
        public RadioTrigger radioPrefab;
        public bool isMusicOn;

        public List<AudioButtonTemplate> AudioButtons { get => audioButtons;}
        public List<AudioButtonTemplate> PlaylistButtons { get => playlistButtons; }
        public int ContainerId { get => containerId; }

        #region Music Content Setting Methods
        public void Awake()
        {
            DisableContent();
            if (audioImport.finishedLoading) {
                SetPlayerClips();
            }
        }
        private void OnEnable()
        {
            // Both Awake and OnEnable may call this, but the button count guard stops buttons
            // being built twice.
            audioImport.Triggered += SetPlayerClips; //player can import songs while doing other stuff
            
            SetPlayerClips();
        }
        private void OnDisable()
        {
            audioImport.Triggered -= SetPlayerClips;
        }
        public void SetContent()
        {
            contentCanvas.alpha = 1.0f;
            contentCanvas.blocksRaycasts = true;
            contentCanvas.interactable = true;

            if (SoundManager.Instance.radioPlaying && SoundManager.Instance.CurrentActiveRadio == this)
            {
                if (SoundManager.Instance.CurrentPlaylistId == containerId)
                {
                    playlistNameContainer.textComponent.color = Color.red;
                }
                else
                {
                    playlistNameContainer.textComponent.color = Color.white;
                }
            }
            else
            {
                playlistNameContainer.textComponent.color = Color.white;
            }

            if (firstOpen)
            {
                RestoreSavedPlaylist();                
            }

            firstOpen = false;
            SetToCurrentPlaylist();
            if (radioPrefab != null)
            {
                if (!radioPrefab.IsPlayerInThisRadioRange)
                {
                    turnOffMusic();
                }
            }
        }

        //chage current playlist to playlist with id SoundManager.Instance.CurrentPlaylistId
        public void SetToCurrentPlaylist()
        {
            // Save must run before containerId changes, since SavePlaylist writes to the entry at
            // the current id.
            SavePlaylist();
            DisablePlaylistDot(containerId);
            containerId = SoundManager.Instance.CurrentPlaylistId;
            EnablePlaylistDot(containerId);
            ResetPlaylist();
            RestoreSavedPlaylist();

            UpdateRadioPanelNavigations();
            CheckIfPlaylistIsPlaying();
        }

        public void DisableContent()
        {
            // Ending the edit here gives the touchscreen back when the panel hides.
            EndEditingName();
            contentCanvas.alpha = 0;
            contentCanvas.blocksRaycasts = false;
            contentCanvas.interactable = false;
        }

        private void SetPlayerClips()
        {
            // Buttons are built only once. Clips imported after the first non-empty import get no
            // buttons.
            if (audioButtons.Count != 0)
            {//if we had already done it, we will not do it again
                return;
            }
            List<AudioClip> tempClip = new List<AudioClip>();
            tempClip = audioImport.playerAudio;
            if (tempClip.Count == 0)
            {//if player has no imported songs, we have no songs to seet
                return;
            }
            for (int i = 0; i < tempClip.Count; i++)
            {
                // Copy of the loop variable for the listeners. Capturing i would give every button
                // tempClip.Count at click time, which is out of range.
                int tempi = i;
                AudioButtonTemplate auBtn = Instantiate(audioButtonTemplate, audioButtonTemplate.transform.parent);
                auBtn.gameObject.SetActive(true);
                auBtn.button.onClick.AddListener(() => CheckPlaylist(tempi));
                auBtn.SetButtonText(tempClip[i].name);
                auBtn.Clip = tempClip[i];
                auBtn.button.SetNavigationMode(Navigation.Mode.Explicit);
                audioButtons.Add(auBtn);

                // The twin button waits hidden in the temp container until its clip is added to
                // the playlist.
                auBtn = Instantiate(playlistButtonTemplate, playlistButtonTempContainer.transform);
                auBtn.gameObject.SetActive(false);
                auBtn.button.onClick.AddListener(() => CheckPlaylist(tempi));
                auBtn.SetButtonText(tempClip[i].name);
                auBtn.Clip = tempClip[i];
                auBtn.button.SetNavigationMode(Navigation.Mode.Explicit);
                playlistButtons.Add(auBtn);
            }
            radioPanelNavigation.SetNavigationAudioButtons();
            radioPanelNavigation.SetNavigationPlaylistButtons();
        }

        private void CheckPlaylist(int index)
        {
            AudioButtonTemplate audioButtonCall = audioButtons[index];
            AudioButtonTemplate playlistButtonCall = playlistButtons[index];

            if (!audioButtons[index].InPlaylist)
            {//we are trying to add 
                playlist.Add(audioButtonCall.Clip);
                audioButtonCall.InPlaylist = true;
                playlistButtonCall.InPlaylist = true;
                playlistButtonCall.transform.SetParent(playlistButtonTemplate.transform.parent);
                playlistButtonCall.gameObject.SetActive(true);
                audioButtonCall.gameObject.SetActive(false);
                radioPanelNavigation.SetSelectedGameObject(playlistButtonCall.gameObject);
            }
            else
            {
                // Position is read before Remove, which shifts later tracks down.
                int trackNr = playlist.IndexOf(audioButtonCall.Clip);
                playlist.Remove(audioButtonCall.Clip);
                MonoSingleton<GameEvents>.Instance.CallOnClipDelete(containerId, trackNr);
                audioButtonCall.InPlaylist = false;
                playlistButtonCall.InPlaylist = false;
                playlistButtonCall.transform.SetParent(playlistButtonTempContainer.transform);
                playlistButtonCall.gameObject.SetActive(false);
                audioButtonCall.gameObject.SetActive(true);
                radioPanelNavigation.SetSelectedGameObject(audioButtonCall.gameObject);
            }

            // containerId + 2 == dotCounter means one dot sits beyond this one. For example, id 0
            // with 2 dots: emptying playlist 0 drops the trailing dot. Otherwise AddPlaylistDot
            // applies its own limits.
            if (playlist.Count == 0 && containerId + 2 == dotCounter)
            {//if user removed the only song in playlist, we want to remove the empty playlist too
                DeletePlaylistDot();
            }
            else
            {
                AddPlaylistDot();
            }

            radioPanelNavigation.SetNavigationAudioButtons();
            radioPanelNavigation.SetNavigationPlaylistButtons();

            // Keeps the radio aimed at whichever playlist is being edited.
            radioPrefab.PlaylistId = containerId;
        }

        private void ResetPlaylist()
        {//function to call when deleting a playlist, loses all info about this playlist. You just reset playlist to it's default state
            //you always need to save other playlists befor you touch this one
            playlist.Clear();
            playlistName = "";
            for (int i = 0; i < audioButtons.Count; i++)
            {
                if (audioButtons[i].InPlaylist)
                {

                    audioButtons[i].InPlaylist = false;
                    playlistButtons[i].InPlaylist = false;
                    audioButtons[i].gameObject.SetActive(true);
                    playlistButtons[i].gameObject.SetActive(false);
                    playlistButtons[i].transform.SetParent(playlistButtonTempContainer.transform);
                }
            }
            playlistNameContainer.textComponent.color = Color.white;
            playlistNameContainer.text = Language.Get(defaultPlaylistName);
            // container may be the very object stored in PlaylistClips. Replacing it keeps edits
            // to the next playlist out of that entry.
            container = new PlaylistsContainer();

        }

        private void RestoreSavedPlaylist()
        {
            if (firstOpen)
            {
                playlistNameContainer.text = Language.Get(defaultPlaylistName);
                if (SoundManager.Instance.PlaylistClips.Count != 0)
                {
                    RestoreDotsAfterSave(SoundManager.Instance.PlaylistClips.Count);
                }
            }
            // An id equal to the saved count is the trailing unsaved playlist.
            if (containerId == SoundManager.Instance.PlaylistClips.Count)
            {//this playlist is new so no need for loading it
                return;
            }
            container = SoundManager.Instance.PlaylistClips[containerId];
            foreach (AudioClip audioClip in container.playlist)
            {
                for (int i = 0; i < audioButtons.Count; i++)
                {
                    // Matching is by clip name. Skipping buttons already in the playlist lets
                    // repeated names fill separate buttons. A saved clip with no button by that
                    // name is dropped.
                    if (!audioButtons[i].InPlaylist && audioButtons[i].Clip.name == audioClip.name)
                    {
                        playlist.Add(audioButtons[i].Clip);
                        audioButtons[i].InPlaylist = true;
                        playlistButtons[i].InPlaylist = true;
                        playlistButtons[i].transform.SetParent(playlistButtonTemplate.transform.parent);
                        audioButtons[i].gameObject.SetActive(false);
                        playlistButtons[i].gameObject.SetActive(true);
                        break;
                    }
                }
            }
            playlistNameContainer.text = container.playlistName;
            if (SoundManager.Instance.radioPlaying && SoundManager.Instance.CurrentPlaylistId == containerId)
            {//and our playlist is playing and it is the only one with red name
                playlistNameContainer.textComponent.color = Color.red;
            }

            playlistName = container.playlistName;
            radioPanelNavigation.SetNavigationAudioButtons();
            radioPanelNavigation.SetNavigationPlaylistButtons();
        }

        public void SetFirstPlaylist()
        {
            DisablePlaylistDot(containerId);
            isMusicOn = false;
            containerId = 0;
            radioPrefab.PlaylistId = containerId;
            EnablePlaylistDot(containerId);
            ResetPlaylist();
            RestoreSavedPlaylist();
            radioPanelNavigation.SetNavigationAudioButtons();
            radioPanelNavigation.SetNavigationPlaylistButtons();
            radioPanelNavigation.SetSelectionAudioButton();
            UpdatePlaylistDecors(isMusicOn);
        }

        /// <summary>
        /// Function for deleting playlist, to use for triggering from button press or other code when things change like playlist is empty after removing song
        /// </summary>
        /// <param name="deleteDoot">if false, we want to destroy playlist without deleting the dot</param>
        /// <param name="button">if we are deleting from button, it will happen even with just 1 playlist</param>
        private void DeletePlaylist(bool deleteDoot = true, bool button = false)
        {
            // The button does nothing on an empty playlist.
            if (button && playlist.Count == 0)
            {
                return;
            }
            if (SoundManager.Instance.PlaylistClips.Count != containerId)
            {//if our playlist is saved we want to delete it from memory
                // RemoveAt shifts every later saved playlist down one id. The event passes the
                // removed id so listeners can do the same.
                SoundManager.Instance.PlaylistClips.RemoveAt(containerId);
                MonoSingleton<GameEvents>.Instance.CallOnPlaylistDelete(containerId);
            }
            else if (button)
            {//we are deleting new playlist from the button, we want to delete clips from playlist
             //and reset new playlist, but nevr remove it, as it is always in the game, but without songs
                ResetPlaylist();
                // The dot at the last allowed slot is kept.
                if(containerId != playlistNumber-1)
                {
                    DeletePlaylistDot();
                }
                return;
            }

            // No saved playlists remain, so the panel drops back to the single first dot.
            if(SoundManager.Instance.PlaylistClips.Count == 0)
            {
                ResetPlaylist();
                DeletePlaylistDot();
                container = new PlaylistsContainer();
                return;
            }
            DisablePlaylistDot(containerId);
            if (deleteDoot)
            {//if we delete playlist with empty clips we dont want to remove dot. It only resets this playlist
                DeletePlaylistDot();
            }
            // After deleting, the panel moves to the previous id. Deleting id 0 stays on 0, which
            // now holds what was id 1.
            containerId--;
            if (containerId == -1 && SoundManager.Instance.PlaylistClips.Count != 0)
            {
                containerId = 0;
            }
            EnablePlaylistDot(containerId);
            container = new PlaylistsContainer();
            // A dot is re-added when a slot frees up under the cap or when this was the empty
            // trailing playlist.
            if (SoundManager.Instance.PlaylistClips.Count + 1 == playlistNumber || playlist.Count == 0)
            {
                AddPlaylistDot();
            }

            ResetPlaylist();
            RestoreSavedPlaylist();
            radioPanelNavigation.SetSelectionAudioButton();
            radioPrefab.PlaylistId = containerId;
        }

        //save playlist in memory so that we can change playlists without losing current one
        public void SavePlaylist()
        {
            if(playlist.Count == 0)
            {
                // An empty playlist is never saved. If it is the last dot it is reset but its dot
                // stays; otherwise it is deleted with its dot.
                if(containerId +1 == dotCounter)
                {//empty playlist we dont want to delete 
                    DeletePlaylist(false);
                    return;
                }
                else
                {
                    DeletePlaylist();
                    return;
                }
            }
            container.playlist = new List<AudioClip>(playlist);
            playlistName = playlistNameContainer.text;
            // A blank name is saved as the localized default.
            if(playlistName == "")
            {
                playlistName = Language.Get(defaultPlaylistName);
            }
            container.playlistName = playlistName;

            // Known ids are updated in place. Append puts the entry at the right index only when
            // containerId equals the saved count.
            if (SoundManager.Instance.PlaylistClips.Count > containerId)
            {
                SoundManager.Instance.PlaylistClips[containerId].playlist = container.playlist;
                SoundManager.Instance.PlaylistClips[containerId].playlistName = container.playlistName;
            }
            else
            {
                SoundManager.Instance.PlaylistClips.Add(container);
            }
        }
        #endregion

        #region Playlist Dots Setting Methods
        private void AddPlaylistDot()
        {
            // Adds a dot only while under playlistNumber, and only from the last visible dot
            // unless one slot below the cap is saved. It never allows more than saved + 1 dots.
            if (dotCounter == playlistNumber) 
            {//we want to have at most playlistNumber dots
                return;
            }
            // playlistCounter.childCount - 1 is the dot count, because child 0 is not a dot.
            if(containerId + 1 != playlistCounter.childCount-1)
            {/*and we want dot adding when we are at last visible dot*/
                if(SoundManager.Instance.PlaylistClips.Count + 1 != playlistNumber)
                {
                    return;
                }
            }
            if(dotCounter > SoundManager.Instance.PlaylistClips.Count+1)
            {//we want to have only saved dots that have playlists in them and 1 that has a playlist without song
                return;
            }
            //otherwise we can add the dot
            Instantiate(counterTemplate, playlistCounter).gameObject.SetActive(true);
            dotCounter++;
        }

        private void DeletePlaylistDot()
        {
            if (dotCounter == 1)
            {//bacause we dont want to remove the counter for first playlist
                return;
            }
            //othervise we can remove
            Destroy(playlistCounter.GetChild(playlistCounter.childCount-1).gameObject);
            dotCounter--;
        }

        private void EnablePlaylistDot(int dotId)
        {//dot id is basicaly the same as containerId
            // Dot for playlist n is child n + 1.
            playlistCounter.GetChild(dotId + 1).GetComponent<Image>().sprite = activePlaylist;
        }
        private void DisablePlaylistDot(int dotId)
        {//dot id is basicaly the same as containerId
            playlistCounter.GetChild(dotId + 1).GetComponent<Image>().sprite = inActivePlaylist;
        }

        private void RestoreDotsAfterSave(int numberOfDots)
        {
            for (int i = 0; i < numberOfDots; i++)
            {
                Instantiate(counterTemplate, playlistCounter).gameObject.SetActive(true);
                dotCounter++;
            }
        }
        #endregion

        #region Music Play Methods
        public void PlayMusicFromRadio()
        {
            // Nothing is saved yet, so the current playlist is stored first to give the radio an
            // entry at PlaylistId.
            if(SoundManager.Instance.PlaylistClips.Count == 0){
                if(playlist.Count != 0)
                {
                    SavePlaylist();
                }
                else
                {
                    return;
                }
            }
            if(playlist.Count == 0)
            {
                return;
            }
            
            // Toggles play and stop.
            isMusicOn = !isMusicOn;
            radioPrefab.PlaylistId = containerId;
            if(playlist.Count != 0)
            {
                SavePlaylist();
            }
            radioPrefab.PlayRadio(isMusicOn);
            UpdatePlaylistDecors(isMusicOn);
        }
        public void turnOffMusic() 
        {
            // Set to true so the toggle in PlayMusicFromRadio turns the music off.
            isMusicOn = true;
            PlayMusicFromRadio();
        }

        //is applying proper sound manager isMusicPaused variable, it is proper to not pausing music when we move around radio station on radio panel
        public void onPanelExitPausel(){
            // Music is paused exactly when it is not on.
            radioPrefab.IsMusicPaused = !isMusicOn; 
        }

        public void UpdatePlaylistDecors(bool isMusicOn)
        {
            if (isMusicOn)
            {
                playButtonImage.sprite = pauseMusicSprite;
                playlistNameContainer.textComponent.color = Color.red;
            }
            else
            {
                playButtonImage.sprite = playMusicSprite;
                playlistNameContainer.textComponent.color = Color.white;
            }
        }
        #endregion

        #region Arrows Methods
        public void DeletePlaylistButton()
        {
            // Refuses while this playlist is the one playing on this radio.
            if(SoundManager.Instance.CurrentPlaylistId == containerId && SoundManager.Instance.CurrentActiveRadio == radioPrefab && SoundManager.Instance.radioPlaying)
            {
                return;
            }
            DeletePlaylist(button: true);
            UpdateRadioPanelNavigations();
            CheckIfPlaylistIsPlaying();
        }

        public void RightPlaylist()
        {
            // Ids run from 0 to playlistNumber - 1.
            if(containerId + 1 == playlistNumber)
            {//containnerId counts from 0
                return;
            }
            // Blocking this means an unsaved empty playlist can only ever be the last one.
            if(playlist.Count == 0)
            {//we dont want to create another empty playlist if current is empty
                return;
            }
            SavePlaylist();
            DisablePlaylistDot(containerId);
            containerId++;
            EnablePlaylistDot(containerId);
            ResetPlaylist();
            RestoreSavedPlaylist();
            UpdateRadioPanelNavigations();
            CheckIfPlaylistIsPlaying();
        }

        public void LeftPlaylist()
        {
            if(containerId-1 < 0)
            {//if we go bellow 0 - can't do that
                return;
            }
            if(playlist.Count == 0 && containerId+1 == dotCounter)
            {//if we want to move left from 'always there' new playlist
                // DeletePlaylist already moves to the previous id, so there is nothing more to do
                // here.
                DeletePlaylist(deleteDoot: false);
                return;
            }
            else if(playlist.Count == 0)
            {//if we are in the middle - we need to remove that file with no playlist
                DeletePlaylist();
                return;
            }
            else
            {
                SavePlaylist();
            }
            //we don't want to save empty playlist, and this won't happen
            DisablePlaylistDot(containerId);
            containerId--;
            EnablePlaylistDot(containerId);
            ResetPlaylist();
            RestoreSavedPlaylist();
            UpdateRadioPanelNavigations();
            CheckIfPlaylistIsPlaying();
        }
        #endregion

        #region  RadioPanel Methods
        public void UpdateRadioPanelNavigations()
        {
            radioPanelNavigation.SetNavigationAudioButtons();
            radioPanelNavigation.SetNavigationPlaylistButtons();
            radioPanelNavigation.SetSelectionAudioButton();
        }

        public void CheckIfPlaylistIsPlaying()
        {
            if (SoundManager.Instance.CurrentPlaylistId == containerId && SoundManager.Instance.CurrentActiveRadio == radioPrefab && SoundManager.Instance.radioPlaying)
            {
                isMusicOn = true;
                UpdatePlaylistDecors(true);
            }
            else
            {
                isMusicOn = false;
                UpdatePlaylistDecors(false);
            }

            // Also points the radio at the shown playlist, whether or not it is playing.
            radioPrefab.PlaylistId = containerId;
        }

        public void StartEditingName() {
            // Touchscreen changes are blocked while the name is typed.
            TouchscreenCanChange(false);
            playlistNameContainer.enabled = true;
            playlistNameContainer.ActivateInputField();
        }

        public void EndEditingName() {
            TouchscreenCanChange(true);
            playlistNameContainer.DeactivateInputField();
            playlistNameContainer.enabled = false;
        }
        public void TouchscreenCanChange(bool canChange) {
            MonoSingleton<PlayerTouchscreen>.Instance.canChange = canChange;
        }
        #endregion
    }
}
