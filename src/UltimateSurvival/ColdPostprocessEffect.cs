/*
 * Makes the colour grading on a post-process volume colder and more desaturated as the incoming
 * stat falls, moving temperature and saturation between serialized minimum and maximum limits.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace UltimateSurvival
{
    [System.Serializable]
    public class ColdPostprocessEffect : BaseEffectModifier
    {
        [Header("Saturation")]
        [SerializeField]
        private float minSaturation;

        [SerializeField]
        private float maxSaturation;

        [Header("Temperature")]
        [SerializeField]
        private float minTemperature;

        [SerializeField]
        private float maxTemperature;

        private ColorGrading currentSetting;

        public float MinSaturation
        {
		    get { return minSaturation; }
	    }

        public float MaxSaturation
        {
		    get { return maxSaturation; }
	    }

        public float MinTemperature
        {
		    get { return minTemperature; }
	    }

        public float MaxTemperature
        {
		    get { return maxTemperature; }
	    }

        public override void Init(PostProcessVolume volume)
        {
            // Caches the ColorGrading setting that ModifyEffect writes to.
            volume.profile.TryGetSettings(out currentSetting);
        }

        public override void ModifyEffect(float value, PostProcessVolume volume)
        {
            if (!currentSetting.active)
            {
                currentSetting.active = true;
            }

            // value is read on a 0 to 100 scale, and 1 - value/100 is the fraction lost.
            // Mathf.InverseLerp maps that fraction from StartEffectRange..1 onto a clamped 0..1.
            // For example, with StartEffectRange 0.5 and value 20, 0.8 maps to 0.6 of the way from
            // min to max, while any value of 50 or more gives the minimum.
            currentSetting.temperature.value = Mathfx.Sinerp(minTemperature, maxTemperature, Mathf.InverseLerp(StartEffectRange, 1, 1-(value/100)));
            currentSetting.saturation.value = Mathfx.Sinerp(minSaturation, maxSaturation, Mathf.InverseLerp(StartEffectRange, 1, 1-(value / 100)));
        }

        public override void SetBaseEffectValue(PostProcessVolume volume)
        {
            // Fetches the setting again before writing the minimums, so this call does not depend
            // on Init having run.
            volume.profile.TryGetSettings(out currentSetting);
            currentSetting.temperature.value = minTemperature;
            currentSetting.saturation.value = minSaturation;
        }
    }
}
