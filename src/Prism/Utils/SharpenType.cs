/*
 * Three sharpen modes: Standard as zero, then Photographic and PhotographicFast.
 */
namespace Prism.Utils
{
    public enum SharpenType
    {
        Standard,
        Photographic,
        PhotographicFast
    }
}
