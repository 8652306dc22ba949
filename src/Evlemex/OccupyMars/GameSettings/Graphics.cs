/*
 * Drives the graphics section of a settings menu. It fills TextMeshPro dropdowns and toggles with
 * options and keeps each chosen value in the static Values.Graphics store. Each value is saved as
 * a string through SettingJsonLoader.Loader and applied to Unity's QualitySettings, Screen,
 * Application, RenderSettings, the world camera, terrains and a set of static events. Startup
 * builds the option lists through LoadSettings or SetDefaultSettings, and RefreshUI copies the
 * stored values into the controls one frame after the first enable. A quality index picks a preset
 * whose fields overwrite the individual options, while editing a single option switches that index
 * to -1, the custom profile. RememberPreviousSettings takes a snapshot that DidSettingsChange
 * compares against and SetPreviousSettings restores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.GameSettings.Quality;

namespace Evlemex.OccupyMars.GameSettings
{
    /// <summary>
    /// Each public Changed* method reads the control that was just edited, writes the matching
    /// Values.Graphics field, applies it at once to the engine or raises its event, and saves it
    /// under a fixed key. ApplySettings instead pushes the whole set of stored values in one pass;
    /// SetPreviousSettings relies on it after restoring a snapshot, because restoring only rewrites
    /// the stored fields.
    /// </summary>
    public class Graphics : MonoBehaviour, ISettingsGroup
    {
        /// <summary>
        /// Supplies the profile tables for antialiasing, shadow resolution, shadow distance, light,
        /// LOD and particles: dropdown labels as translation keys, the mapping between dropdown
        /// positions and stored profile ids, a default id, an existence check used while loading,
        /// and the engine value each id maps to.
        /// </summary>
        [SerializeField] private QualityProfileDatabase database;

        //Resolution
        private List<Resolution> fittableResolutions = new List<Resolution>();

        //Default
        [Header("Default Settings")]
        [SerializeField] int defaultFullscreen;
        /// <summary>
        /// Written to the vsync dropdown as its int value, so DontSync, EveryVBlank and
        /// EverySecondVBlank must keep the order 0, 1, 2 that SetupVsync adds its options in; that
        /// same number later goes straight into QualitySettings.vSyncCount.
        /// </summary>
        [SerializeField] vSyncOptions defaultVSync;

        /// <summary>
        /// Cast to int and used as a frame limit dropdown position, so Frame30 (0) through Frame120
        /// (6) line up with the numeric options added by SetupFrameLimit; position 7, the maximum
        /// option, has no member in this enum.
        /// </summary>
        [SerializeField] frameLimitOptions defaultFrameLimit;
        /// <summary>
        /// SetDefaultQuality casts this to int and uses it both as the stored quality and as an
        /// index into qualityProfiles; Normal, for example, is 2 and needs at least three profiles
        /// in that list, or LoadQualityOptionsFromProfile throws.
        /// </summary>
        [SerializeField] qualityOptions defaultQuality;
        [Space]
        [Header("Previous Settings")]
        //Previous Settings
        int previousResolution;
        /// <summary>
        /// SetDefaultSettings fills previousFullscreen, previousVSync and previousFrameLimit from
        /// the controls before it resets them. The values SetPreviousSettings restores come from
        /// the separate block below, which RememberPreviousSettings fills.
        /// </summary>
        int previousFullscreen;
        vSyncOptions previousVSync;
        frameLimitOptions previousFrameLimit;

        //Quality
        [Space]
        [Header("Quality settings")]

        [SerializeField] private List<QualityProfile> qualityProfiles;
        /// <summary>
        /// Stands in for the stored quality -1. Once a single option is edited, activeProfile
        /// becomes this object and its translated name is written into the quality dropdown
        /// caption, because -1 is not a dropdown position.
        /// </summary>
        [SerializeField] QualityProfile customProfile;
        /// <summary>
        /// The preset the menu currently treats as selected. It stays null until RefreshUI,
        /// ChangedQuality or SetPreviousSettings assigns it, and SetCustomProfile returns early
        /// while it is null, so handler calls before the first refresh never switch the stored
        /// quality to custom.
        /// </summary>
        private QualityProfile activeProfile;

        [Space]
        [Header("UI Elements")]
        //UI elements
        [SerializeField] TMP_Dropdown resolutionDropdown;
        /// <summary>
        /// Raw array from Screen.resolutions, refilled by SetupResolutions; the stored resolution
        /// index points into the de-duplicated copy in fittableResolutions, not into this array.
        /// </summary>
        Resolution[] resolutions;
        [SerializeField] TMP_Dropdown frameLimit;
        [SerializeField] TMP_Dropdown antialiasingDropdown;
        [SerializeField] TMP_Dropdown fullScreenMode;
        [SerializeField] TMP_Dropdown vSync;
        [SerializeField] TMP_Dropdown qualityDropdown;
        [SerializeField] TMP_Dropdown textureQuality;
        [SerializeField] TMP_Dropdown terrainLevel;
        [SerializeField] TMP_Dropdown terrainDetails;
        [SerializeField] TMP_Dropdown viewDistance;
        [SerializeField] Toggle softParticles;
        [SerializeField] Toggle alwaysRenderEnviromentToogle;
        [SerializeField] Toggle realtimeReflections;
        /// <summary>
        /// Materials whose _TessData1 vector ChangeTesselation rewrites when the tesselation toggle
        /// changes.
        /// </summary>
        [SerializeField] List<Material> tesselationMat;
        [SerializeField] List<Material> DetailsLevelMat;
        [SerializeField] Toggle tesselation;
        /// <summary>
        /// Scratch vector reused by ChangeTesselation for each material in turn. Because it is read
        /// from the material first, only its x and y components are replaced and z and w carry
        /// over.
        /// </summary>
        Vector4 tempV4;

        [SerializeField] TMP_Dropdown shadows;
        /// <summary>
        /// Shares its interactable state with shadowsDistanceDropdawn.
        /// ManageShadowsComponentsInteraction reads this dropdown's state alone to decide whether
        /// both need flipping.
        /// </summary>
        [SerializeField] TMP_Dropdown shadowsResolutionsDropdawn;
        [SerializeField] TMP_Dropdown lightProfilesDropdawn;
        [SerializeField] TMP_Dropdown lODProfilesDropdawn;
        [SerializeField] TMP_Dropdown particleProfilesDropdawn;
        [SerializeField] TMP_Dropdown anisotropicFilteringDropdawn;
        [SerializeField] TMP_Dropdown weatherQualityDropdawn;
        [SerializeField] TMP_Dropdown shadowsDistanceDropdawn;

        [SerializeField] TMP_Dropdown postProcessingQuality;
        /// <summary>
        /// Post-processing components registered through SetPostProcessQualityChanger;
        /// ChangedPostprocessing calls RefreshProfile on each of them after the stored quality
        /// changes.
        /// </summary>
        private List<PostProcessingQuality> postProcessQualityChangers = new List<PostProcessingQuality>();

        #region Events
        /// <summary>
        /// For setting AntialiasingSetter in MainCamera
        /// </summary>
        public static System.Action<AntialiasingSetter.AntialiasingSetterMode> OnAntialiasingChanged;

        /// <summary>
        /// For setting Level of Quality in WeatherController and cloudsController
        /// </summary>
        public static System.Action<QualityController.WeatherQualityLevel> OnWeatherQualityLevelChanged;

        /// <summary>
        /// For setting AlwaysRenderEnviroment in MainCamera
        /// </summary>
        public static System.Action<bool> OnAlwaysRenderEnviromentChanged;

        /// <summary>
        /// For setting Light profile in Muzzle and SummerFenomenons
        /// </summary>
        public static System.Action<int> OnLightProfileChanged;

        /// <summary>
        /// For setting LOD profile in LODGroups
        /// </summary>
        public static System.Action<int> OnLODProfileChanged;
        #endregion


        /// <summary>
        /// True only while RefreshUI runs. Assigning a dropdown value or toggle state raises its
        /// change event when the value differs, so any handler bound to it runs; with this flag
        /// set, IsCustomProfile reports true and those handlers do not switch the stored quality to
        /// custom.
        /// </summary>
        protected bool isFullQualityChange;
        /// <summary>
        /// Set by RefreshUIEnumerator once its refresh has run, so OnEnable schedules the delayed
        /// refresh only until it has completed once.
        /// </summary>
        bool refreshedUIAfterStart;
        /// <summary>
        /// Members keep the numeric order 0, 1, 2 used both by QualitySettings.vSyncCount and by
        /// the options SetupVsync adds.
        /// </summary>
        enum vSyncOptions
        {
            DontSync,
            EveryVBlank,
            EverySecondVBlank
        }

        /// <summary>
        /// The int values 0 to 4 serve as indexes into qualityProfiles, so that list must hold its
        /// presets in the same order.
        /// </summary>
        enum qualityOptions
        {
            Low,
            Simple,
            Normal,
            Good,
            Fantastic,
        }

        /// <summary>
        /// Each member's int value is the position of its label in SetupFrameLimit: Frame60 is 2,
        /// and the option text at 2 is "60", which ApplySettings parses into the target frame rate.
        /// </summary>
        enum frameLimitOptions
        {
            Frame30,
            Frame45,
            Frame60,
            Frame75,
            Frame90,
            Frame105,
            Frame120
        }

        /// <summary>
        /// Recomputed by isFullScreenOnCheck: false for fullscreen index 3, the windowed option,
        /// and true for every other index.
        /// </summary>
        [SerializeField] bool isFullscreenOn;
        #region Quality - Previous Settings
        /// <summary>
        /// Snapshot filled by RememberPreviousSettings. DidSettingsChange compares it with
        /// Values.Graphics and SetPreviousSettings writes it back. Until the first snapshot is
        /// taken, every field here holds 0 or false.
        /// </summary>
        int previousTextureQuality;
        int previousLightProfile;
        int previousAntyaliasing;
        int previousLODProfile;
        int previousParticleProfile;
        int previousAnisotropicFiltering;
        int previousWeatherQuality;
        int previousShadows;
        int previousShadowsResolution;
        int previousShadowsDistance;
        int previousPostProcessingQuality;
        int previousVsync;
        bool previousSoftParticles;
        bool previousAlwaysRenderEnviroment;
        bool previousRealtimeReflections;
        int previousViewDistance;
        int previousTerrainLevel;
        int previousTerrainDetails;
        int previouSFrameLimit;
        int previousFullScreenMode;
        int previousQuality;
        #endregion


        /// <summary>
        /// The delayed refresh starts only until one has completed. Starting it from OnEnable means
        /// the object is active, which StartCoroutine requires.
        /// </summary>
        void OnEnable()
        {
            if (!refreshedUIAfterStart)
            {
                StartCoroutine(RefreshUIEnumerator());
            }
        }

        /// <summary>
        /// Each option is written back and saved only when it differs from the snapshot, so
        /// unchanged options cause no save. The quality index is handled last, and ApplySettings
        /// then pushes the whole set to the engine, including options that were already equal.
        /// </summary>
        public void SetPreviousSettings()
        {
            // The resolution is stored as an index but saved through SaveResolution as width,
            // height and refresh rate, so it needs fittableResolutions to still hold that index.
            if (previousResolution != Values.Graphics.RESOLUTION)
            {
                Values.Graphics.RESOLUTION = previousResolution;
                SaveResolution();
            }

            if (previousTextureQuality != Values.Graphics.TEXTURE_QUALITY)
            {
                Values.Graphics.TEXTURE_QUALITY = previousTextureQuality;
                // Each restored value goes under the same key LoadSettings reads, so the restored
                // state is also what the next start loads.
                SettingJsonLoader.Loader.SaveValue("TextureQuality", Values.Graphics.TEXTURE_QUALITY.ToString());
            }


            if (previousLightProfile != Values.Graphics.LIGHT_PROFILE)
            {
                Values.Graphics.LIGHT_PROFILE = previousLightProfile;
                SettingJsonLoader.Loader.SaveValue("LightProfile", Values.Graphics.LIGHT_PROFILE.ToString());
            }

            if (previousAntyaliasing != Values.Graphics.ANTYALIASING_PROFILE)
            {
                Values.Graphics.ANTYALIASING_PROFILE = previousAntyaliasing;
                SettingJsonLoader.Loader.SaveValue("Antyaliasing", Values.Graphics.ANTYALIASING_PROFILE.ToString());
            }

            if (previousLODProfile != Values.Graphics.LOD_PROFILE)
            {
                Values.Graphics.LOD_PROFILE = previousLODProfile;
                SettingJsonLoader.Loader.SaveValue("LODProfile", Values.Graphics.LOD_PROFILE.ToString());
            }

            if (previousParticleProfile != Values.Graphics.PARTICLE_PROFILE)
            {
                Values.Graphics.PARTICLE_PROFILE = previousParticleProfile;
                SettingJsonLoader.Loader.SaveValue("ParticleProfile", Values.Graphics.PARTICLE_PROFILE.ToString());
            }

            if (previousAnisotropicFiltering != (int)QualitySettings.anisotropicFiltering)
            {
                Values.Graphics.ANISOTROPIC_FILTERING = previousAnisotropicFiltering;
                SettingJsonLoader.Loader.SaveValue("AnisotropicFiltering", Values.Graphics.ANISOTROPIC_FILTERING.ToString());
            }

            if (previousWeatherQuality != Values.Graphics.WEATHER_QUALITY)
            {
                Values.Graphics.WEATHER_QUALITY = previousWeatherQuality;
                SettingJsonLoader.Loader.SaveValue("WeatherQuality", Values.Graphics.WEATHER_QUALITY.ToString());
            }

            if (previousShadows != Values.Graphics.SHADOWS)
            {
                Values.Graphics.SHADOWS = previousShadows;
                SettingJsonLoader.Loader.SaveValue("Shadows", Values.Graphics.SHADOWS.ToString());
            }

            if (previousShadowsResolution != Values.Graphics.SHADOWS_RESOLUTION_PROFILE)
            {
                Values.Graphics.SHADOWS_RESOLUTION_PROFILE = previousShadowsResolution;
                SettingJsonLoader.Loader.SaveValue("ShadowsResolution", Values.Graphics.SHADOWS_RESOLUTION_PROFILE.ToString());
            }

            if (previousShadowsDistance != Values.Graphics.SHADOWS_DISTANCE_PROFILE)
            {
                Values.Graphics.SHADOWS_DISTANCE_PROFILE = previousShadowsDistance;
                SettingJsonLoader.Loader.SaveValue("ShadowsDistance", Values.Graphics.SHADOWS_DISTANCE_PROFILE.ToString());
            }

            if (previousPostProcessingQuality != Values.Graphics.POSTPROCESSING_QUALITY)
            {
                Values.Graphics.POSTPROCESSING_QUALITY = previousPostProcessingQuality;
                SettingJsonLoader.Loader.SaveValue("PostProcessingQuality", Values.Graphics.POSTPROCESSING_QUALITY.ToString());
            }


            if (previousVsync != Values.Graphics.V_SYNC)
            {
                Values.Graphics.V_SYNC = previousVsync;
                SettingJsonLoader.Loader.SaveValue("VSync", Values.Graphics.V_SYNC.ToString());
            }

            if (previousSoftParticles != Values.Graphics.SOFT_PARTICLES)
            {
                Values.Graphics.SOFT_PARTICLES = previousSoftParticles;
                SettingJsonLoader.Loader.SaveValue("SoftParticles", Values.Graphics.SOFT_PARTICLES.ToString());
            }

            if (previousAlwaysRenderEnviroment != Values.Graphics.ALWAYS_RENDER_ENVIROMENT)
            {
                Values.Graphics.ALWAYS_RENDER_ENVIROMENT = previousAlwaysRenderEnviroment;
                SettingJsonLoader.Loader.SaveValue("AlwaysRenderEnviroment", Values.Graphics.ALWAYS_RENDER_ENVIROMENT.ToString());
            }

            if (previousRealtimeReflections != Values.Graphics.REALTIME_REFLECTIONS)
            {
                Values.Graphics.REALTIME_REFLECTIONS = previousRealtimeReflections;
                SettingJsonLoader.Loader.SaveValue("RealtimeReflections", Values.Graphics.REALTIME_REFLECTIONS.ToString());
            }

            if (previousViewDistance != Values.Graphics.VIEW_DISTANCE)
            {
                Values.Graphics.VIEW_DISTANCE = previousViewDistance;
                SettingJsonLoader.Loader.SaveValue("ViewDistance", Values.Graphics.VIEW_DISTANCE.ToString());
            }

            if (previousTerrainLevel != Values.Graphics.TERRAIN_LEVEL)
            {
                Values.Graphics.TERRAIN_LEVEL = previousTerrainLevel;
                SettingJsonLoader.Loader.SaveValue("TerrainLevel", Values.Graphics.TERRAIN_LEVEL.ToString());
            }

            if (previousTerrainDetails != Values.Graphics.TERRAIN_DETAILS)
            {
                Values.Graphics.TERRAIN_DETAILS = previousTerrainDetails;
                SettingJsonLoader.Loader.SaveValue("TerrainDetails", Values.Graphics.TERRAIN_DETAILS.ToString());
            }

            if (previouSFrameLimit != Values.Graphics.FRAME_LIMIT)
            {
                Values.Graphics.FRAME_LIMIT = previouSFrameLimit;
                SettingJsonLoader.Loader.SaveValue("FrameLimit", Values.Graphics.FRAME_LIMIT.ToString());
            }

            if (previousFullScreenMode != Values.Graphics.FULLSCREEN)
            {
                Values.Graphics.FULLSCREEN = previousFullScreenMode;
                SettingJsonLoader.Loader.SaveValue("Fullscreen", Values.Graphics.FULLSCREEN.ToString());
            }

            //quality (friendly) - always last in row, because this setter override all others value.
            if (previousQuality != Values.Graphics.QUALITY)
            {
                Values.Graphics.QUALITY = previousQuality;
                // A restored quality of -1 selects customProfile again; any other value must be a
                // valid qualityProfiles index. Only activeProfile and the saved index change here:
                // the individual options were already restored above and are not reloaded from the
                // preset.
                activeProfile = SavedProfileIsCustom() ? customProfile : qualityProfiles[Values.Graphics.QUALITY];
                SettingJsonLoader.Loader.SaveValue("Quality", Values.Graphics.QUALITY.ToString());
            }

            // Pushes the restored values to Screen, QualitySettings, the static events and the
            // terrain and camera helpers. The controls are not refreshed by this call.
            ApplySettings();
        }

        public bool DidSettingsChange()
        {
            // Any single difference between a snapshot field and its current Values.Graphics field
            // makes the result true. For example, changing only the shadows index from 2 to 0 is
            // enough.
            return
            previousLODProfile != Values.Graphics.LOD_PROFILE ||
            previousAntyaliasing != Values.Graphics.ANTYALIASING_PROFILE ||
            previousTextureQuality != Values.Graphics.TEXTURE_QUALITY ||
            previousAnisotropicFiltering != Values.Graphics.ANISOTROPIC_FILTERING ||
            previousWeatherQuality != Values.Graphics.WEATHER_QUALITY ||
            previousShadows != Values.Graphics.SHADOWS ||
            previousShadowsResolution != Values.Graphics.SHADOWS_RESOLUTION_PROFILE ||
            previousShadowsDistance != Values.Graphics.SHADOWS_DISTANCE_PROFILE||
            previousPostProcessingQuality != Values.Graphics.POSTPROCESSING_QUALITY ||
            previousVsync != Values.Graphics.V_SYNC ||
            previousSoftParticles != Values.Graphics.SOFT_PARTICLES ||
            previousAlwaysRenderEnviroment != Values.Graphics.ALWAYS_RENDER_ENVIROMENT ||
            previousRealtimeReflections != Values.Graphics.REALTIME_REFLECTIONS ||
            previousViewDistance != Values.Graphics.VIEW_DISTANCE ||
            previousTerrainLevel != Values.Graphics.TERRAIN_LEVEL ||
            previousTerrainDetails != Values.Graphics.TERRAIN_DETAILS ||
            previouSFrameLimit != Values.Graphics.FRAME_LIMIT ||
            previousFullScreenMode != Values.Graphics.FULLSCREEN ||
            previousLightProfile != Values.Graphics.LIGHT_PROFILE;
        }

        /// <summary>
        /// If the object is deactivated during the one-frame wait, Unity stops the coroutine before
        /// the flag is set, so the next OnEnable starts it again.
        /// </summary>
        IEnumerator RefreshUIEnumerator()
        {
            //Wait one frame to proper refresh UI elements
            yield return null;
            // The flag is set before RefreshUI runs, so an OnEnable raised during the refresh does
            // not queue a second one.
            refreshedUIAfterStart = true;
            RefreshUI();
        }

        // load modes to dropdown in scene
        public void SetDefaultSettings()
		{
            // Option lists are rebuilt first so that the positions assigned below land on real
            // options.
            PrepareDropdowns();

            //fullscreen
            previousFullscreen = fullScreenMode.value;
            // Assigning the value raises the dropdown's change event when it differs, so a handler
            // bound to it runs here. previousFullscreen keeps the value that was shown before the
            // reset.
            fullScreenMode.value = defaultFullscreen;
            isFullScreenOnCheck();

            //resolution
            SetDefaultResolution();

            
            //VSync
            previousVSync = (vSyncOptions)vSync.value;
            previousFrameLimit = (frameLimitOptions)frameLimit.value;

            // The enum defaults become plain dropdown positions, such as EveryVBlank as 1 for
            // vsync or Frame60 as 2 for the frame limit.
            vSync.value = (int)defaultVSync;
            frameLimit.value = (int)defaultFrameLimit;

            // These saves write whatever Values.Graphics holds at this point. SetDefaultQuality
            // below then replaces the per-option values from the default preset and saves only the
            // quality index.
            SettingJsonLoader.Loader.SaveValue("Fullscreen", Values.Graphics.FULLSCREEN.ToString());

            // The stored vsync value is taken from the engine's current vSyncCount rather than
            // from defaultVSync.
            Values.Graphics.V_SYNC = QualitySettings.vSyncCount;
            SettingJsonLoader.Loader.SaveValue("VSync", Values.Graphics.V_SYNC.ToString());
            SettingJsonLoader.Loader.SaveValue("FrameLimit", Values.Graphics.FRAME_LIMIT.ToString());

            SettingJsonLoader.Loader.SaveValue("Antyaliasing", Values.Graphics.ANTYALIASING_PROFILE.ToString());

            SettingJsonLoader.Loader.SaveValue("TextureQuality", Values.Graphics.TEXTURE_QUALITY.ToString());
                    
            SettingJsonLoader.Loader.SaveValue("Shadows", Values.Graphics.SHADOWS.ToString());
            SettingJsonLoader.Loader.SaveValue("ShadowsResolution", Values.Graphics.SHADOWS_RESOLUTION_PROFILE.ToString());
            SettingJsonLoader.Loader.SaveValue("ShadowsDistance", Values.Graphics.SHADOWS_DISTANCE_PROFILE.ToString());

            SettingJsonLoader.Loader.SaveValue("PostProcessingQuality", Values.Graphics.POSTPROCESSING_QUALITY.ToString());

            SettingJsonLoader.Loader.SaveValue("SoftParticles", Values.Graphics.SOFT_PARTICLES.ToString());
            SettingJsonLoader.Loader.SaveValue("RealtimeReflections", Values.Graphics.REALTIME_REFLECTIONS.ToString());
            SettingJsonLoader.Loader.SaveValue("LightProfile", Values.Graphics.LIGHT_PROFILE.ToString());
            SettingJsonLoader.Loader.SaveValue("LODProfile", Values.Graphics.LOD_PROFILE.ToString());
            SettingJsonLoader.Loader.SaveValue("ParticleProfile", Values.Graphics.PARTICLE_PROFILE.ToString());
            SettingJsonLoader.Loader.SaveValue("AnisotropicFiltering", Values.Graphics.ANISOTROPIC_FILTERING.ToString());

            SettingJsonLoader.Loader.SaveValue("WeatherQuality", Values.Graphics.WEATHER_QUALITY.ToString());
            SettingJsonLoader.Loader.SaveValue("AlwaysRenderEnviroment", Values.Graphics.ALWAYS_RENDER_ENVIROMENT.ToString());

            SettingJsonLoader.Loader.SaveValue("TerrainLevel", Values.Graphics.TERRAIN_LEVEL.ToString());
            SettingJsonLoader.Loader.SaveValue("TerrainDetails", Values.Graphics.TERRAIN_DETAILS.ToString());
            SettingJsonLoader.Loader.SaveValue("ViewDistance", Values.Graphics.VIEW_DISTANCE.ToString());

            // Runs last: it stores defaultQuality, saves it and overwrites the individual option
            // values from that preset.
            SetDefaultQuality();
        }

        /// <summary>
        /// Resolution, fullscreen, vsync, frame limit and quality are read whatever the profile is;
        /// a missing key leaves the current Values.Graphics field unchanged. Every value found goes
        /// through int.Parse or bool.Parse, which throw on text that is not a number or True/False.
        /// </summary>
        public void LoadSettings()
        {
            PrepareDropdowns();
            // LoadResolution searches fittableResolutions, which PrepareDropdowns has just
            // rebuilt, so the two calls must stay in this order.
            LoadResolution();

            if(SettingJsonLoader.Loader.GetValue("Fullscreen", out string fullscrean))
            {
                Values.Graphics.FULLSCREEN = int.Parse(fullscrean);
            }
            // The fullscreen flag is recomputed from the loaded index so it matches before
            // anything is applied.
            isFullScreenOnCheck();

            if (SettingJsonLoader.Loader.GetValue("VSync", out string vsync))
            {
                Values.Graphics.V_SYNC = int.Parse(vsync);
            }
            if (SettingJsonLoader.Loader.GetValue("FrameLimit", out string framelimit))
            {
                Values.Graphics.FRAME_LIMIT = int.Parse(framelimit);
            }

            if (SettingJsonLoader.Loader.GetValue("Quality", out string quality))
            {
                Values.Graphics.QUALITY = int.Parse(quality);
            }

            // A saved quality of -1 means the options were edited one by one, so each is read back
            // from its own key. Otherwise every option comes from the preset, and the saved
            // per-option keys are not read.
            if (SavedProfileIsCustom())
            {
                if (SettingJsonLoader.Loader.GetValue("TextureQuality", out string textureQuality))
                {
                    Values.Graphics.TEXTURE_QUALITY = int.Parse(textureQuality);
                }
                
                if (SettingJsonLoader.Loader.GetValue("Shadows", out string shadows))
                {
                    Values.Graphics.SHADOWS = int.Parse(shadows);
                }

                if (SettingJsonLoader.Loader.GetValue("PostProcessingQuality", out string ppQuality))
                {
                    Values.Graphics.POSTPROCESSING_QUALITY = int.Parse(ppQuality);
                }

                if (SettingJsonLoader.Loader.GetValue("SoftParticles", out string softParticles))
                {
                    Values.Graphics.SOFT_PARTICLES = bool.Parse(softParticles);
                }
                if (SettingJsonLoader.Loader.GetValue("AlwaysRenderEnviroment", out string alwaysRenderEnviroment))
                {
                    Values.Graphics.ALWAYS_RENDER_ENVIROMENT = bool.Parse(alwaysRenderEnviroment);
                }
                if (SettingJsonLoader.Loader.GetValue("RealtimeReflections", out string realtimeReflections))
                {
                    Values.Graphics.REALTIME_REFLECTIONS = bool.Parse(realtimeReflections);
                }
                SettingJsonLoader.Loader.GetValue("Tesselation", out string tesselation);
                // Profile ids are checked against the database before use. A saved id with no
                // matching profile, or a missing key, falls back to DefaultProfileId; a saved "5"
                // with no profile 5 becomes the default. The same pattern repeats for shadow
                // resolution, shadow distance, light, LOD and particle profiles.
                if (SettingJsonLoader.Loader.GetValue("Antyaliasing", out string antyaliasig))
                {
                    var profileId = int.Parse(antyaliasig);
                    
                    if (database.AntialiasingProfileSettingsFile.IsProfileExist(profileId))
                    {
                        Values.Graphics.ANTYALIASING_PROFILE = profileId;
                    }
                    else
                    {
                        Values.Graphics.ANTYALIASING_PROFILE = database.AntialiasingProfileSettingsFile.DefaultProfileId;
                    }
                }
                else
                {
                    Values.Graphics.ANTYALIASING_PROFILE = database.AntialiasingProfileSettingsFile.DefaultProfileId;
                }
                if (SettingJsonLoader.Loader.GetValue("ShadowsResolution", out string shadowsResolution))
                {
                    var profileId = int.Parse(shadowsResolution);

                    if (database.ShadowResolutionProfileSettingsFile.IsProfileExist(profileId))
                    {
                        Values.Graphics.SHADOWS_RESOLUTION_PROFILE = profileId;
                    }
                    else
                    {
                        Values.Graphics.SHADOWS_RESOLUTION_PROFILE = database.ShadowResolutionProfileSettingsFile.DefaultProfileId;
                    }
                }
                else
                {
                    Values.Graphics.SHADOWS_RESOLUTION_PROFILE = database.ShadowResolutionProfileSettingsFile.DefaultProfileId;
                }


                if (SettingJsonLoader.Loader.GetValue("ShadowsDistance", out string shadowsDistance))
                {
                    var profileId = int.Parse(shadowsDistance);

                    if (database.ShadowDistanceProfileSettingsFile.IsProfileExist(profileId))
                    {
                        Values.Graphics.SHADOWS_DISTANCE_PROFILE = profileId;
                    }
                    else
                    {
                        Values.Graphics.SHADOWS_DISTANCE_PROFILE = database.ShadowDistanceProfileSettingsFile.DefaultProfileId;
                    }
                }
                else
                {
                    Values.Graphics.SHADOWS_DISTANCE_PROFILE = database.ShadowDistanceProfileSettingsFile.DefaultProfileId;
                }


                if (SettingJsonLoader.Loader.GetValue("LightProfile", out string lightProfile))
                {
                    var profileId = int.Parse(lightProfile);

                    if (database.LightProfileSettingsFile.IsProfileExist(profileId))
                    {
                        Values.Graphics.LIGHT_PROFILE = profileId;
                    }
                    else
                    {
                        Values.Graphics.LIGHT_PROFILE = database.LightProfileSettingsFile.DefaultProfileId;
                    }
                }
                else
                {
                    Values.Graphics.LIGHT_PROFILE = database.LightProfileSettingsFile.DefaultProfileId;
                }


                if (SettingJsonLoader.Loader.GetValue("LODProfile", out string lODProfile))
                {
                    var profileId = int.Parse(lODProfile);

                    if (database.LODProfileSettingsFile.IsProfileExist(profileId))
                    {
                        Values.Graphics.LOD_PROFILE = profileId;
                    }
                    else
                    {
                        Values.Graphics.LOD_PROFILE = database.LODProfileSettingsFile.DefaultProfileId;
                    }
                }
                else
                {
                    Values.Graphics.LOD_PROFILE = database.LODProfileSettingsFile.DefaultProfileId;
                }


                if (SettingJsonLoader.Loader.GetValue("ParticleProfile", out string particleProfile))
                {
                    var profileId = int.Parse(particleProfile);

                    if (database.ParticleProfileSettingsFile.IsProfileExist(profileId))
                    {
                        Values.Graphics.PARTICLE_PROFILE = profileId;
                    }
                    else
                    {
                        Values.Graphics.PARTICLE_PROFILE = database.ParticleProfileSettingsFile.DefaultProfileId;
                    }
                }
                else
                {
                    Values.Graphics.PARTICLE_PROFILE = database.ParticleProfileSettingsFile.DefaultProfileId;
                }

                // Unlike the profile ids, these plain indexes fall back to 0 when their key is
                // missing and are not checked against any range.
                if (SettingJsonLoader.Loader.GetValue("AnisotropicFiltering", out string anisotropicFiltering))
                {
                    Values.Graphics.ANISOTROPIC_FILTERING = int.Parse(anisotropicFiltering);
                }
                else
                {
                    Values.Graphics.ANISOTROPIC_FILTERING = 0;
                }

                if (SettingJsonLoader.Loader.GetValue("WeatherQuality", out string weatherQuality))
                {
                    Values.Graphics.WEATHER_QUALITY = int.Parse(weatherQuality);
                }
                else
                {
                    Values.Graphics.WEATHER_QUALITY = 0;
                }

                if (SettingJsonLoader.Loader.GetValue("TerrainLevel", out string terrainLevel))
                {
                    Values.Graphics.TERRAIN_LEVEL = int.Parse(terrainLevel);
                }
                else
                {
                    Values.Graphics.TERRAIN_LEVEL = 0;
                }

                if (SettingJsonLoader.Loader.GetValue("TerrainDetails", out string terrainDetails))
                {
                    Values.Graphics.TERRAIN_DETAILS = int.Parse(terrainDetails);
                }
                else
                {
                    Values.Graphics.TERRAIN_DETAILS = 0;
                }


                if (SettingJsonLoader.Loader.GetValue("ViewDistance", out string viewdistance))
                {
                    Values.Graphics.VIEW_DISTANCE = int.Parse(viewdistance);
                }
                else
                {
                    Values.Graphics.VIEW_DISTANCE = 0;
                } 
            }
            else
            {
                // The preset index is used as given, so it must be a valid qualityProfiles index
                // at this point.
                LoadQualityOptionsFromProfile(Values.Graphics.QUALITY);
            }
        }

        /// <summary>
        /// Also reachable from the component's context menu in the editor.
        /// </summary>
        [ContextMenu("refresh")]
        public void RefreshUI()
        {
            // Kept true for the whole method so handlers fired by the assignments below are not
            // treated as user edits; it is cleared at the end.
            isFullQualityChange = true;

            // Each assignment is followed by RefreshShownValue so the caption matches the stored
            // position.
            resolutionDropdown.value = Values.Graphics.RESOLUTION;
            resolutionDropdown.RefreshShownValue();
            fullScreenMode.value = Values.Graphics.FULLSCREEN;
            fullScreenMode.RefreshShownValue();

            // The custom profile has no dropdown position, so only the caption text is replaced
            // and qualityDropdown.value keeps its last preset position.
            if (SavedProfileIsCustom())
            {
                qualityDropdown.captionText.text = customProfile.GetTranslationName();
            }
            else
            {
                qualityDropdown.value = Values.Graphics.QUALITY;
                qualityDropdown.RefreshShownValue();
            }

            vSync.value = Values.Graphics.V_SYNC;
            vSync.RefreshShownValue();

            textureQuality.value = Values.Graphics.TEXTURE_QUALITY;
            textureQuality.RefreshShownValue();
            terrainDetails.value = Values.Graphics.TERRAIN_DETAILS;
            terrainDetails.RefreshShownValue();

            terrainLevel.value = Values.Graphics.TERRAIN_LEVEL;
            terrainLevel.RefreshShownValue();
            viewDistance.value = Values.Graphics.VIEW_DISTANCE;
            viewDistance.RefreshShownValue();

            shadows.value = Values.Graphics.SHADOWS;
            shadows.RefreshShownValue();
            // Profile-based settings store profile ids, so each id is converted to its dropdown
            // position before being shown; the plain settings store the position itself.
            shadowsResolutionsDropdawn.value = database.ShadowResolutionProfileSettingsFile.ConvertProfileIdToUIDropdanValue(Values.Graphics.SHADOWS_RESOLUTION_PROFILE);
            shadowsResolutionsDropdawn.RefreshShownValue();

            shadowsDistanceDropdawn.value = database.ShadowDistanceProfileSettingsFile.ConvertProfileIdToUIDropdanValue(Values.Graphics.SHADOWS_DISTANCE_PROFILE);
            shadowsDistanceDropdawn.RefreshShownValue();

            postProcessingQuality.value = Values.Graphics.POSTPROCESSING_QUALITY;
            postProcessingQuality.RefreshShownValue();

            // Toggle.isOn also raises its change event when the state differs, and
            // isFullQualityChange covers it the same way.
            softParticles.isOn = Values.Graphics.SOFT_PARTICLES;

            alwaysRenderEnviromentToogle.isOn = Values.Graphics.ALWAYS_RENDER_ENVIROMENT;

            realtimeReflections.isOn = Values.Graphics.REALTIME_REFLECTIONS;

            antialiasingDropdown.value = database.AntialiasingProfileSettingsFile.ConvertProfileIdToUIDropdanValue(Values.Graphics.ANTYALIASING_PROFILE);
            antialiasingDropdown.RefreshShownValue();

            frameLimit.value = Values.Graphics.FRAME_LIMIT;
            frameLimit.RefreshShownValue();

            lightProfilesDropdawn.value = database.LightProfileSettingsFile.ConvertProfileIdToUIDropdanValue(Values.Graphics.LIGHT_PROFILE);
            lightProfilesDropdawn.RefreshShownValue();

            lODProfilesDropdawn.value = database.LODProfileSettingsFile.ConvertProfileIdToUIDropdanValue(Values.Graphics.LOD_PROFILE);
            lODProfilesDropdawn.RefreshShownValue();

            particleProfilesDropdawn.value = database.ParticleProfileSettingsFile.ConvertProfileIdToUIDropdanValue(Values.Graphics.PARTICLE_PROFILE);
            particleProfilesDropdawn.RefreshShownValue();

            anisotropicFilteringDropdawn.value = Values.Graphics.ANISOTROPIC_FILTERING;
            anisotropicFilteringDropdawn.RefreshShownValue();

            weatherQualityDropdawn.value = Values.Graphics.WEATHER_QUALITY;
            weatherQualityDropdawn.RefreshShownValue();

            // activeProfile is filled only while still null, so a choice already made by
            // ChangedQuality or SetCustomProfile survives later refreshes.
            if (!activeProfile)
            {
                if (SavedProfileIsCustom())
                {
                    activeProfile = customProfile;
                }
                else
                {
                    activeProfile = qualityProfiles[Values.Graphics.QUALITY];
                }
            }

            isFullQualityChange = false;
        }

        /// <summary>
        /// Applies every stored value in one pass. Unlike the Changed* handlers, it saves nothing.
        /// </summary>
        public void ApplySettings()
        {
            // Sets the fullscreen mode first, so the flag and Screen.fullScreenMode follow the
            // stored index before the resolution is requested.
            ApplyFullScreenMode();

            try
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
                fittableResolutions[Values.Graphics.RESOLUTION].height, (FullScreenMode)Values.Graphics.FULLSCREEN, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
            catch
            {
                // Reached when the FullScreenMode overload throws. The same size and refresh rate
                // are requested through the overload whose third argument is a bool. The dropdown
                // field passed there converts through UnityEngine.Object's implicit bool operator,
                // which gives true while the dropdown object exists.
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
                fittableResolutions[Values.Graphics.RESOLUTION].height, fullScreenMode, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }


            // SetQualityLevel replaces every QualitySettings value with those of the chosen engine
            // level, so it has to run before the individual overrides that follow; in the reverse
            // order it would undo them.
            QualitySettings.SetQualityLevel(Values.Graphics.QUALITY); //base UnityLogic
            QualitySettings.vSyncCount = Values.Graphics.V_SYNC;
            QualitySettings.masterTextureLimit = Values.Graphics.TEXTURE_QUALITY;
            QualitySettings.shadows = (ShadowQuality)Values.Graphics.SHADOWS;
            QualitySettings.shadowResolution = database.ShadowResolutionProfileSettingsFile.GetShadowResolutionByProfileId(Values.Graphics.SHADOWS_RESOLUTION_PROFILE);
            QualitySettings.shadowmaskMode = database.ShadowResolutionProfileSettingsFile.GetShadowmaskModeByProfileId(Values.Graphics.SHADOWS_RESOLUTION_PROFILE);
            QualitySettings.shadowDistance = database.ShadowDistanceProfileSettingsFile.GetDistanceByProfileId(Values.Graphics.SHADOWS_DISTANCE_PROFILE);
            QualitySettings.shadowNearPlaneOffset = database.ShadowDistanceProfileSettingsFile.GetNearPlaneOffsetByProfileId(Values.Graphics.SHADOWS_DISTANCE_PROFILE);
            QualitySettings.softParticles = Values.Graphics.SOFT_PARTICLES;
            QualitySettings.realtimeReflectionProbes = Values.Graphics.REALTIME_REFLECTIONS;
            QualitySettings.pixelLightCount = database.LightProfileSettingsFile.GetPixelLightCountByProfileId(Values.Graphics.LIGHT_PROFILE);
            QualitySettings.lodBias = database.LODProfileSettingsFile.GetBiasByProfileId(Values.Graphics.LOD_PROFILE);
            QualitySettings.particleRaycastBudget = database.ParticleProfileSettingsFile.GetRaycastBudgetByProfileId(Values.Graphics.PARTICLE_PROFILE);
            QualitySettings.anisotropicFiltering = (AnisotropicFiltering)Values.Graphics.ANISOTROPIC_FILTERING;
            QualitySettings.antiAliasing = database.AntialiasingProfileSettingsFile.GetQualitySettingAntialiasingByProfileId(Values.Graphics.ANTYALIASING_PROFILE);

            // The events are static, so every subscriber receives the values whichever instance
            // applies them; each invoke is skipped when nothing is subscribed.
            OnAntialiasingChanged?.Invoke(database.AntialiasingProfileSettingsFile.GetAntialiasingSetterModeByProfileId(Values.Graphics.ANTYALIASING_PROFILE));
            OnLightProfileChanged?.Invoke(Values.Graphics.LIGHT_PROFILE);
            OnLODProfileChanged?.Invoke(Values.Graphics.LOD_PROFILE);
            OnAlwaysRenderEnviromentChanged?.Invoke(Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
            OnWeatherQualityLevelChanged?.Invoke((QualityController.WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);

            // These helpers read Values.Graphics themselves, so they run after the stored values
            // are final.
            ChangeViewDistance();
            ChangeTerrainDetails();
            ChangeTerrainLevel();

            // Position 7 is the eighth option, the translated maximum, and -1 asks Unity for its
            // platform default rate. Any other position parses its option text: position 4 gives
            // "90" and a 90 frame target. The options must already be set up, or the indexing
            // below fails.
            if (Values.Graphics.FRAME_LIMIT == 7)
            {
                Application.targetFrameRate = -1;
            }
            else
            {
                Application.targetFrameRate = int.Parse(frameLimit.options[Values.Graphics.FRAME_LIMIT].text);
            }
        }
    
        /// <summary>
        /// Fills every control's option list and runs at the start of both LoadSettings and
        /// SetDefaultSettings. Each Setup* method clears its list before adding, so calling this
        /// again does not duplicate options.
        /// </summary>
        void PrepareDropdowns()
        {
            SetupQuality();
            SetupResolutions();
            SetupFullScreenMode();
            SetupVsync();
            SetupTextureQuality();
            SetupShadows();
            SetupShadowsResolution();
            SetupLightProfiles();
            SetupLODProfiles();
            SetupParticleProfiles();
            SetupAnisotropicFiltering();
            SetupWeatherQuality();
            SetupShadowsDistance();
            SetupPostprocessingQuality();
            SetupFrameLimit();
            SetupAntyaliasing();
            SetupViewDistance();
            SetupTerrainDetails();
            SetupTerrainLevel();
        }

        #region Resolution
        /// <summary>
        /// Keeps one entry per distinct mode, skipping any resolution that compares equal to one
        /// already kept, and adds a label such as "1920 x 1080 60 Hz" for each. A dropdown position
        /// and an index into fittableResolutions therefore name the same mode.
        /// </summary>
        void SetupResolutions()
        {
            resolutions = Screen.resolutions;
            resolutionDropdown.options.Clear();
            fittableResolutions.Clear();

            foreach (Resolution res in resolutions)
            {
                if (!fittableResolutions.Contains(res))
                {
                    fittableResolutions.Add(res);

                    resolutionDropdown.options.Add(new TMP_Dropdown.OptionData()
                    {
                        text = res.width.ToString() + " x " + res.height.ToString() + " " + res.refreshRate.ToString() + " Hz"
                    });
                }
            }
        }

        /// <summary>
        /// The mode is saved by width, height and refresh rate rather than by list index, so
        /// LoadResolution can find it again even if the list built on the next start differs.
        /// </summary>
        void SaveResolution()
        {
            SettingJsonLoader.Loader.SaveValue("ResolutionW", fittableResolutions[Values.Graphics.RESOLUTION].width.ToString());
            SettingJsonLoader.Loader.SaveValue("ResolutionH", fittableResolutions[Values.Graphics.RESOLUTION].height.ToString());
            SettingJsonLoader.Loader.SaveValue("ResolutionR", fittableResolutions[Values.Graphics.RESOLUTION].refreshRate.ToString());
        }

        /// <summary>
        /// Missing keys leave 0, which matches no listed mode. If several entries match all three
        /// values the last one wins. When none matches, the last entry of fittableResolutions is
        /// used, and an empty list leaves -1.
        /// </summary>
        void LoadResolution()
        {
            int w = 0, h = 0, r = 0;

            if (SettingJsonLoader.Loader.GetValue("ResolutionW", out string width))
            {
                w = int.Parse(width);
            }

            if (SettingJsonLoader.Loader.GetValue("ResolutionH", out string height))
            {
                h = int.Parse(height);
            }

            if (SettingJsonLoader.Loader.GetValue("ResolutionR", out string refresh))
            {
                r = int.Parse(refresh);
            }

            bool resFinded = false;
            for (int i = 0; i < fittableResolutions.Count; i++)
            {
                if (fittableResolutions[i].width == w)
                {
                    if (fittableResolutions[i].height == h)
                    {
                        if (fittableResolutions[i].refreshRate == r)
                        {
                            resFinded = true;
                            Values.Graphics.RESOLUTION = i;
                        }

                    }
                }
            }
            if (resFinded == false)
            {
                Values.Graphics.RESOLUTION = fittableResolutions.Count - 1;
            }
        }

        /// <summary>
        /// When no mode matches the three values, the stored index keeps its previous value, and
        /// that value is saved and applied.
        /// </summary>
        void SetDefaultResolution(int widht, int hight, int refresh)
        {
            for (int i = 0; i < fittableResolutions.Count; i++)
            {
                if (fittableResolutions[i].width == widht)
                {
                    if (fittableResolutions[i].height == hight)
                    {
                        if (fittableResolutions[i].refreshRate == refresh)
                        {
                            Values.Graphics.RESOLUTION = i;
                        }

                    }
                }
            }
            SaveResolution();

            try
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
               fittableResolutions[Values.Graphics.RESOLUTION].height, (FullScreenMode)Values.Graphics.FULLSCREEN, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
            catch
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
               fittableResolutions[Values.Graphics.RESOLUTION].height, fullScreenMode, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
        }
        /// <summary>
        /// Records the current index in previousResolution before choosing the last entry of
        /// fittableResolutions as the default.
        /// </summary>
        void SetDefaultResolution()
        {
            previousResolution = Values.Graphics.RESOLUTION;
            Values.Graphics.RESOLUTION = fittableResolutions.Count - 1;
            SaveResolution();

            try
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
               fittableResolutions[Values.Graphics.RESOLUTION].height, (FullScreenMode)Values.Graphics.FULLSCREEN, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
            catch
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
               fittableResolutions[Values.Graphics.RESOLUTION].height, fullScreenMode, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
        }

        /// <summary>
        /// Writes previousResolution back, saves it as width, height and refresh rate, and applies
        /// it with the same fallback as ApplySettings.
        /// </summary>
        void SetPreviousResolution()
        {
            Values.Graphics.RESOLUTION = previousResolution;
            SaveResolution();

            try
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
               fittableResolutions[Values.Graphics.RESOLUTION].height, (FullScreenMode)Values.Graphics.FULLSCREEN, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
            catch
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
               fittableResolutions[Values.Graphics.RESOLUTION].height, fullScreenMode, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
        }
        #endregion

        /// <summary>
        /// The dropdown position is used as the fittableResolutions index because SetupResolutions
        /// built both in the same order. This handler does not switch to the custom profile.
        /// </summary>
        public void ChangedResolution()
        {
            Values.Graphics.RESOLUTION = resolutionDropdown.value;
            SaveResolution();
            try
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
                fittableResolutions[Values.Graphics.RESOLUTION].height, (FullScreenMode)Values.Graphics.FULLSCREEN, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
            catch
            {
                Screen.SetResolution(fittableResolutions[Values.Graphics.RESOLUTION].width,
                fittableResolutions[Values.Graphics.RESOLUTION].height, fullScreenMode, fittableResolutions[Values.Graphics.RESOLUTION].refreshRate);
            }
        }

        #region Quality

        /// <summary>
        /// Option i is the translated name of qualityProfiles[i], so the quality index works both
        /// as a dropdown position and as a list index.
        /// </summary>
        void SetupQuality()
        {
            qualityDropdown.options.Clear();
            for (int i = 0; i < qualityProfiles.Count; i++)
            {
                qualityDropdown.options.Add(new TMP_Dropdown.OptionData() { text = qualityProfiles[i].GetTranslationName() });
            }
        }

        void SetDefaultQuality()
        {
            Values.Graphics.QUALITY = (int)defaultQuality;
            SettingJsonLoader.Loader.SaveValue("Quality", Values.Graphics.QUALITY.ToString());
            LoadQualityOptionsFromProfile(Values.Graphics.QUALITY);
        }

        /// <summary>
        /// Saves the current quality index and reloads the individual options from that preset.
        /// </summary>
        void SetPreviousQuality()
        {
            SettingJsonLoader.Loader.SaveValue("Quality", Values.Graphics.QUALITY.ToString());
            LoadQualityOptionsFromProfile(Values.Graphics.QUALITY);
        }

        /// <summary>
        /// Copies every option a preset defines into Values.Graphics; it neither saves nor applies
        /// anything. Vsync, frame limit, fullscreen and resolution are not part of a preset and
        /// stay as they are.
        /// </summary>
        void LoadQualityOptionsFromProfile(int currentQuality)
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
        /// Preset values are loaded before RefreshUI so that the refreshed controls show them, and
        /// RefreshUI's isFullQualityChange flag stops those updates from switching back to custom.
        /// The static events then carry the preset's antialiasing, light, LOD, environment and
        /// weather values to their listeners.
        /// </summary>
        public void ChangedQuality()
        {
            LoadQualityOptionsFromProfile(qualityDropdown.value);
            Values.Graphics.QUALITY = qualityDropdown.value;
            activeProfile = qualityProfiles[Values.Graphics.QUALITY];

            QualitySettings.SetQualityLevel(Values.Graphics.QUALITY);

            SettingJsonLoader.Loader.SaveValue("Quality", Values.Graphics.QUALITY.ToString());
            RefreshUI();

            OnAntialiasingChanged?.Invoke(database.AntialiasingProfileSettingsFile.GetAntialiasingSetterModeByProfileId(Values.Graphics.ANTYALIASING_PROFILE));
            OnLightProfileChanged?.Invoke(Values.Graphics.LIGHT_PROFILE);
            OnLODProfileChanged?.Invoke(Values.Graphics.LOD_PROFILE);
            OnAlwaysRenderEnviromentChanged?.Invoke(Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
            OnWeatherQualityLevelChanged?.Invoke((QualityController.WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);

            // GameEvents is told of the new quality index only when that singleton exists.
            if (MonoSingleton<GameEvents>.Instance)
            {
                MonoSingleton<GameEvents>.Instance.CallOnQualityChanged(Values.Graphics.QUALITY);
            }
        }

        private bool IsCustomProfile()
        {
          // A user edit switches to custom only once: after that, activeProfile is customProfile
          // and this stays true until a preset is chosen or restored by SetPreviousSettings.
          // isFullQualityChange covers the control updates made by RefreshUI.
          return activeProfile == customProfile || isFullQualityChange;
        }

        /// <summary>
        /// -1 is the value SetCustomProfile stores; any other value is read as a qualityProfiles
        /// index.
        /// </summary>
        private bool SavedProfileIsCustom()
        {
            return Values.Graphics.QUALITY == -1;
        }

        /// <summary>
        /// Switching to custom relabels the quality dropdown, saves -1 and swaps activeProfile. The
        /// option values already in Values.Graphics stay, so the edit in progress starts from the
        /// former preset's values.
        /// </summary>
        private void SetCustomProfile()
        {
            if (!activeProfile)
            {
                return;
            }

            qualityDropdown.captionText.text = customProfile.GetTranslationName();

            SettingJsonLoader.Loader.SaveValue("Quality", (-1).ToString());
            Values.Graphics.QUALITY = -1;

            activeProfile = customProfile;
        }

        /// <summary>
        /// The chosen position is written straight to QualitySettings.masterTextureLimit. The order
        /// full, half, quarter, eighth therefore matches limits 0 to 3, where each step halves
        /// texture resolution.
        /// </summary>
        void SetupTextureQuality()
        {
            textureQuality.options.Clear();
            textureQuality.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.FullResolution) });
            textureQuality.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.HalfResolution) });
            textureQuality.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.QuarterResolution) });
            textureQuality.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.EighthResolution) });
        }

        /// <summary>
        /// Like the other option handlers, it leaves the preset unless the profile is already
        /// custom or RefreshUI is running, then stores, applies and saves the value.
        /// </summary>
        public void ChangedTextureQuality()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.TEXTURE_QUALITY = textureQuality.value;
            QualitySettings.masterTextureLimit = Values.Graphics.TEXTURE_QUALITY;
            SettingJsonLoader.Loader.SaveValue("TextureQuality", Values.Graphics.TEXTURE_QUALITY.ToString());
        }

        #endregion

        #region Light
        void SetupLightProfiles()
        {
            lightProfilesDropdawn.options.Clear();

            // Labels come from the database's translation keys in its own order;
            // ConvertUIDropdanValueToProfileId later maps a chosen position back to a profile id.
            foreach (var elementTranslation in database.LightProfileSettingsFile.GetElementsTranslationsKeys())
            {
                lightProfilesDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(elementTranslation) });
            }
        }

        /// <summary>
        /// The light profile is applied as a pixel light count and also broadcast through
        /// OnLightProfileChanged.
        /// </summary>
        public void ChangedLightProfile()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.LIGHT_PROFILE = database.LightProfileSettingsFile.ConvertUIDropdanValueToProfileId(lightProfilesDropdawn.value);

            QualitySettings.pixelLightCount = database.LightProfileSettingsFile.GetPixelLightCountByProfileId(Values.Graphics.LIGHT_PROFILE);

            OnLightProfileChanged?.Invoke(Values.Graphics.LIGHT_PROFILE);
            SettingJsonLoader.Loader.SaveValue("LightProfile", Values.Graphics.LIGHT_PROFILE.ToString());
        }

        #endregion

        #region LOD
        void SetupLODProfiles()
        {
            lODProfilesDropdawn.options.Clear();

            foreach (var elementTranslation in database.LODProfileSettingsFile.GetElementsTranslationsKeys())
            {
                lODProfilesDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(elementTranslation) });
            }
        }

        public void ChangedLODProfile()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            // The dropdown position is converted to a LOD profile id, and that id selects the bias
            // from the LOD table.
            Values.Graphics.LOD_PROFILE = database.LODProfileSettingsFile.ConvertUIDropdanValueToProfileId(lODProfilesDropdawn.value);
            QualitySettings.lodBias = database.LODProfileSettingsFile.GetBiasByProfileId(Values.Graphics.LOD_PROFILE);

            SettingJsonLoader.Loader.SaveValue("LODProfile", Values.Graphics.LOD_PROFILE.ToString());
        }

        #endregion

        #region Paritcle
        void SetupParticleProfiles()
        {
            particleProfilesDropdawn.options.Clear();

            foreach (var elementTranslation in database.ParticleProfileSettingsFile.GetElementsTranslationsKeys())
            {
                particleProfilesDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(elementTranslation) });
            }
        }

        public void ChangedParticleProfile()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            // The particle profile id selects QualitySettings.particleRaycastBudget from the
            // particle table.
            Values.Graphics.PARTICLE_PROFILE = database.ParticleProfileSettingsFile.ConvertUIDropdanValueToProfileId(particleProfilesDropdawn.value);
            QualitySettings.particleRaycastBudget = database.ParticleProfileSettingsFile.GetRaycastBudgetByProfileId(Values.Graphics.PARTICLE_PROFILE);

            SettingJsonLoader.Loader.SaveValue("ParticleProfile", Values.Graphics.PARTICLE_PROFILE.ToString());
        }
        #endregion

        #region Anisotropic Filtering
        /// <summary>
        /// Positions 0, 1 and 2 are cast to Unity's AnisotropicFiltering enum, whose Disable,
        /// Enable and ForceEnable have those values, so the labels must keep this order.
        /// </summary>
        private void SetupAnisotropicFiltering()
        {
            anisotropicFilteringDropdawn.options.Clear();
            anisotropicFilteringDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Disabled) });
            anisotropicFilteringDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.PerTexture) });
            anisotropicFilteringDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.ForcedOn) });
        }

        public void ChangedAnisotropicFiltering()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.ANISOTROPIC_FILTERING = anisotropicFilteringDropdawn.value;

            QualitySettings.anisotropicFiltering = (AnisotropicFiltering)Values.Graphics.ANISOTROPIC_FILTERING;
            SettingJsonLoader.Loader.SaveValue("AnisotropicFiltering", Values.Graphics.ANISOTROPIC_FILTERING.ToString());
        }
        #endregion

        #region Weather Quality
        private void SetupWeatherQuality()
        {
            weatherQualityDropdawn.options.Clear();
            weatherQualityDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Low) });
            weatherQualityDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Simple) });
            weatherQualityDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Normal) });
            weatherQualityDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Good) });
            weatherQualityDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Fantastic) });
        }

        /// <summary>
        /// Weather quality has no QualitySettings counterpart; it takes effect only by raising
        /// OnWeatherQualityLevelChanged, with the position cast to
        /// QualityController.WeatherQualityLevel.
        /// </summary>
        public void ChangedWeatherQuality()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.WEATHER_QUALITY = weatherQualityDropdawn.value;
            OnWeatherQualityLevelChanged?.Invoke((QualityController.WeatherQualityLevel)Values.Graphics.WEATHER_QUALITY);
            SettingJsonLoader.Loader.SaveValue("WeatherQuality", Values.Graphics.WEATHER_QUALITY.ToString());
        }
        #endregion

        #region Shadows
        /// <summary>
        /// Positions 0, 1 and 2 are cast to ShadowQuality, whose Disable, HardOnly and All have
        /// those values.
        /// </summary>
        void SetupShadows()
        {
            shadows.options.Clear();
            shadows.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Disable) });
            shadows.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.HardShadows) });
            shadows.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.HardAndSoftShadows) });
        }

        public void ChangedShadows()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.SHADOWS = shadows.value;
            QualitySettings.shadows = (ShadowQuality)Values.Graphics.SHADOWS;
            SettingJsonLoader.Loader.SaveValue("Shadows", Values.Graphics.SHADOWS.ToString());

            // After applying, the resolution and distance dropdowns are enabled or disabled to
            // follow whether shadows are on.
            ManageShadowsComponentsInteraction();
        }

        void SetupShadowsResolution()
        {
            shadowsResolutionsDropdawn.options.Clear();

            foreach (var elementTranslation in database.ShadowResolutionProfileSettingsFile.GetElementsTranslationsKeys())
            {
                shadowsResolutionsDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(elementTranslation) });
            }
        }

        public void ChangedShadowsResolution()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            // One profile id sets both the shadow map resolution and the shadowmask mode.
            Values.Graphics.SHADOWS_RESOLUTION_PROFILE = database.ShadowResolutionProfileSettingsFile.ConvertUIDropdanValueToProfileId(shadowsResolutionsDropdawn.value);

            QualitySettings.shadowResolution = database.ShadowResolutionProfileSettingsFile.GetShadowResolutionByProfileId(Values.Graphics.SHADOWS_RESOLUTION_PROFILE);
            QualitySettings.shadowmaskMode = database.ShadowResolutionProfileSettingsFile.GetShadowmaskModeByProfileId(Values.Graphics.SHADOWS_RESOLUTION_PROFILE);
            SettingJsonLoader.Loader.SaveValue("ShadowsResolution", Values.Graphics.SHADOWS_RESOLUTION_PROFILE.ToString());
        }

        void SetupShadowsDistance()
        {
            shadowsDistanceDropdawn.options.Clear();

            foreach (var elementTranslation in database.ShadowDistanceProfileSettingsFile.GetElementsTranslationsKeys())
            {
                shadowsDistanceDropdawn.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(elementTranslation) });
            }
        }

        public void ChangedShadowsDistance()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            // One profile id sets both shadowDistance and shadowNearPlaneOffset.
            Values.Graphics.SHADOWS_DISTANCE_PROFILE = database.ShadowDistanceProfileSettingsFile.ConvertUIDropdanValueToProfileId(shadowsDistanceDropdawn.value);

            QualitySettings.shadowDistance = database.ShadowDistanceProfileSettingsFile.GetDistanceByProfileId(Values.Graphics.SHADOWS_DISTANCE_PROFILE);
            QualitySettings.shadowNearPlaneOffset = database.ShadowDistanceProfileSettingsFile.GetNearPlaneOffsetByProfileId(Values.Graphics.SHADOWS_DISTANCE_PROFILE);
            SettingJsonLoader.Loader.SaveValue("ShadowsDistance", Values.Graphics.SHADOWS_DISTANCE_PROFILE.ToString());
        }

        /// <summary>
        /// Shadows index 0 is the disabled option. The resolution dropdown's current state stands
        /// for both dropdowns, so the setter runs only when that state needs to flip.
        /// </summary>
        private void ManageShadowsComponentsInteraction()
        {
            if(Values.Graphics.SHADOWS == 0 && shadowsResolutionsDropdawn.interactable)
            {
                SetShadowsComponentsInteraction(false);
            }
            else if(Values.Graphics.SHADOWS != 0 && !shadowsResolutionsDropdawn.interactable)
            {
                SetShadowsComponentsInteraction(true);
            }
        }

        void SetShadowsComponentsInteraction(bool isInteractable)
        {
            shadowsResolutionsDropdawn.interactable = isInteractable;
            shadowsDistanceDropdawn.interactable = isInteractable;
        }

        #endregion

        #region Postprocessing
        /// <summary>
        /// AddRange copies the given elements, so later changes to the caller's list do not change
        /// the registered set; an empty list removes every changer.
        /// </summary>
        public void SetPostProcessQualityChanger(List<PostProcessingQuality> changers)
        {
            postProcessQualityChangers.Clear();
            postProcessQualityChangers.AddRange(changers);
        }

        private void SetupPostprocessingQuality()
        {
            postProcessingQuality.options.Clear();
            postProcessingQuality.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Low) });
            postProcessingQuality.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Normal) });
            postProcessingQuality.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Fantastic) });
        }

        public void ChangedPostprocessing()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.POSTPROCESSING_QUALITY = postProcessingQuality.value;
            SettingJsonLoader.Loader.SaveValue("PostProcessingQuality", Values.Graphics.POSTPROCESSING_QUALITY.ToString());

            // The stored value is saved first, so each changer can read the new quality when its
            // RefreshProfile runs.
            foreach (var postProcessQualityChanger in postProcessQualityChangers)
            {
                postProcessQualityChanger.RefreshProfile();
            }
        }
        #endregion

        #region Vsync
        /// <summary>
        /// Option positions 0 to 2 are written directly to QualitySettings.vSyncCount.
        /// </summary>
        void SetupVsync()
        {
            vSync.options.Clear();

            vSync.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.DontSync) });
            vSync.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.EveryVBlank) });
            vSync.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.EverySecondVBlank) });
        }

        /// <summary>
        /// The value is stored, applied and saved before the custom check, the reverse of most
        /// handlers; the result is the same.
        /// </summary>
        public void ChangedVSync()
        {
            Values.Graphics.V_SYNC = vSync.value;
            SettingJsonLoader.Loader.SaveValue("VSync", Values.Graphics.V_SYNC.ToString());
            QualitySettings.vSyncCount = Values.Graphics.V_SYNC;

            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }
        }
        #endregion

        #region Soft particles
        public void ChangedSoftParticles()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.SOFT_PARTICLES = softParticles.isOn;
            QualitySettings.softParticles = Values.Graphics.SOFT_PARTICLES;
            SettingJsonLoader.Loader.SaveValue("SoftParticles", Values.Graphics.SOFT_PARTICLES.ToString());
        }
        #endregion

        public void ChangedAlwaysRenderEnviroment()
        {
            if(!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.ALWAYS_RENDER_ENVIROMENT = alwaysRenderEnviromentToogle.isOn;

            OnAlwaysRenderEnviromentChanged?.Invoke(Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
            SettingJsonLoader.Loader.SaveValue("AlwaysRenderEnviroment", Values.Graphics.ALWAYS_RENDER_ENVIROMENT.ToString());
        }


        #region Realtime Reflections
        public void ChangedRealtimeReflections()
        {
            if(!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.REALTIME_REFLECTIONS = realtimeReflections.isOn;
            QualitySettings.realtimeReflectionProbes = Values.Graphics.REALTIME_REFLECTIONS;
            SettingJsonLoader.Loader.SaveValue("RealtimeReflections", Values.Graphics.REALTIME_REFLECTIONS.ToString());
        }
        #endregion

        #region Tesselation
        /// <summary>
        /// Stores the toggle state, then rewrites _TessData1 on every listed material: x and y
        /// become 28 and 1 when the toggle is on, or 1 and 0 when it is off, while z and w keep
        /// their material values.
        /// </summary>
        public void ChangeTesselation()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.TESSELATION = tesselation.isOn;

            foreach (var material in tesselationMat)
            {
                tempV4 = material.GetVector("_TessData1");

                if (tesselation.isOn == true)
                {
                    tempV4.x = 28;
                    tempV4.y = 1;
                }
                else
                {
                    tempV4.x = 1;
                    tempV4.y = 0;
                }

                material.SetVector("_TessData1", tempV4);
            }
        }
        #endregion

        #region View distance
        /// <summary>
        /// Positions 0 to 3 select the far clip distance and fog density in ChangeViewDistance.
        /// </summary>
        void SetupViewDistance()
        {
            viewDistance.options.Clear();
            viewDistance.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Low) });
            viewDistance.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Medium) });
            viewDistance.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Default) });
            viewDistance.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Fantastic) });
        }

        /// <summary>
        /// Positions 0 to 3 select the terrain pixel error in ChangeTerrainLevel, from 32 at Low
        /// down to 4 at Fantastic.
        /// </summary>
        void SetupTerrainLevel()
        {
            terrainLevel.options.Clear();
            terrainLevel.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Low) });
            terrainLevel.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Medium) });
            terrainLevel.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Default) });
            terrainLevel.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Fantastic) });
        }

        /// <summary>
        /// The chosen position is stored in TERRAIN_DETAILS, after which ChangeTerrainDetails has
        /// every MaterialsQualityChange in the scene update its materials.
        /// </summary>
        void SetupTerrainDetails()
        {
            terrainDetails.options.Clear();
            terrainDetails.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Off) });
            terrainDetails.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.SettingsParalax) });
            terrainDetails.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Tesselation) });
        }

        /// <summary>
        /// The new distance is applied before the custom check, so the camera changes even when the
        /// profile is being switched.
        /// </summary>
        public void ChangedViewDistance()
        {
            Values.Graphics.VIEW_DISTANCE = viewDistance.value;
            SettingJsonLoader.Loader.SaveValue("ViewDistance", Values.Graphics.VIEW_DISTANCE.ToString());
            ChangeViewDistance();

            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }
        }

        public void ChangedTerrainLevel()
        {
            Values.Graphics.TERRAIN_LEVEL = terrainLevel.value;
            SettingJsonLoader.Loader.SaveValue("TerrainLevel", Values.Graphics.TERRAIN_LEVEL.ToString());
            ChangeTerrainLevel();

            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }
        }

        public void ChangedTerrainDetails()
        {
            Values.Graphics.TERRAIN_DETAILS = terrainDetails.value;
            SettingJsonLoader.Loader.SaveValue("TerrainDetails", Values.Graphics.TERRAIN_DETAILS.ToString());
            ChangeTerrainDetails();

            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

        }

        /// <summary>
        /// FindObjectsOfType returns only active objects, so inactive MaterialsQualityChange
        /// components are not updated by this call.
        /// </summary>
        public void ChangeTerrainDetails()
        {
            MaterialsQualityChange[] materialsChanges = FindObjectsOfType<MaterialsQualityChange>();
            foreach (MaterialsQualityChange mChanger in materialsChanges)
            {
                mChanger.ChangeMaterials();
            }

        }

        /// <summary>
        /// Maps the stored level to a terrain pixel error, where a smaller error draws finer
        /// terrain: 0 gives 32, 1 gives 16, 2 gives 8, 3 gives 4, and any other value falls back to
        /// 8.
        /// </summary>
        public void ChangeTerrainLevel()
        {
            int level = 0;
            switch (Values.Graphics.TERRAIN_LEVEL)
            {
                case 0:
                    level = 32;
                    break;
                case 1:
                    level = 16;
                    break;
                case 2:
                    level = 8;
                    break;
                case 3:
                    level = 4;
                    break;
                default:
                    level = 8;
                    break;
            }


            // The MapMagic object is updated only when both the GameControllerSecond singleton and
            // its MapMagicObject exist. Its tesselation pixel error is 32 at the coarsest level
            // and 16 at every other level, and ApplyTerrainSettings pushes the new values.
            if (MonoSingleton<GameControllerSecond>.Instance && MonoSingleton<GameControllerSecond>.Instance.MapMagicObject)
            {
                MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.terrainSettings.pixelError = level;
                if (level == 32)
                {
                    MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.TesselationpixelError = 32;
                }
                else
                {
                    MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.TesselationpixelError = 16;
                }
                MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.ApplyTerrainSettings();
            }

            // Every active Terrain in the scene gets the same heightmap pixel error, whether or
            // not MapMagic is present.
            UnityEngine.Terrain[] terrains = (UnityEngine.Terrain[])FindObjectsOfType(typeof(UnityEngine.Terrain));
            foreach (UnityEngine.Terrain terrain in terrains)
            {
                terrain.heightmapPixelError = level;
            }
        }


        /// <summary>
        /// Each level sets a far clip distance and a fog density together: 0 gives 500 and 0.007, 1
        /// gives 700 and 0.007, 2 gives 1000 and 0.003, and 3 or any other value gives 1400 and
        /// 0.002.
        /// </summary>
        void ChangeViewDistance()
        {
            float distance = 0;

            switch (Values.Graphics.VIEW_DISTANCE)
            {
                case 0:
                    distance = 500;
                    RenderSettings.fogDensity = 0.007f;
                    break;
                case 1:
                    distance = 700;
                    RenderSettings.fogDensity = 0.007f;
                    break;
                case 2:
                    distance = 1000;
                    RenderSettings.fogDensity = 0.003f;
                    break;
                case 3:
                    distance = 1400;
                    RenderSettings.fogDensity = 0.002f;
                    break;
                default:
                    distance = 1400;
                    RenderSettings.fogDensity = 0.002f;
                    break;
            }

            // Fog density is set even without a world camera; only the clip distance needs one.
            if (GameController.WorldCamera)
            {
                GameController.WorldCamera.farClipPlane = distance;
            }
        }

        #endregion

        #region FPS bubble
        /// <summary>
        /// Seven numeric labels fill positions 0 to 6 and the translated maximum sits at 7.
        /// ApplySettings and ChangedFrameLimit parse the numeric labels with int.Parse, so they
        /// must stay plain integers.
        /// </summary>
        void SetupFrameLimit()
        {
            frameLimit.options.Clear();
            frameLimit.options.Add(new TMP_Dropdown.OptionData() { text = "30" });
            frameLimit.options.Add(new TMP_Dropdown.OptionData() { text = "45" });
            frameLimit.options.Add(new TMP_Dropdown.OptionData() { text = "60" });
            frameLimit.options.Add(new TMP_Dropdown.OptionData() { text = "75" });
            frameLimit.options.Add(new TMP_Dropdown.OptionData() { text = "90" });
            frameLimit.options.Add(new TMP_Dropdown.OptionData() { text = "105" });
            frameLimit.options.Add(new TMP_Dropdown.OptionData() { text = "120" });
            frameLimit.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Max) });
        }

        /// <summary>
        /// The frame limit is not part of a preset, so this handler does not switch to the custom
        /// profile.
        /// </summary>
        public void ChangedFrameLimit()
        {
            Values.Graphics.FRAME_LIMIT = frameLimit.value;
            SettingJsonLoader.Loader.SaveValue("FrameLimit", Values.Graphics.FRAME_LIMIT.ToString());

            if (Values.Graphics.FRAME_LIMIT == 7)
            {
                Application.targetFrameRate = -1;
            }
            else
            {
                Application.targetFrameRate = int.Parse(frameLimit.options[Values.Graphics.FRAME_LIMIT].text);
            }
        }
        #endregion

        #region Anti-aliasing
        /// <summary>
        /// Labels follow the database's translation keys; the stored value is a profile id, not a
        /// dropdown position.
        /// </summary>
        void SetupAntyaliasing()
        {
            antialiasingDropdown.options.Clear();

            foreach (var elementTranslation in database.AntialiasingProfileSettingsFile.GetElementsTranslationsKeys())
            {
                antialiasingDropdown.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(elementTranslation) });
            }
        }


        /// <summary>
        /// One profile id gives both the QualitySettings.antiAliasing value and the mode sent
        /// through OnAntialiasingChanged.
        /// </summary>
        public void ChangedAntyaliasing()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

             Values.Graphics.ANTYALIASING_PROFILE = database.AntialiasingProfileSettingsFile.ConvertUIDropdanValueToProfileId(antialiasingDropdown.value);
            QualitySettings.antiAliasing = database.AntialiasingProfileSettingsFile.GetQualitySettingAntialiasingByProfileId(Values.Graphics.ANTYALIASING_PROFILE);


            OnAntialiasingChanged?.Invoke(database.AntialiasingProfileSettingsFile.GetAntialiasingSetterModeByProfileId(Values.Graphics.ANTYALIASING_PROFILE));

            SettingJsonLoader.Loader.SaveValue("Antyaliasing", Values.Graphics.ANTYALIASING_PROFILE.ToString());
        }
        #endregion

        #region Fullscreen mode
        /// <summary>
        /// Positions match Unity's FullScreenMode values 0 to 3, ExclusiveFullScreen,
        /// FullScreenWindow, MaximizedWindow and Windowed, which ApplyFullScreenMode relies on when
        /// it casts the stored index.
        /// </summary>
        void SetupFullScreenMode()
        {
            fullScreenMode.options.Clear();

            fullScreenMode.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.ExclusiveFullScreen) });
            fullScreenMode.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.FullScreenWindow) });
            fullScreenMode.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.MaximizedWindow) });
            fullScreenMode.options.Add(new TMP_Dropdown.OptionData() { text = Language.Get(KeyTranslation.Windowed) });
        }

        public void ChangedFullScreenMode()
        {
            if (!IsCustomProfile())
            {
                SetCustomProfile();
            }

            Values.Graphics.FULLSCREEN = fullScreenMode.value;
            ApplyFullScreenMode();
            SettingJsonLoader.Loader.SaveValue("Fullscreen", Values.Graphics.FULLSCREEN.ToString());
        }

        /// <summary>
        /// Index 3 is Windowed, and every other mode counts as fullscreen; MaximizedWindow, 2, sets
        /// the flag to true.
        /// </summary>
        void isFullScreenOnCheck()
        {
            //Resets whether it's in full-screen
            if (Values.Graphics.FULLSCREEN != 3)
            {
                isFullscreenOn = true;
            }
            else
            {
                isFullscreenOn = false;
            }
        }

        /// <summary>
        /// Only the mode changes here; the resolution is set separately by ApplySettings and the
        /// resolution methods.
        /// </summary>
        public void ApplyFullScreenMode()
        {
            isFullScreenOnCheck();
            Screen.fullScreenMode = (FullScreenMode)Values.Graphics.FULLSCREEN;
        }
        #endregion

        /// <summary>
        /// The resolution dropdown is the control this group returns as its first selectable.
        /// </summary>
        public Selectable GetFirstSelected()
        {
            return resolutionDropdown;
        }

        /// <summary>
        /// Call this before editing starts: everything SetPreviousSettings restores and
        /// DidSettingsChange compares comes from this snapshot. Texture quality is read from the
        /// engine's masterTextureLimit, and every other field from Values.Graphics.
        /// </summary>
        public void RememberPreviousSettings()
        {
            previousQuality = Values.Graphics.QUALITY;
            previousResolution = Values.Graphics.RESOLUTION;

            previousTextureQuality = QualitySettings.masterTextureLimit;
            previousLightProfile = Values.Graphics.LIGHT_PROFILE;
            previousAntyaliasing = Values.Graphics.ANTYALIASING_PROFILE;
            previousLODProfile = Values.Graphics.LOD_PROFILE;
            previousParticleProfile = Values.Graphics.PARTICLE_PROFILE;
            previousAnisotropicFiltering = Values.Graphics.ANISOTROPIC_FILTERING;
            previousWeatherQuality = Values.Graphics.WEATHER_QUALITY;
            previousShadows = Values.Graphics.SHADOWS;
            previousShadowsResolution = Values.Graphics.SHADOWS_RESOLUTION_PROFILE;
            previousShadowsDistance = Values.Graphics.SHADOWS_DISTANCE_PROFILE;
            previousPostProcessingQuality = Values.Graphics.POSTPROCESSING_QUALITY;
            previousVsync = Values.Graphics.V_SYNC;
            previousSoftParticles = Values.Graphics.SOFT_PARTICLES;
            previousAlwaysRenderEnviroment = Values.Graphics.ALWAYS_RENDER_ENVIROMENT;
            previousRealtimeReflections = Values.Graphics.REALTIME_REFLECTIONS;
            previousViewDistance = Values.Graphics.VIEW_DISTANCE;
            previousTerrainLevel = Values.Graphics.TERRAIN_LEVEL;
            previousTerrainDetails = Values.Graphics.TERRAIN_DETAILS;
            previouSFrameLimit = Values.Graphics.FRAME_LIMIT;
            previousFullScreenMode = Values.Graphics.FULLSCREEN;
        }
    }
}
