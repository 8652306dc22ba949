// Stand-in for the LeTai Translucent Image asset: the camera-side source that translucent images blur (nothing is blurred).
using UnityEngine;

namespace LeTai.Asset.TranslucentImage
{
    /// <summary>Sits on a camera and provides the blurred screen that TranslucentImages show.</summary>
    public class TranslucentImageSource : MonoBehaviour
    {
        public float Strength = 1f;
    }
}
