/*
 * Abstract base for post-processing effects driven by a player stat: subclasses cache a volume
 * setting in Init, scale it in ModifyEffect and restore it in SetBaseEffectValue.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace UltimateSurvival
{
    [System.Serializable]
    public abstract class BaseEffectModifier
    {
        [SerializeField]
        private float startEffectRange;

        public float StartEffectRange
        {
		    get { return startEffectRange; }
	    }

        public abstract void Init(PostProcessVolume volume);
        public abstract void ModifyEffect(float value, PostProcessVolume volume);
        public abstract void SetBaseEffectValue(PostProcessVolume volume);
}
}
