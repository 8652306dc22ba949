// Stand-in for the Aura 2 volumetric lighting asset: the camera component with its quality settings and the volume with its injection strengths (nothing is rendered).
using UnityEngine;

namespace Aura2API
{
    /// <summary>Quality preset an AuraCamera's frustum loads.</summary>
    [CreateAssetMenu]
    public class AuraQualitySettings : ScriptableObject { }

    /// <summary>The frustum settings of an AuraCamera; holds the preset last loaded.</summary>
    [System.Serializable]
    public class FrustumSettings
    {
        public AuraQualitySettings qualitySettings;
        public void LoadQualitySettings(AuraQualitySettings settings) => qualitySettings = settings;
    }

    /// <summary>Puts volumetric lighting on the camera it sits on.</summary>
    public class AuraCamera : MonoBehaviour
    {
        public FrustumSettings frustumSettings = new FrustumSettings();
    }

    /// <summary>How strongly a volume injects into the lighting.</summary>
    [System.Serializable]
    public class VolumeInjectionCommonParameters
    {
        public bool enable = true;
        public float strength = 1f;
    }

    [System.Serializable]
    public class VolumeInjectionLightParameters
    {
        public VolumeInjectionCommonParameters injectionParameters = new VolumeInjectionCommonParameters();
    }

    /// <summary>A volume that adds density and light to Aura's lighting.</summary>
    public class AuraVolume : MonoBehaviour
    {
        public VolumeInjectionCommonParameters densityInjection = new VolumeInjectionCommonParameters();
        public VolumeInjectionLightParameters lightInjection = new VolumeInjectionLightParameters();
    }
}
