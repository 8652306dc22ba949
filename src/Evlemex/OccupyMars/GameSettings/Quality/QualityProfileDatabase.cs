/*
 * Editor-created asset that bundles the six per-option profile files behind read-only properties:
 * light, LOD, particle, shadow distance, shadow resolution and antialiasing. A QualityProfile
 * points at one database to offer choices for its stored ids. Any field left unassigned makes that
 * profile's choice list come back empty.
 */
using System;
using UnityEngine;
using Evlemex.OccupyMars.GameSettings.Quality.Light;
using Evlemex.OccupyMars.GameSettings.Quality.LOD;
using Evlemex.OccupyMars.GameSettings.Quality.Particle;
using Evlemex.OccupyMars.GameSettings.Quality.Shadow;
using Evlemex.OccupyMars.GameSettings.Quality.Antialiasings;

namespace Evlemex.OccupyMars.GameSettings.Quality
{
    [Serializable]
    [CreateAssetMenu(fileName = "QualityProfileDatabase", menuName = "Settings/Quality/New database", order = 0)]
    public class QualityProfileDatabase:ScriptableObject
    {
        [SerializeField]
        private LightProfile lightProfileSettingsFile;
        [SerializeField]
        private LODProfile lODProfileSettingsFile;
        [SerializeField]
        private ParticleProfile particleProfileSettingsFile;
        /// <summary>
        /// Shadow distance and shadow resolution are separate files, so a preset picks each one
        /// from its own id list.
        /// </summary>
        [SerializeField]
        private ShadowDistanceProfile shadowDistanceProfileSettingsFile;
        [SerializeField]
        private ShadowResolutionProfile shadowResolutionProfileSettingsFile;
        [SerializeField]
        private AntialiasingProfile antialiasingProfileSettingsFile;

        public LightProfile LightProfileSettingsFile => lightProfileSettingsFile;

        public LODProfile LODProfileSettingsFile => lODProfileSettingsFile;

        public ParticleProfile ParticleProfileSettingsFile => particleProfileSettingsFile;

        public ShadowDistanceProfile ShadowDistanceProfileSettingsFile => shadowDistanceProfileSettingsFile;

        public ShadowResolutionProfile ShadowResolutionProfileSettingsFile => shadowResolutionProfileSettingsFile;

        public AntialiasingProfile AntialiasingProfileSettingsFile => antialiasingProfileSettingsFile;
    }
}
