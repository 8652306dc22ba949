/*
 * Raises chromatic aberration intensity on a post-process volume as the incoming stat falls,
 * moving between serialized minimum and maximum values.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace UltimateSurvival
{
    [System.Serializable]
    public class HungerPostprocessEffect : BaseEffectModifier
    {
        [Header("Abberation Intensity")]
        [SerializeField]
        private float minAbberationIntensity;

        [SerializeField]
        private float maxAbberationIntensity;

        private ChromaticAberration currentSetting;

        private float MinAbberationIntensity
        {
		    get { return minAbberationIntensity; }
	    }

        public float MaxAbberationIntensity
        {
		    get { return maxAbberationIntensity; }
	    }

        public override void Init(PostProcessVolume volume)
        {
            volume.profile.TryGetSettings(out currentSetting);
        }

        public override void ModifyEffect(float value, PostProcessVolume volume)
        {
            // The effect is switched on when it is first modified; nothing in this class switches
            // it off again.
            if (!currentSetting.active)
            {
                currentSetting.active = true;
            }

            // Uses the same 0 to 100 mapping as the other effects, but with Mathfx.Lerp instead of
            // Sinerp. A value of 100 gives a fraction of 0, and so the minimum, whenever
            // StartEffectRange is 0 or more.
            currentSetting.intensity.value = Mathfx.Lerp(minAbberationIntensity, maxAbberationIntensity, Mathf.InverseLerp(StartEffectRange, 1, 1 - (value / 100)));
        }

        public override void SetBaseEffectValue(PostProcessVolume volume)
        {
            // Relies on Init having cached the setting first.
            currentSetting.intensity.value = minAbberationIntensity;
        }
    }
}
