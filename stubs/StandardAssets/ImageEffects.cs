// Stand-in for the engine maker's standard assets, UnityStandardAssets.ImageEffects.DepthOfField (legacy camera effect): holds its focus settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : MonoBehaviour
    {
        public Transform focalTransform;
        public float focalSize = 0.05f;
        public float aperture = 0.5f;
    }
}
