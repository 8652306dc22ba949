/*
 * Deepens the vignette on a post-process volume as the incoming stat, read on a 0 to 100 scale,
 * falls past the StartEffectRange threshold.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace UltimateSurvival
{
    [System.Serializable]
    public class HydrationPostprocessEffect : BaseEffectModifier
    {
        [Header("Vigrette Intensity")]
        [SerializeField]
        private float minVigretteIntensity;

        [SerializeField]
        private float maxVigretteIntensity;

        private Vignette currentSetting;

        public float MinVigretteIntensity
        {
		    get { return minVigretteIntensity; }
	    }

        public float MaxVigretteIntensity
        {
		    get { return maxVigretteIntensity; }
	    }

        public override void Init(PostProcessVolume volume)
        {
            volume.profile.TryGetSettings(out currentSetting);
        }

        public override void ModifyEffect(float value, PostProcessVolume volume)
        {
            // Turns the vignette on when it is first modified; after that, only its intensity
            // changes.
            if (!currentSetting.active)
            {
                currentSetting.active = true;
            }

            // Linear mapping: with StartEffectRange 0 and value 25, the fraction is 0.75, so
            // intensity is three quarters of the way from min to max.
            currentSetting.intensity.value = Mathfx.Lerp(minVigretteIntensity, maxVigretteIntensity, Mathf.InverseLerp(StartEffectRange, 1, 1 - (value / 100)));
        }

        public override void SetBaseEffectValue(PostProcessVolume volume)
        {
            // Writes to the setting that Init cached.
            currentSetting.intensity.value = minVigretteIntensity;
        }
    }
}
