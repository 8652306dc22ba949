/*
 * Settings panel group for music and sound effect volume with a master mute toggle, acting on the
 * SoundManager singleton. Sliders run from 0 to 1, and ChangeMusicVolume and ChangeSfxValue write
 * them straight to the manager, while ChangeMute locks or restores them. RefreshUI rebuilds slider
 * positions from values loaded from the music mixer. SetDefaultSettings and
 * RememberPreviousSettings take a snapshot in the previous fields. SetPreviousSettings restores
 * that snapshot, and DidSettingsChange compares it with the UI. Saving and reading switch the save
 * file manager's culture and hand the thread's culture back afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading;
using System.Globalization;
using UltimateSurvival;
using UltimateSurvivalMod;
    
namespace Evlemex.OccupyMars.GameSettings
{
    public class Sounds : MonoBehaviour, ISettingsGroup
    {
        //Default Settings

        [Header("Default Settings")]
        [Range(0f, 1f)] [SerializeField] private float defaultMusicVolume;
        [Range(0f, 1f)] [SerializeField] private float defaultSFXVolume;
        /// <summary>
        /// When true, SetDefaultSettings turns the toggle on and zeroes both volumes, ignoring the
        /// two default volumes.
        /// </summary>
        [SerializeField] private bool defaultMute = false;

        //Private

        [Space] [Header("Previous Settings")]
        private float previousMusicVolume;
        /// <summary>
        /// Snapshot fields. SetDefaultSettings stores zero volumes when mute was on, while
        /// RememberPreviousSettings stores the manager's volumes as they are.
        /// </summary>
        private float previousSFXVolume;
        private bool previousMute;

        //UI Elements

        [Space] [Header("UI Elements")]
        [SerializeField] private Slider musicSlider;
        [Space] [Header("UI Elements")]
        [SerializeField] private Slider sfxSlider;
        [SerializeField] private Toggle muteToggle;
        private bool sliderMute;
        /// <summary>
        /// Set by SetMuteInStart so that the next ChangeMute forces the toggle on once.
        /// </summary>
        private bool startMute=false;

        public bool DidSettingsChange()
        {
            // Exact float comparison, so any slider move away from the snapshot value, however
            // small, counts as a change.
            return (previousMute != muteToggle.isOn ||
               previousMusicVolume != musicSlider.value ||
               previousSFXVolume != sfxSlider.value);
        }

        public void SetDefaultSettings()
        {
            //Remember previous settings to allow user to restore already saved settings.
            if (!muteToggle.isOn)
            {
                previousMute = muteToggle.isOn;
                previousMusicVolume = MonoSingleton<SoundManager>.Instance.MusicVolume;
                previousSFXVolume = MonoSingleton<SoundManager>.Instance.SFXVolume;
            }
            else
            {
                // With mute on, the snapshot stores zero volumes, and SetPreviousSettings also
                // writes zero for a muted snapshot.
                previousMute = muteToggle.isOn;
                previousMusicVolume = 0;
                previousSFXVolume = 0;
            }
          

            //Set the values, to their respectful variable.
            if (defaultMute)
            {
                muteToggle.isOn = defaultMute;
                MonoSingleton<SoundManager>.Instance.MusicVolume = 0;
                MonoSingleton<SoundManager>.Instance.SFXVolume = 0;
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.MusicVolume = defaultMusicVolume;
                MonoSingleton<SoundManager>.Instance.SFXVolume = defaultSFXVolume;
                // In Unity, assigning isOn fires the toggle's onValueChanged event, so its
                // listeners run here.
                muteToggle.isOn = defaultMute;
            }

            //Save settings to data file.
            SaveSettings();
        }

        public void SetPreviousSettings()
        {
            // Mirrors SetDefaultSettings: a muted snapshot zeroes both volumes, otherwise the
            // stored volumes come back, and then the result is saved.
            if (previousMute)
            {
                muteToggle.isOn = previousMute;
                MonoSingleton<SoundManager>.Instance.MusicVolume = 0;
                MonoSingleton<SoundManager>.Instance.SFXVolume = 0;
            }
            else
            {
                muteToggle.isOn = previousMute;
                MonoSingleton<SoundManager>.Instance.MusicVolume = +previousMusicVolume;
                MonoSingleton<SoundManager>.Instance.SFXVolume = previousSFXVolume;
            }
            //Save settings to data file.
            SaveSettings();
        }

        public void SaveSettings()
        {
            bool allowOldSavingFormat = ES2.Exists("SettingsData?tag=soundManagerCultureInvariant");
            // The thread culture is captured before the save manager switches to the invariant
            // culture, and it is handed back at the end.
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);

            // bool.ToString gives "False", so these three mute keys are always written as unmuted
            // here, whatever the toggle shows.
            SettingJsonLoader.Loader.SaveValue("masterMute", false.ToString());
            SettingJsonLoader.Loader.SaveValue("musicMute", false.ToString());
            SettingJsonLoader.Loader.SaveValue("SFXMute", false.ToString());
            MonoSingleton<SoundManager>.Instance.Save();

            // Writes the marker that SoundsSettings and ChangeMute check with ES2.Exists to decide
            // whether to read with the invariant culture.
            ES2.Save(true, "SettingsData?tag=soundManagerCultureInvariant");
            DataManager.Instance.SaveFileManager.SetCulture(oldCulture);
        }
        public void LoadSettings()
        {
            MonoSingleton<SoundManager>.Instance.Load();
        }

        public void RefreshUI()
        {
            // Sliders are filled first, then the toggle is set from MasterMute.
            SoundsSettings();
            muteToggle.isOn = MonoSingleton<SoundManager>.Instance.MasterMute;
        }

        public void ApplySettings()
        {
        }

        public Selectable GetFirstSelected()
        {
            //"musicSlider" as a first selected selectable object when creating settings panel.
            return musicSlider;
        }

        #region Methods
        //Method for changing sound with sliders
        private void SoundsSettings()
        {
            // Re-enables the sliders first, undoing the lock that ChangeMute applies while muted.
            sfxSlider.interactable = true;
            musicSlider.interactable = true;
            bool allowOldSavingFormat = ES2.Exists("SettingsData?tag=soundManagerCultureInvariant");
            CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Once the invariant marker exists, values are read with the invariant culture;
            // otherwise they are read with the current UI culture.
            DataManager.Instance.SaveFileManager.SetCulture(allowOldSavingFormat ? CultureInfo.InvariantCulture : CultureInfo.CurrentUICulture);

            if (!MonoSingleton<SoundManager>.Instance.MusicMute)
            {
                // Maps the loaded music value into slider range: (value + LowerMusicLimit) /
                // HigherMusicLimit.
                musicSlider.value = (MonoSingleton<SoundManager>.Instance.Load(MonoSingleton<SoundManager>.Instance.musicMixer, "Volume") +
                                    MonoSingleton<SoundManager>.Instance.LowerMusicLimit) /
                                    MonoSingleton<SoundManager>.Instance.HigherMusicLimit;

            }
            else
            {
                // A muted channel shows 0 on its slider and its volume is forced to 0.
                musicSlider.value = 0;
                MonoSingleton<SoundManager>.Instance.MusicVolume = 0f;
            }

            if (!MonoSingleton<SoundManager>.Instance.SfxMute)
            {
                // Fixed mapping for effects: a loaded value of -30 gives 0, -10 gives (-10+30)/40
                // = 0.5, and 10 gives 1.
                sfxSlider.value = (MonoSingleton<SoundManager>.Instance.Load(MonoSingleton<SoundManager>.Instance.musicMixer, "volumeSfx") +
                                30) / 40f;
            }
            else
            {
                sfxSlider.value = 0;
                MonoSingleton<SoundManager>.Instance.SFXVolume = 0f;
            }
            DataManager.Instance.SaveFileManager.SetCulture(oldCulture);
        }

        //sound - music slider
        public void ChangeMusicVolume()
        {
            // Values up to 0.02 count as silence. For example, 0.015 sets the volume to 0 and
            // mutes music, while 0.5 is passed straight through as the volume.
            if(musicSlider.value > 0.02f)
            {
                MonoSingleton<SoundManager>.Instance.MusicVolume = musicSlider.value;
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.MusicVolume = 0f;
                MonoSingleton<SoundManager>.Instance.MusicMute = true;
            }
        }

        //sound - SFX slider
        public void ChangeSfxValue()
        {
            // Same 0.02 cutoff as music, muting effects at or below it.
            if(sfxSlider.value > 0.02f)
            {
                MonoSingleton<SoundManager>.Instance.SFXVolume = sfxSlider.value;
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.SFXVolume = 0f;
                MonoSingleton<SoundManager>.Instance.SfxMute = true;
            }
        }

        /// <summary>
        /// Any nonzero slider turns the toggle off, and then MasterMute follows the toggle.
        /// </summary>
        private void CheckMute()
        {
            if (MonoSingleton<SoundManager>.Instance.MusicVolume == 0 && MonoSingleton<SoundManager>.Instance.SFXVolume == 0)
            {
                MonoSingleton<SoundManager>.Instance.MasterMute = MonoSingleton<SoundManager>.Instance.MasterMute;
            }
            if (musicSlider.value != 0 || sfxSlider.value != 0)
            {
                if (muteToggle.isOn)
                {
                    muteToggle.isOn = false;
                }
            }
            
            MonoSingleton<SoundManager>.Instance.MasterMute = muteToggle.isOn;
        }


        //sound -  mute toggle
        private void SetMuteInStart(bool _value)
        {
            // Records that mute was on at start so that ChangeMute forces the toggle on once more.
            startMute = _value;
            this.muteToggle.isOn = _value;
        }
        public void ChangeMute()
        {
            // Consumes the start flag: the first call after SetMuteInStart(true) treats the toggle
            // as on and clears the flag.
            if (startMute)
            {
                muteToggle.isOn = true;
                startMute = false;
            }
            if (muteToggle.isOn)
            {
                // Muting sets all three mute flags and locks the sliders so they cannot change the
                // volumes.
                MonoSingleton<SoundManager>.Instance.MasterMute = true;
                MonoSingleton<SoundManager>.Instance.MusicMute = true;
                MonoSingleton<SoundManager>.Instance.SfxMute = true;
                musicSlider.interactable = false;
                sfxSlider.interactable = false;
            }
            else
            {
                bool allowOldSavingFormat = ES2.Exists("SettingsData?tag=soundManagerCultureInvariant");
                CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
                DataManager.Instance.SaveFileManager.SetCulture(allowOldSavingFormat ? CultureInfo.InvariantCulture : CultureInfo.CurrentUICulture);

                MonoSingleton<SoundManager>.Instance.MasterMute = false;
                // Unmute runs before the vehicle check, so a player in a vehicle ends up with the
                // player mixer muted again.
                MonoSingleton<SoundManager>.Instance.UnMute(false);
                MutePlayerMixerWhenPlayerInVehicle();

                // Only channels whose slider is not 0 get their volume rebuilt from the mixer and
                // are unmuted, so a zero slider keeps its channel muted.
                if (musicSlider.value != 0)
                {
                    MonoSingleton<SoundManager>.Instance.MusicVolume = (MonoSingleton<SoundManager>.Instance.Load(MonoSingleton<SoundManager>.Instance.musicMixer, "Volume") +
                                    MonoSingleton<SoundManager>.Instance.LowerMusicLimit) /
                                    MonoSingleton<SoundManager>.Instance.HigherMusicLimit;
                    MonoSingleton<SoundManager>.Instance.MusicMute = false;
                }

                if (sfxSlider.value != 0)
                {
                    MonoSingleton<SoundManager>.Instance.SFXVolume = (MonoSingleton<SoundManager>.Instance.Load(MonoSingleton<SoundManager>.Instance.musicMixer, "volumeSfx") +
                                    30) / 40f;
                    MonoSingleton<SoundManager>.Instance.SfxMute = false;
                }

                musicSlider.interactable = true;
                sfxSlider.interactable = true;
                // The captured culture is restored only on this branch, because the mute branch
                // never switches it.
                DataManager.Instance.SaveFileManager.SetCulture(oldCulture);
            }
        }

        private void MutePlayerMixerWhenPlayerInVehicle()
        {
            // Unity object check: a missing or destroyed controller skips the mute.
            if (GameControllerSecond.Instance && GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
            {
                MonoSingleton<SoundManager>.Instance.Mute(MonoSingleton<SoundManager>.Instance.playerMixer);
            }
        }

        public void RememberPreviousSettings()
        {
            // Unlike SetDefaultSettings, this stores the manager's current volumes even when the
            // toggle is on.
            this.previousMute = this.muteToggle.isOn;
            this.previousMusicVolume = MonoSingleton<SoundManager>.Instance.MusicVolume;
            this.previousSFXVolume = MonoSingleton<SoundManager>.Instance.SFXVolume;
        }        

        #endregion
    }
}
