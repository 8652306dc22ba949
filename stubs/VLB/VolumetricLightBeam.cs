// Stand-in for the Volumetric Light Beam asset: the beam component and its alpha settings (no beam mesh is built).
using UnityEngine;

namespace VLB
{
    /// <summary>A volumetric light beam; property changes made by script take effect on UpdateAfterManualPropertyChange.</summary>
    public class VolumetricLightBeam : MonoBehaviour
    {
        public float alphaInside = 1f;
        public float alphaOutside = 1f;
        /// <summary>The alpha values the beam was last built with.</summary>
        public float appliedAlphaInside { get; private set; } = 1f;
        public float appliedAlphaOutside { get; private set; } = 1f;

        public void UpdateAfterManualPropertyChange()
        {
            appliedAlphaInside = alphaInside;
            appliedAlphaOutside = alphaOutside;
        }
    }
}
