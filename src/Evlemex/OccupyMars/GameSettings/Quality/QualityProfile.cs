/*
 * Editor-created asset that describes one overall graphics quality preset. Most option groups are
 * stored as profile ids, not list positions, and are matched against the element lists of the
 * profile files in the linked database. The other settings are enums and flags stored directly.
 * Getters expose the raw values, and enum-backed settings are cast to int. The private dropdown
 * builders read option lists from the database so an id can be picked by name, and they return an
 * empty list when the database or that profile file is not assigned.
 */
using System;
using Evlemex.OccupyMars.GameSettings.Quality.Light;
using Evlemex.OccupyMars.GameSettings.Quality.LOD;
using Evlemex.OccupyMars.GameSettings.Quality.Particle;
using Evlemex.OccupyMars.GameSettings.Quality.Shadow;
using Sirenix.OdinInspector;
using UnityEngine;
using Evlemex.OccupyMars.GameSettings.Quality.Antialiasings;

namespace Evlemex.OccupyMars.GameSettings.Quality
{
    [Serializable]
    [CreateAssetMenu(fileName = "QualityProfile", menuName = "Settings/Quality/New profile", order = 0)]
    public class QualityProfile : ScriptableObject
    {
        [SerializeField]
        private KeyTranslation translationNameKey;
        /// <summary>
        /// Only the dropdown builders below read this; the getters do not, so nothing here checks a
        /// preset's ids against the database.
        /// </summary>
        [SerializeField]
        private QualityProfileDatabase database;
        /// <summary>
        /// Profile ids, matched against the element ids of the corresponding database file. Terrain
        /// level, terrain details and view distance have no dropdown builder here.
        /// </summary>
        [SerializeField]
        private int lightProfile;
        [SerializeField]
        private int lODProfile;
        [SerializeField]
        private int terrainLevelProfile;
        [SerializeField]
        private int terrainDetailsProfile;
        [SerializeField]
        private int viewDistanceProfile;
        [SerializeField]
        private int particleProfile;
        [SerializeField]
        private int shadowResolutionProfile;
        [SerializeField]
        private int shadowDistanceProfile;
        [SerializeField]
        private int antialiasingProfile;
        [SerializeField]
        private AnisotropicFiltering anisotropicFiltering;
        /// <summary>
        /// Stored as QualityController's nested WeatherQualityLevel enum, whose five levels run
        /// from LOW to FANTASTIC.
        /// </summary>
        [SerializeField]
        private QualityController.WeatherQualityLevel weatherQualityLevel;
        [SerializeField]
        private bool alwaysRenderEnviroment;
        [SerializeField]
        private bool tesselation;
        /// <summary>
        /// Enum fields; the int getters below return their underlying numeric value.
        /// </summary>
        [SerializeField]
        private TextureCompresion textureQuality;
        [SerializeField]
        private bool softParticle;
        [SerializeField]
        private bool realTimeReflections;
        [SerializeField]
        private Shadows shadows;
        [SerializeField]
        private PostProcessingQuality postProcessingQuality;

        private ValueDropdownList<int> LightProfileValues()
        {
            // Unity objects convert to false when unassigned or destroyed, so a missing database
            // or profile file gives an empty list instead of a null reference error.
            if (database && database.LightProfileSettingsFile)
            {
                return database.LightProfileSettingsFile.GetElementsForInspector();
            }

            return new ValueDropdownList<int>();
        }


        private ValueDropdownList<int> LODProfileValues()
        {
            if (database && database.LODProfileSettingsFile)
            {
                return database.LODProfileSettingsFile.GetElementsForInspector();
            }

            return new ValueDropdownList<int>();
        }

        private ValueDropdownList<int> ParticleProfileValues()
        {
            if (database && database.ParticleProfileSettingsFile)
            {
                return database.ParticleProfileSettingsFile.GetElementsForInspector();
            }

            return new ValueDropdownList<int>();
        }

        private ValueDropdownList<int> ShadowResolutionProfileValues()
        {
            if (database && database.ShadowResolutionProfileSettingsFile)
            {
                return database.ShadowResolutionProfileSettingsFile.GetElementsForInspector();
            }

            return new ValueDropdownList<int>();
        }

        private ValueDropdownList<int> ShadowDistanceProfileValues()
        {
            if (database && database.ShadowDistanceProfileSettingsFile)
            {
                return database.ShadowDistanceProfileSettingsFile.GetElementsForInspector();
            }

            return new ValueDropdownList<int>();
        }

        private ValueDropdownList<int> AntialiasingProfileValues()
        {
            if (database && database.AntialiasingProfileSettingsFile)
            {
                return database.AntialiasingProfileSettingsFile.GetElementsForInspector();
            }

            return new ValueDropdownList<int>();
        }

        /// <summary>
        /// Read-only views of the serialized ids; nothing in this class sets them, so they change
        /// only through the asset itself.
        /// </summary>
        public int LightProfile => lightProfile;

        public int LODProfile => lODProfile;

        public int TerrainLevelProfile => terrainLevelProfile;

        public int TerrainDetailsProfile => terrainDetailsProfile;

        public int ViewDistanceProfile => viewDistanceProfile;

        public int ParticleProfile => particleProfile;

        public int ShadowResolutionProfile => shadowResolutionProfile;

        public int ShadowDistanceProfile => shadowDistanceProfile;

        public int AntialiasingProfile => antialiasingProfile;

        public AnisotropicFiltering AnisotropicFiltering => anisotropicFiltering;

        public bool AlwaysRenderEnviroment => alwaysRenderEnviroment;

        public bool Tesselation => tesselation;

        public QualityController.WeatherQualityLevel WeatherQualityLevel => weatherQualityLevel;

        
        /// <summary>
        /// Looks the key up through Language.Get on every call instead of storing the text.
        /// </summary>
        public string GetTranslationName()
        {
            return Language.Get(translationNameKey);
        }
        /// <summary>
        /// Casts the enum to its underlying int, so renumbering or reordering the enum changes this
        /// result.
        /// </summary>
        public int GetTextureQuality()
        {
            return (int)textureQuality;
        }

        public bool GetSoftParticle()
        {
            return softParticle;
        }

        public bool GetRealTimeReflections()
        {
            return realTimeReflections;
        }

        /// <summary>
        /// Same int cast as the texture getter, applied to the Shadows enum.
        /// </summary>
        public int GetShadows()
        {
            return (int)shadows;
        }

        public int GetPostProcessingQuality()
        {
            return (int)postProcessingQuality;
        }
    }
}
