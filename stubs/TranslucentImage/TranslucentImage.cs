// Stand-in for the LeTai Translucent Image asset: the UI image that shows its source camera's blurred screen (nothing is blurred).
using UnityEngine.UI;

namespace LeTai.Asset.TranslucentImage
{
    /// <summary>An Image drawn over the blurred view of its TranslucentImageSource.</summary>
    public class TranslucentImage : Image
    {
        public TranslucentImageSource source;
        public float vibrancy = 1f;
        public float brightness;
        public float flatten = 0.1f;
        public void InitializeSource(TranslucentImageSource source) => this.source = source;
    }
}
