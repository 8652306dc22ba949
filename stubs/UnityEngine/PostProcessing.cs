// Stand-in for Unity's post-processing stacks (com.unity.postprocessing v2 with its FidelityFX FSR2 option, UnityEngine.Rendering.PostProcessing; and the older v1, UnityEngine.PostProcessing): volumes, layers and profiles keep their settings; no image is processed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
        public bool overrideState;
        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }
    public sealed class FloatParameter : ParameterOverride<float> { }
    public sealed class IntParameter : ParameterOverride<int> { }
    public sealed class BoolParameter : ParameterOverride<bool> { }
    public sealed class ColorParameter : ParameterOverride<Color> { }

    public abstract class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = false };
    }
    public sealed class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }
    public sealed class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public ColorParameter color = new ColorParameter { value = Color.black };
    }
    public sealed class Grain : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter size = new FloatParameter { value = 1f };
        public FloatParameter lumContrib = new FloatParameter { value = 0.8f };
        public BoolParameter colored = new BoolParameter { value = true };
    }
    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter temperature = new FloatParameter { value = 0f };
        public FloatParameter tint = new FloatParameter { value = 0f };
        public FloatParameter saturation = new FloatParameter { value = 0f };
        public FloatParameter contrast = new FloatParameter { value = 0f };
        public FloatParameter postExposure = new FloatParameter { value = 0f };
    }
    public sealed class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter { value = 10f };
        public FloatParameter aperture = new FloatParameter { value = 5.6f };
        public FloatParameter focalLength = new FloatParameter { value = 50f };
    }

    /// <summary>The effects a profile holds, one of each kind, set by the host that builds it.</summary>
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings { outSetting = GetSetting<T>(); return outSetting != null; }
        public bool HasSettings<T>() where T : PostProcessEffectSettings => GetSetting<T>() != null;
        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            if (HasSettings<T>()) throw new InvalidOperationException("Effect already exists in the stack");
            var s = CreateInstance<T>(); settings.Add(s); return s;
        }
        public void RemoveSettings<T>() where T : PostProcessEffectSettings => settings.RemoveAll(s => s is T);
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        PostProcessProfile m_Instance;
        public PostProcessProfile sharedProfile;
        public bool isGlobal;
        public float blendDistance;
        public float weight = 1f;
        public float priority;
        /// <summary>As the engine: the first use gives the volume its own copy of the shared profile.</summary>
        public PostProcessProfile profile
        {
            get
            {
                if (m_Instance != null) return m_Instance;
                m_Instance = ScriptableObject.CreateInstance<PostProcessProfile>();
                if (sharedProfile != null)
                {
                    m_Instance.name = sharedProfile.name + " (Instance)";
                    foreach (var s in sharedProfile.settings) m_Instance.settings.Add((PostProcessEffectSettings)Object.Instantiate(s));
                }
                return m_Instance;
            }
            set => m_Instance = value;
        }
        public bool HasInstantiatedProfile() => m_Instance != null;
    }

    [Serializable]
    public sealed class SubpixelMorphologicalAntialiasing
    {
        public enum Quality { Low, Medium, High }
        public Quality quality = Quality.High;
    }
    [Serializable]
    public sealed class SuperResolution
    {
        public FidelityFX.Fsr2.QualityMode qualityMode = FidelityFX.Fsr2.QualityMode.Quality;
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing, FidelityFXSuperResolution }
        public Antialiasing antialiasingMode;
        public SubpixelMorphologicalAntialiasing subpixelMorphologicalAntialiasing = new SubpixelMorphologicalAntialiasing();
        public SuperResolution superResolution = new SuperResolution();
        public Transform volumeTrigger;
        public LayerMask volumeLayer;
    }
}

namespace FidelityFX.Fsr2
{
    public enum QualityMode { NativeAA = 0, UltraQuality = 1, Quality = 2, Balanced = 3, Performance = 4, UltraPerformance = 5 }
}

namespace UnityEngine.PostProcessing
{
    public abstract class PostProcessingModel
    {
        public bool enabled { get; set; }
    }
    public sealed class AntialiasingModel : PostProcessingModel { }
    public sealed class AmbientOcclusionModel : PostProcessingModel { }
    public sealed class ScreenSpaceReflectionModel : PostProcessingModel { }
    public sealed class DepthOfFieldModel : PostProcessingModel { }
    public sealed class MotionBlurModel : PostProcessingModel { }
    public sealed class EyeAdaptationModel : PostProcessingModel { }
    public sealed class BloomModel : PostProcessingModel { }
    public sealed class ColorGradingModel : PostProcessingModel { }
    public sealed class UserLutModel : PostProcessingModel { }
    public sealed class ChromaticAberrationModel : PostProcessingModel { }
    public sealed class GrainModel : PostProcessingModel { }
    public sealed class VignetteModel : PostProcessingModel { }
    public sealed class DitheringModel : PostProcessingModel { }

    public class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
        public ScreenSpaceReflectionModel screenSpaceReflection = new ScreenSpaceReflectionModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public MotionBlurModel motionBlur = new MotionBlurModel();
        public EyeAdaptationModel eyeAdaptation = new EyeAdaptationModel();
        public BloomModel bloom = new BloomModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public UserLutModel userLut = new UserLutModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public GrainModel grain = new GrainModel();
        public VignetteModel vignette = new VignetteModel();
        public DitheringModel dithering = new DitheringModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
