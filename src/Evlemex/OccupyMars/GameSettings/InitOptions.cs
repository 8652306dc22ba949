/*
 * Manages one settings group: mouse sensitivity for first- and third-person view, the HUD
 * interactable-items mode and the graphics quality preset. It keeps the shared static Values
 * fields, the UI controls and the settings file in step. Initialization runs the main menu's
 * options through defaults, loading and applying, then pushes this group's graphics values into
 * Unity's QualitySettings and refreshes the controls. A preset is an index into qualityProfiles:
 * LoadGraphicsQualityOptionsFromProfile copies that profile into Values.Graphics, and
 * ApplySettings or SetGraphicsQuality turn it into engine settings and notify listeners through
 * the static events. Each Set* method writes its result back through SettingJsonLoader at once.
 */
using System;
using Evlemex.OccupyMars.GameSettings.Quality;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Threading;
using System.Globalization;

namespace Evlemex.OccupyMars.GameSettings
{
    public class InitOptions : MonoBehaviour, ISettingsGroup
    {
        /// <summary>
        /// These five events are static, so subscribers hear about changes from any instance.
        /// ApplySettings and SetGraphicsQuality raise all of them with the values just placed in
        /// Values.Graphics.
        /// </summary>
        public static Action<AntialiasingSetter.AntialiasingSetterMode> OnAntialiasingChanged;
        public static Action<QualityController.WeatherQualityLevel> OnWeatherQualityLevelChanged;
        public static Action<bool> OnAlwaysRenderEnviromentChanged;
        public static Action<int> OnLightProfileChanged;
        public static Action<int> OnLODProfileChanged;

        /// <summary>
        /// Supplies the lookup tables that ApplySettings uses to turn the profile ids stored in
        /// Values.Graphics into concrete engine values.
        /// </summary>
        [SerializeField] private QualityProfileDatabase database;
        /// <summary>
        /// Its menuOptions is what Initialization resets to defaults, loads and applies.
        /// </summary>
        [SerializeField] private Evlemex.MainMenu mainMenu;

        #region Default Values

        [Space()]
        [Header("Default values")]
        [SerializeField, Range(0f, 1f)] private float defaultMouseSensitivity;
        [SerializeField, Range(0f, 1f)] private float defaultMouseSensitivityTPP;
        [SerializeField] private int defaultHUDInteractableItems = 1;
        /// <summary>
        /// This is cast to int and stored as Values.Graphics.QUALITY, so its position in the enum
        /// must match the index of the intended entry in qualityProfiles.
        /// </summary>
        [SerializeField] private qualityOptions defaultQuality;

        #endregion


        #region Previous Values

        /// <summary>
        /// The previous* fields are written only by the SetDefault* methods, just before those
        /// methods overwrite a value. SetPreviousSettings therefore undoes the last reset to
        /// defaults. Before any reset, the fields hold 0: slider at 0, Low quality and the first
        /// HUD option.
        /// </summary>
        [Space()]
        [Header("Previous values")]
        private float previousMouseSensitivity;
        private float previousMouseSensitivityTPP;
        private qualityOptions previousQuality;
        private int previousHUDInteractableItems;

        #endregion


        #region GameObject

        [Space()]
        [Header("UI elements")]
        [SerializeField] private Slider mouseSensitivitySlider;
        [SerializeField] private Slider mouseSensitivityTPPSlider;
        [SerializeField] private TMP_Dropdown qualityDropdown;
        /// <summary>
        /// Option indices are fixed by SetupInteractableItemsDropdown: 0 is always, 1 is on press,
        /// 2 is never. The selected index is the number that is stored and read back.
        /// </summary>
        [SerializeField] private TMP_Dropdown HUDInteractableItems;

        #endregion

        #region Quality

        [Space()]
        [Header("Quality settings")]
        [SerializeField] private List<QualityProfile> qualityProfiles;
        [SerializeField] private QualityProfile customProfile;
        private QualityProfile activeProfile;

        #endregion

        private bool refreshedUIAfterStart;

        /// <summary>
        /// Five presets, numbered 0 through 4, cast both ways against the int in
        /// Values.Graphics.QUALITY.
        /// </summary>
        [SerializeField] private enum qualityOptions
        {
            Low,
            Simple,
            Normal,
            Good,
            Fantastic
        }

        
        public void Initialization()
        {
            // Saved so that the culture switched below can be restored at the very end.
            CultureInfo cultureTemp = Thread.CurrentThread.CurrentCulture;
            SettingJsonLoader loader = SettingJsonLoader.Loader;

            // A missing file, or one that does not load, goes straight to defaults under the
            // invariant culture.
            if (!loader.IsFileExist() || !loader.IsFileValid())
            {
                //No file or the fie is uncorrect
                DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);

                mainMenu.menuOptions.SetDefault();
            }
            else
            {
                try
                {
                    // Only the presence of the key matters: GetValue returns true when the key
                    // exists, and its stored text is discarded. A file without the key is read
                    // under CurrentUICulture.
                    bool useInvariantCulture = loader.GetValue("settingsInvariantCulture", out _);
                    DataManager.Instance.SaveFileManager.SetCulture(useInvariantCulture ? CultureInfo.InvariantCulture : CultureInfo.CurrentUICulture);

                    // Defaults go in first so that any key absent from the file keeps its default
                    // value after LoadSettings.
                    mainMenu.menuOptions.SetDefault();
                    mainMenu.menuOptions.LoadSettings();

                    DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    //Problems with reading setting file
                    DataManager.Instance.SaveFileManager.SetCulture(CultureInfo.InvariantCulture);
                    // Any exception while loading resets everything to defaults, overwriting
                    // values read before the failure; a stored number that fails to parse is one
                    // example.
                    mainMenu.menuOptions.SetDefault();
                }
            }

            // Order matters here. The menu options apply first, then this group's graphics values
            // reach QualitySettings, and only then are the controls refreshed from the final
            // Values.
            mainMenu.menuOptions.SetSettings();
            ApplySettings();
            RefreshUI();

            // The flag is written on every start, so from the second start on the
            // invariant-culture branch above is taken.
            loader.SaveValue("settingsInvariantCulture", true.ToString());
            DataManager.Instance.SaveFileManager.SetCulture(cultureTemp);
        }

        /// <summary>
        /// Pushes Values.Graphics into Unity's QualitySettings, translating profile ids through the
        /// database tables, then raises the static events for settings handled by listeners.
        /// </summary>
        public void ApplySettings()
        {
            // This is set first because switching the quality level loads that level's engine
            // settings; the assignments below then override single properties on top of it.
            QualitySettings.SetQualityLevel(Values.Graphics.QUALITY);
            QualitySettings.vSyncCount = Values.Graphics.V_SYNC;
            QualitySettings.masterTextureLimit = Values.Graphics.TEXTURE_QUALITY;
            // Values.Graphics stores plain ints, and the casts here and for anisotropic filtering
            // rely on them being valid values of Unity's enums.
            QualitySettings.shadows = (ShadowQuality)Values.Graphics.SHADOWS;
            QualitySettings.shadowResolution = database.ShadowResolutionProfileSettingsFile.GetShadowResolutionByProfileId(
                Values.Graphics.SHADOWS_RESOLUTION_PROFILE
            );
            QualitySettings.shadowmaskMode = database.ShadowResolutionProfileSettingsFile.GetShadowmaskModeByProfileId(
                Values.Graphics.SHADOWS_RESOLUTION_PROFILE
            );
            QualitySettings.shadowDistance = database.ShadowDistanceProfileSettingsFile.GetDistanceByProfileId(
                Values.Graphics.SHADOWS_DISTANCE_PROFILE
            );
            QualitySettings.shadowNearPlaneOffset = database.ShadowDistanceProfileSettingsFile.GetNearPlaneOffsetByProfileId(
                Values.Graphics.SHADOWS_DISTANCE_PROFILE
            );
            QualitySettings.softParticles = Values.Graphics.SOFT_PARTICLES;
            QualitySettings.realtimeReflectionProbes = Values.Graphics.REALTIME_REFLECTIONS;
            QualitySettings.pixelLightCount = database.LightProfileSettingsFile.GetPixelLightCountByProfileId(
                Values.Graphics.LIGHT_PROFILE
            );
            QualitySettings.lodBias = database.LODProfileSettingsFile.GetBiasByProfileId(
                Values.Graphics.LOD_PROFILE
            );
            QualitySettings.particleRaycastBudget = database.ParticleProfileSettingsFile.GetRaycastBudgetByProfileId(
                Values.Graphics.PARTICLE_PROFILE
            );
            QualitySettings.anisotropicFiltering = (AnisotropicFiltering)Values.Graphics.ANISOTROPIC_FILTERING;
            QualitySettings.antiAliasing = database.AntialiasingProfileSettingsFile.GetQualitySettingAntialiasingByProfileId(
                Values.Graphics.ANTYALIASING_PROFILE
            );

            // Listeners get the antialiasing mode from the same profile id that set
            // QualitySettings.antiAliasing above, so the two stay in step.
            OnAntialiasingChanged?.Invoke(database.AntialiasingProfileSettingsFile.GetAntialiasingSetterModeByProfileId(
                Values.Graphics.ANTYALIASING_PROFILE
            ));
            OnLightProfileChanged?.Invoke(Values.Graphics.LIGHT_PROFILE);
            OnLODProfileChanged?.Invoke(Values.Graphics.LOD_PROFILE);
            OnAlwaysRenderEnviromentChanged?.Invoke(Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
            OnWeatherQualityLevelChanged?.Invoke((QualityController.WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);
        }


        public Selectable GetFirstSelected()
        {
            return null;
        }

        /// <summary>
        /// Keys absent from the file leave current values untouched. float.Parse and int.Parse
        /// throw on text they cannot read, and the exception reaches the caller.
        /// </summary>
        public void LoadSettings()
        {
            if (SettingJsonLoader.Loader.GetValue("MouseSensitivity_FPP", out string mousesens))
            {
                // Stored values are final sensitivities, already multiplied by
                // MOUSE_SENSITIVITY_MOD, not slider positions; RefreshUI converts them back.
                Values.Game.MOUSE_SENSITIVITY_FPP = float.Parse(mousesens);
            }

            if (SettingJsonLoader.Loader.GetValue("MouseSensitivity_TPP", out string mousesens_TPP))
            {
                Values.Game.MOUSE_SENSITIVITY_TPP = float.Parse(mousesens_TPP);
            }
            SetupQuality();
            // This uses whatever Values.Graphics.QUALITY holds at this point; the Quality key is
            // not read in this method.
            LoadGraphicsQualityOptionsFromProfile(Values.Graphics.QUALITY);
            if (SettingJsonLoader.Loader.GetValue("enableHUDInteractableItemsOutline", out string interactableItems))
            {
                int value = int.Parse(interactableItems);
                HUDInteractableItems.value = value;
            }
        }

        public void RefreshUI()
        {
            // This is the inverse of the curve in SetMouseSensitivity: divide out the multiplier,
            // and below slider 0.5 just subtract the 0.02 offset. Example: slider 1 was stored as
            // 1.32^6 + 0.24, about 5.53 times MOD. Since 5.53 - 0.02 is not below 0.5, the inverse
            // gives (5.53 - 0.24)^(1/6) - 0.3 - 0.02 = 1.32 - 0.32 = 1.
            if (Values.Game.MOUSE_SENSITIVITY_FPP / Values.Game.MOUSE_SENSITIVITY_MOD - 0.02f < 0.5f)
            {
                mouseSensitivitySlider.value = Values.Game.MOUSE_SENSITIVITY_FPP / Values.Game.MOUSE_SENSITIVITY_MOD - 0.02f;
            }
            else
            {
                mouseSensitivitySlider.value = ComputeExponentialMouseValueInverse(Values.Game.MOUSE_SENSITIVITY_FPP / Values.Game.MOUSE_SENSITIVITY_MOD) - 0.02f;
            }

            // The linear branch only stores ratios below 0.52, and the exponential branch starts
            // near 0.544. Subtracting 0.02 and comparing with 0.5 therefore always picks the
            // matching inverse.
            if (Values.Game.MOUSE_SENSITIVITY_TPP / Values.Game.MOUSE_SENSITIVITY_MOD - 0.02f < 0.5f)
            {
                mouseSensitivityTPPSlider.value = Values.Game.MOUSE_SENSITIVITY_TPP / Values.Game.MOUSE_SENSITIVITY_MOD - 0.02f;
            }
            else
            {
                mouseSensitivityTPPSlider.value = ComputeExponentialMouseValueInverse(Values.Game.MOUSE_SENSITIVITY_TPP / Values.Game.MOUSE_SENSITIVITY_MOD) - 0.02f;
            }

            // Options are rebuilt before the value is set, so the index refers to the freshly
            // translated list. RefreshShownValue is needed because the options list was edited
            // directly and the caption does not update by itself.
            SetupInteractableItemsDropdown();
            HUDInteractableItems.value = Values.Interface.ENABLE_HUD_INTERACTABLES;
            HUDInteractableItems.RefreshShownValue();

            // The same rebuild is done for quality, whose index is the preset held in
            // Values.Graphics.QUALITY.
            SetupQuality();
            qualityDropdown.value = Values.Graphics.QUALITY;
            qualityDropdown.RefreshShownValue();
        }

        /// <summary>
        /// Each step records the value it replaces, for SetPreviousSettings, and saves the new
        /// value to the file.
        /// </summary>
        public void SetDefaultSettings()
        {
            SetDefaultMouseSensitivity();
            SetDefaultMouseSensitivityTPP();
            SetDefaultHUDInteractableItemsVisible();
            SetDefaultQuality();
        }

        /// <summary>
        /// Reverts to the values captured by the last SetDefaultSettings and saves them.
        /// </summary>
        public void SetPreviousSettings()
        {
            SetPreviousMouseSensitivity();
            SetPreviousMouseSensitivityTPP();
            SetPreviousHUDInteractableItemsVisible();
            SetPreviousQuality();
        }

        /// <summary>
        /// Option i is profile i, in list order; an empty list leaves the dropdown with no options.
        /// </summary>
        private void SetupQuality()
        {
            qualityDropdown.options.Clear();

            for (int i = 0; i < qualityProfiles.Count; i++)
            {
                qualityDropdown.options.Add(
                    new TMP_Dropdown.OptionData(
                        qualityProfiles[i].GetTranslationName()
                    )
                );
            }
        }

        /// <summary>
        /// The order of these three entries is what a stored index means, so reordering them
        /// changes how existing saved values are read.
        /// </summary>
        private void SetupInteractableItemsDropdown()
        {
            HUDInteractableItems.options.Clear();
            HUDInteractableItems.options.Add(
                new TMP_Dropdown.OptionData(
                    Language.Get(KeyTranslation.SettingsOnAlways)
                )
            );
            HUDInteractableItems.options.Add(
                new TMP_Dropdown.OptionData(
                    Language.Get(KeyTranslation.SettingsOnPress)
                )
            );
            HUDInteractableItems.options.Add(
                new TMP_Dropdown.OptionData(
                    Language.Get(KeyTranslation.SettingsOnNever)
                )
            );
        }

        #region Mouse Settings

        /// <summary>
        /// Maps a slider position s to a sensitivity: below 0.5 linearly as (s + 0.02) * MOD, and
        /// from 0.5 up through ComputeExponentialMouseValue. Example: s = 0.3 gives 0.32 * MOD,
        /// while s = 0.5 gives 0.82^6 + 0.24, about 0.544 * MOD. The slider's old value is kept
        /// before the default replaces it.
        /// </summary>
        public void SetDefaultMouseSensitivity()
        {
            if (defaultMouseSensitivity < 0.5f)
            {
                Values.Game.MOUSE_SENSITIVITY_FPP = (defaultMouseSensitivity + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            else
            {
                Values.Game.MOUSE_SENSITIVITY_FPP = ComputeExponentialMouseValue(defaultMouseSensitivity + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }

            previousMouseSensitivity = mouseSensitivitySlider.value;
            mouseSensitivitySlider.value = defaultMouseSensitivity;

            // The "R" round-trip format writes enough digits for float.Parse to recover the exact
            // value.
            SettingJsonLoader.Loader.SaveValue("MouseSensitivity_FPP", Values.Game.MOUSE_SENSITIVITY_FPP.ToString("R"));
        }

        /// <summary>
        /// Uses the same mapping and bookkeeping as the first-person version, stored under its own
        /// key.
        /// </summary>
        public void SetDefaultMouseSensitivityTPP()
        {
            if (defaultMouseSensitivityTPP < 0.5f)
            {
                Values.Game.MOUSE_SENSITIVITY_TPP = (defaultMouseSensitivityTPP + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            else
            {
                Values.Game.MOUSE_SENSITIVITY_TPP = ComputeExponentialMouseValue(defaultMouseSensitivityTPP + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }

            previousMouseSensitivityTPP = mouseSensitivityTPPSlider.value;
            mouseSensitivityTPPSlider.value = defaultMouseSensitivityTPP;

            SettingJsonLoader.Loader.SaveValue("MouseSensitivity_TPP", Values.Game.MOUSE_SENSITIVITY_TPP.ToString("R"));
        }


        #endregion

        /// <summary>
        /// Remembers the current preset, then loads the default preset's profile into
        /// Values.Graphics. Engine settings are not touched until ApplySettings runs.
        /// </summary>
        private void SetDefaultQuality()
        {
            previousQuality = (qualityOptions)Values.Graphics.QUALITY;
            Values.Graphics.QUALITY = (int)defaultQuality;

            SettingJsonLoader.Loader.SaveValue("Quality", Values.Graphics.QUALITY.ToString());
            LoadGraphicsQualityOptionsFromProfile(Values.Graphics.QUALITY);
        }

        /// <summary>
        /// Captures the dropdown index before the default replaces it.
        /// </summary>
        public void SetDefaultHUDInteractableItemsVisible()
        {
            previousHUDInteractableItems = HUDInteractableItems.value;
            HUDInteractableItems.value = defaultHUDInteractableItems;

            SettingJsonLoader.Loader.SaveValue("enableHUDInteractableItemsOutline", Values.Interface.ENABLE_HUD_INTERACTABLES.ToString());
        }

        #region Previous Settings

        /// <summary>
        /// Runs the captured slider position through the same mapping as SetMouseSensitivity, so
        /// the sensitivity and the slider agree again.
        /// </summary>
        public void SetPreviousMouseSensitivity()
        {
            if (previousMouseSensitivity < 0.5f)
            {
                Values.Game.MOUSE_SENSITIVITY_FPP = (previousMouseSensitivity + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            else
            {
                Values.Game.MOUSE_SENSITIVITY_FPP = ComputeExponentialMouseValue(previousMouseSensitivity + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            mouseSensitivitySlider.value = previousMouseSensitivity;

            SettingJsonLoader.Loader.SaveValue("MouseSensitivity_FPP", Values.Game.MOUSE_SENSITIVITY_FPP.ToString("R"));
        }

        public void SetPreviousMouseSensitivityTPP()
        {
            if (previousMouseSensitivityTPP < 0.5f)
            {
                Values.Game.MOUSE_SENSITIVITY_TPP = (previousMouseSensitivityTPP + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            else
            {
                Values.Game.MOUSE_SENSITIVITY_TPP = ComputeExponentialMouseValue(previousMouseSensitivityTPP + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            mouseSensitivityTPPSlider.value = previousMouseSensitivityTPP;

            SettingJsonLoader.Loader.SaveValue("MouseSensitivity_TPP", Values.Game.MOUSE_SENSITIVITY_TPP.ToString("R"));
        }

        /// <summary>
        /// Restores the captured preset and reloads its profile into Values.Graphics; like
        /// SetDefaultQuality, it leaves QualitySettings for ApplySettings.
        /// </summary>
        private void SetPreviousQuality()
        {
            Values.Graphics.QUALITY = (int)previousQuality;
            SettingJsonLoader.Loader.SaveValue("Quality", Values.Graphics.QUALITY.ToString());
            LoadGraphicsQualityOptionsFromProfile(Values.Graphics.QUALITY);
        }

        public void SetPreviousHUDInteractableItemsVisible()
        {
            HUDInteractableItems.value = previousHUDInteractableItems;

            SettingJsonLoader.Loader.SaveValue("enableHUDInteractableItemsOutline", Values.Interface.ENABLE_HUD_INTERACTABLES.ToString());
        }

        #endregion Previous Settings

        /// <summary>
        /// RefreshUI holds the inverse of this mapping, so any change to the curve, the 0.5
        /// threshold or the 0.02 offset must be made in both places.
        /// </summary>
        public void SetMouseSensitivity()
        {
            if (mouseSensitivitySlider.value < 0.5f)
            {
                Values.Game.MOUSE_SENSITIVITY_FPP = (mouseSensitivitySlider.value + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            else
            {
                Values.Game.MOUSE_SENSITIVITY_FPP = ComputeExponentialMouseValue(mouseSensitivitySlider.value + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            SettingJsonLoader.Loader.SaveValue("MouseSensitivity_FPP", Values.Game.MOUSE_SENSITIVITY_FPP.ToString("R"));
        }

        public void SetMouseSensitivityTPP()
        {
            if (mouseSensitivityTPPSlider.value < 0.5f)
            {
                Values.Game.MOUSE_SENSITIVITY_TPP = (mouseSensitivityTPPSlider.value + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            else
            {
                Values.Game.MOUSE_SENSITIVITY_TPP = ComputeExponentialMouseValue(mouseSensitivityTPPSlider.value + 0.02f) * Values.Game.MOUSE_SENSITIVITY_MOD;
            }
            SettingJsonLoader.Loader.SaveValue("MouseSensitivity_TPP", Values.Game.MOUSE_SENSITIVITY_TPP.ToString("R"));
        }

        /// <summary>
        /// The dropdown index is stored directly: 0, 1 or 2, in the order set up by
        /// SetupInteractableItemsDropdown.
        /// </summary>
        public void SetInteractableItemsVisible()
        {
            Values.Interface.ENABLE_HUD_INTERACTABLES = HUDInteractableItems.value;
            SettingJsonLoader.Loader.SaveValue("enableHUDInteractableItemsOutline", HUDInteractableItems.value.ToString());
        }

        /// <summary>
        /// The chosen profile is loaded into Values.Graphics first, because the events below read
        /// the profile ids it sets. Only the Unity quality level itself is changed here; the
        /// per-property overrides reach QualitySettings on the next ApplySettings.
        /// </summary>
        public void SetGraphicsQuality()
        {
            LoadGraphicsQualityOptionsFromProfile(qualityDropdown.value);

            Values.Graphics.QUALITY = qualityDropdown.value;
            activeProfile = qualityProfiles[Values.Graphics.QUALITY];

            QualitySettings.SetQualityLevel(Values.Graphics.QUALITY);
            SettingJsonLoader.Loader.SaveValue("Quality", Values.Graphics.QUALITY.ToString());

            OnAntialiasingChanged?.Invoke(database.AntialiasingProfileSettingsFile.GetAntialiasingSetterModeByProfileId(
                Values.Graphics.ANTYALIASING_PROFILE
            ));
            OnLightProfileChanged?.Invoke(Values.Graphics.LIGHT_PROFILE);
            OnLODProfileChanged?.Invoke(Values.Graphics.LOD_PROFILE);
            OnAlwaysRenderEnviromentChanged?.Invoke(Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
            OnWeatherQualityLevelChanged?.Invoke((QualityController.WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);
            if (GameEvents.Instance)
                GameEvents.Instance.CallOnQualityChanged(Values.Graphics.QUALITY);
        }

        /// <summary>
        /// Profile ids are copied as ids and resolved later by ApplySettings through the database.
        /// An index outside qualityProfiles throws ArgumentOutOfRangeException on the first line,
        /// before anything is copied.
        /// </summary>
        private void LoadGraphicsQualityOptionsFromProfile(int currentQuality)
        {
            Values.Graphics.TEXTURE_QUALITY = qualityProfiles[currentQuality].GetTextureQuality();
            Values.Graphics.SHADOWS = qualityProfiles[currentQuality].GetShadows();
            Values.Graphics.SHADOWS_RESOLUTION_PROFILE = qualityProfiles[currentQuality].ShadowResolutionProfile;
            Values.Graphics.SHADOWS_DISTANCE_PROFILE = qualityProfiles[currentQuality].ShadowDistanceProfile;

            Values.Graphics.POSTPROCESSING_QUALITY = qualityProfiles[currentQuality].GetPostProcessingQuality();

            Values.Graphics.SOFT_PARTICLES = qualityProfiles[currentQuality].GetSoftParticle();
            Values.Graphics.REALTIME_REFLECTIONS = qualityProfiles[currentQuality].GetRealTimeReflections();

            Values.Graphics.ANTYALIASING_PROFILE = qualityProfiles[currentQuality].AntialiasingProfile;
            Values.Graphics.LIGHT_PROFILE = qualityProfiles[currentQuality].LightProfile;
            Values.Graphics.LOD_PROFILE = qualityProfiles[currentQuality].LODProfile;
            Values.Graphics.VIEW_DISTANCE = qualityProfiles[currentQuality].ViewDistanceProfile;
            Values.Graphics.TERRAIN_LEVEL = qualityProfiles[currentQuality].TerrainLevelProfile;
            Values.Graphics.TERRAIN_DETAILS = qualityProfiles[currentQuality].TerrainDetailsProfile;

            Values.Graphics.PARTICLE_PROFILE = qualityProfiles[currentQuality].ParticleProfile;

            Values.Graphics.ANISOTROPIC_FILTERING = (int)qualityProfiles[currentQuality].AnisotropicFiltering;
            Values.Graphics.WEATHER_QUALITY = (int)qualityProfiles[currentQuality].WeatherQualityLevel;

            Values.Graphics.ALWAYS_RENDER_ENVIROMENT = qualityProfiles[currentQuality].AlwaysRenderEnviroment;
        }

        /// <summary>
        /// This is the curve for the upper half of the slider, where the input already includes the
        /// 0.02 offset. For an input of 1.02 (slider 1) it gives 1.32^6 + 0.24, about 5.53.
        /// </summary>
        private float ComputeExponentialMouseValue(float startValue)
        {
            return Mathf.Pow(startValue + 0.3f, 6) + 0.24f;
        }

        private float ComputeExponentialMouseValueInverse(float startValue)
        {
            // The result is defined only for inputs of at least 0.24. RefreshUI guarantees this by
            // calling the method only when the ratio is at least 0.52.
            return Mathf.Pow(startValue - 0.24f, 1f / 6f) - 0.3f;
        }

    }
}
