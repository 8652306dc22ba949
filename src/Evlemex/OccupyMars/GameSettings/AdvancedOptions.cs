/*
 * A settings panel that fills its VSync and movement-type dropdowns with translated labels each
 * time it is enabled. When the handlers run, it writes the chosen values into the shared Values
 * settings and saves them through SettingJsonLoader. It also mirrors thirteen post-processing
 * effect switches. GetValueList reads them from a profile, SetUI pushes such an array onto the
 * toggles, and SaveChanges stores the toggle states with ES2 and applies them to
 * curr_postProcessing. All three rely on one fixed index order for the effects.
 */
using System.Collections.Generic;
using UltimateSurvivalMod;
using Ude;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UltimateSurvival;
using UnityEngine.PostProcessing;
using TMPro;
using Evlemex.OccupyMars.UI.ChangePanel;

namespace Evlemex.OccupyMars.GameSettings
{
    public class AdvancedOptions : ChangePanel
    {
        public TMP_Dropdown vSync;
        public TMP_Dropdown movementTypeDropdown;

        public Toggle antyaliasing;
        public Toggle ambientOculusion;
        public Toggle spaceReflection;
        public Toggle depthOfField;
        public Toggle motionBlur;
        public Toggle colorGrading;
        public Toggle eyeAdaptation;
        public Toggle bloom;
        public Toggle userLoot;
        public Toggle chromatic;
        public Toggle grain;
        public Toggle vignete;
        public Toggle dithering;
        /// <summary>
        /// The profile that SaveChanges edits in place with the toggle states.
        /// </summary>
        public PostProcessingProfile curr_postProcessing;
        public bool[] postProcessValue;

        public List<PostProcessingProfile> ListPostPro = new List<PostProcessingProfile>();


        /// <summary>
        /// Takes the engine's current QualitySettings.vSyncCount as the VSync value, saves it and
        /// shows it in the dropdown, so a count of 0 selects the first option. The movement value
        /// is saved unchanged.
        /// </summary>
        private void SetDefaultValue()
        {
            Values.Graphics.V_SYNC = QualitySettings.vSyncCount;
            SettingJsonLoader.Loader.SaveValue("VSync", Values.Graphics.V_SYNC.ToString());
            vSync.value = Values.Graphics.V_SYNC;
            SettingJsonLoader.Loader.SaveValue("movementAcceleration", Values.Game.MOVEMENT_ACCELERATION.ToString());
        }

        public void init()
        {
        }
        private void VSyncRefreshOptions()
        {
            // The options are cleared and rebuilt rather than appended, so the labels follow the
            // current language without piling up duplicates. RefreshShownValue then updates the
            // caption text.
            vSync.options.Clear();
            // The order matters because SetVSync stores the option index directly as V_SYNC. Index
            // 0 is no sync, 1 is every vertical blank and 2 is every second one.
            vSync.options.Add(new TMP_Dropdown.OptionData(){text = Language.Get(KeyTranslation.DontSync)});
            vSync.options.Add(new TMP_Dropdown.OptionData(){text = Language.Get(KeyTranslation.EveryVBlank)});
            vSync.options.Add(new TMP_Dropdown.OptionData(){text = Language.Get(KeyTranslation.EverySecondVBlank)});
            vSync.RefreshShownValue();
        }
        private void movementTypeRefreshOptions()
        {
            movementTypeDropdown.options.Clear();
            // Index 0 (Realistic) makes SetMovementType store true for MOVEMENT_ACCELERATION, and
            // index 1 (Instant) stores false.
            movementTypeDropdown.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Realistic) });
            movementTypeDropdown.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Instant) });
            movementTypeDropdown.RefreshShownValue();
        }

        public override void Enable(bool asMaster)
        {
            // The labels are rebuilt before the base panel is enabled, so the panel opens with
            // text in the current language.
            VSyncRefreshOptions();
            movementTypeRefreshOptions();
            base.Enable(asMaster);
        }
        public void SetVSync()
        {
            // The dropdown index is saved as its decimal string, for example index 2 is saved as
            // "2".
            Values.Graphics.V_SYNC = vSync.value;
            SettingJsonLoader.Loader.SaveValue("VSync", Values.Graphics.V_SYNC.ToString());
        }
        public void SetMovementType()
        {
            // The value is saved using bool.ToString, which gives "True" or "False".
            Values.Game.MOVEMENT_ACCELERATION = movementTypeDropdown.value == 0;
            SettingJsonLoader.Loader.SaveValue("movementAcceleration", Values.Game.MOVEMENT_ACCELERATION.ToString());
        }

        private bool[] GetValueList(PostProcessingProfile _postprocesing)
        {
            // The fixed order runs from index 0 antialiasing to index 12 dithering, and SetUI and
            // SaveChanges use the same indexes.
            bool[] list = new bool[] {          _postprocesing.antialiasing.enabled,        _postprocesing.ambientOcclusion.enabled,        _postprocesing.screenSpaceReflection.enabled,
                                                _postprocesing.depthOfField.enabled,        _postprocesing.motionBlur.enabled,              _postprocesing.colorGrading.enabled,
                                                _postprocesing.eyeAdaptation.enabled,       _postprocesing.bloom.enabled,                   _postprocesing.userLut.enabled,
                                                _postprocesing.chromaticAberration.enabled, _postprocesing.grain.enabled,                   _postprocesing.vignette.enabled, _postprocesing.dithering.enabled };

            return list;
        }

        private void SetUI(bool[] _list)
        {
            // The array needs at least 13 entries, because a shorter one throws
            // IndexOutOfRangeException partway through and leaves the earlier toggles already set.
            antyaliasing.isOn       =  _list[0];
            ambientOculusion.isOn   =  _list[1];
            spaceReflection.isOn    =  _list[2];
            depthOfField.isOn       =  _list[3];
            motionBlur.isOn         =  _list[4];
            colorGrading.isOn       =  _list[5];
            eyeAdaptation.isOn      =  _list[6];
            bloom.isOn              =  _list[7];
            userLoot.isOn           =  _list[8];
            chromatic.isOn          =  _list[9];
            grain.isOn              =  _list[10];
            vignete.isOn            =  _list[11];
            dithering.isOn          =  _list[12];
        }

        private void SaveChanges()
        {
          

            bool[] _changed = new bool[] {antyaliasing.isOn, ambientOculusion.isOn, spaceReflection.isOn,
                                                 depthOfField.isOn, motionBlur.isOn, colorGrading.isOn, eyeAdaptation.isOn,
                                                 bloom.isOn, userLoot.isOn, chromatic.isOn, grain.isOn,
                                                 vignete.isOn, dithering.isOn };

            // The toggle states are saved before the profile is modified, so the stored array and
            // the applied profile come from the same snapshot.
            ES2.Save<bool>(_changed, "SettingsData?tag=curr_postProcessing");

            // Each effect takes the element at its GetValueList index. colorGrading is assigned
            // after bloom but still reads index 5.
            curr_postProcessing.antialiasing.enabled = _changed[0];
            curr_postProcessing.ambientOcclusion.enabled = _changed[1];
            curr_postProcessing.screenSpaceReflection.enabled = _changed[2];
            curr_postProcessing.depthOfField.enabled = _changed[3];
            curr_postProcessing.motionBlur.enabled = _changed[4];
            curr_postProcessing.eyeAdaptation.enabled = _changed[6];
            curr_postProcessing.bloom.enabled = _changed[7];
            curr_postProcessing.colorGrading.enabled = _changed[5];
            curr_postProcessing.userLut.enabled = _changed[8];
            curr_postProcessing.chromaticAberration.enabled = _changed[9];
            curr_postProcessing.grain.enabled = _changed[10];
            curr_postProcessing.vignette.enabled = _changed[11];
            curr_postProcessing.dithering.enabled = _changed[12];
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the language-change handlers that refresh the two dropdowns.
            Language.ChangeLanguage -= VSyncRefreshOptions;
            Language.ChangeLanguage -= movementTypeRefreshOptions;
        }
    }
}
