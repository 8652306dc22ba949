/*
 * Adds film grain to a post-process volume as the oxygen value falls, moving grain intensity, size
 * and luminance contribution together from their serialized minimums toward their maximums. Init
 * caches the Grain setting, ModifyEffect scales it, and SetBaseEffectValue puts all three
 * parameters back to their minimums.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace UltimateSurvival
{
    [System.Serializable]
    public class OxygenPostprocessEffect : BaseEffectModifier
    {
        [Header("Grain Intensity")]
        [SerializeField]
        private float minGrainIntensity;

        [SerializeField]
        private float maxGrainIntensity;

        [Header("Grain Size")]
        [SerializeField]
        private float minGrainSize;

        [SerializeField]
        private float maxGrainSize;

        [Header("Grain Luminance")]
        [SerializeField]
        private float minGrainLuminance;

        [SerializeField]
        private float maxGrainLuminance;

        private PostProcessVolume currentProfile;
        private Grain currentSetting;

        private bool isProfileSet = false;

        public float MinGrainIntensity
        {
		    get { return minGrainIntensity; }
	    }

        public float MaxGrainIntensity
        {
		    get { return maxGrainIntensity; }
	    }

        public float MinGrainSize
        {
		    get { return minGrainSize; }
	    }

        public float MaxGrainSize
        {
		    get { return maxGrainSize; }
	    }

        public float MinGrainLuminance
        {
		    get { return minGrainLuminance; }
	    }

        public float MaxGrainLuminance
        {
		    get { return maxGrainLuminance; }
	    }

        public override void Init(PostProcessVolume volume)
        {
            volume.profile.TryGetSettings(out currentSetting);
        }

        public override void ModifyEffect(float value, PostProcessVolume volume)
        {
            // Grain is switched on at first use so the values below take effect; this class does
            // not switch it off again.
            if (!currentSetting.active)
            {
                currentSetting.active = true;
            }

            // All three parameters use the same fraction, taken from the 0 to 100 stat and
            // StartEffectRange, so they always move in step. For example, with StartEffectRange
            // 0.2 and value 40, 0.6 maps to 0.5.
            currentSetting.intensity.value = Mathfx.Sinerp(minGrainIntensity, maxGrainIntensity, Mathf.InverseLerp(StartEffectRange, 1, 1 - (value / 100)));
            currentSetting.size.value = Mathfx.Sinerp(minGrainSize, maxGrainSize, Mathf.InverseLerp(StartEffectRange, 1, 1 - (value / 100)));
            currentSetting.lumContrib.value = Mathfx.Sinerp(minGrainLuminance, maxGrainLuminance, Mathf.InverseLerp(StartEffectRange, 1, 1 - (value / 100)));
        }

        public override void SetBaseEffectValue(PostProcessVolume volume)
        {
            // Restores only the three grain parameters and leaves the setting's active flag as
            // ModifyEffect set it.
            currentSetting.intensity.value = minGrainIntensity;
            currentSetting.size.value = minGrainSize;
            currentSetting.lumContrib.value = minGrainLuminance;
        }
    }
}
