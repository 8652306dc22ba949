// Stand-in for Unity's Post Processing Stack v2 package (with its FSR2 upscaler): volumes, profiles holding effect settings, the camera layer (nothing is rendered).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>A value an effect overrides when overrideState is on.</summary>
    [Serializable]
    public class ParameterOverride<T>
    {
        public bool overrideState;
        public T value;
        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }

    /// <summary>Base of every effect's settings in a profile.</summary>
    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = true };
    }

    [Serializable] public sealed class ChromaticAberration : PostProcessEffectSettings { public FloatParameter intensity = new FloatParameter(); }
    [Serializable] public sealed class Vignette : PostProcessEffectSettings { public FloatParameter intensity = new FloatParameter(); }
    [Serializable] public sealed class DepthOfField : PostProcessEffectSettings { public FloatParameter focusDistance = new FloatParameter { value = 10f }; }
    [Serializable]
    public sealed class Grain : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
        public FloatParameter size = new FloatParameter { value = 1f };
        public FloatParameter lumContrib = new FloatParameter { value = 0.8f };
    }
    [Serializable]
    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter temperature = new FloatParameter();
        public FloatParameter saturation = new FloatParameter();
    }

    /// <summary>The effects a volume applies; each effect type at most once.</summary>
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            if (HasSettings<T>()) throw new InvalidOperationException("Effect already exists in the stack");
            T effect = CreateInstance<T>();
            settings.Add(effect);
            return effect;
        }

        public bool HasSettings<T>() where T : PostProcessEffectSettings => settings.Exists(s => s is T);

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings) if (s is T t) return t;
            return null;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = GetSetting<T>();
            return outSetting != null;
        }
    }

    /// <summary>Applies its profile, blended by weight, to the cameras whose layer sees it.</summary>
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public float weight = 1f;
        public float priority;
        PostProcessProfile m_Profile;

        /// <summary>The volume's own profile (a copy of sharedProfile on first read, as the engine makes).</summary>
        public PostProcessProfile profile
        {
            get
            {
                if (m_Profile == null && sharedProfile != null) m_Profile = Instantiate(sharedProfile);
                return m_Profile;
            }
            set => m_Profile = value;
        }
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

    /// <summary>Sits on a camera: its antialiasing and upscaler settings.</summary>
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing, FidelityFXSuperResolution }
        public Antialiasing antialiasingMode = Antialiasing.None;
        public SubpixelMorphologicalAntialiasing subpixelMorphologicalAntialiasing = new SubpixelMorphologicalAntialiasing();
        public SuperResolution superResolution = new SuperResolution();
    }
}

namespace FidelityFX.Fsr2
{
    public enum QualityMode { NativeAA = 0, UltraQuality = 1, Quality = 2, Balanced = 3, Performance = 4, UltraPerformance = 5 }
}
