// Stand-in for Unity's Standard Assets image effects (namespace UnityStandardAssets.ImageEffects): the depth-of-field camera effect keeps its settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : MonoBehaviour
    {
        public float aperture = 0.5f;
        public float focalSize = 0.05f;
        public Transform focalTransform;
    }
}
