using UnityEngine;

/// <summary>
/// Scales a texture in place to a new size, for example a save's screenshot to its thumbnail.
/// </summary>
public static class TextureScaler
{
    /// <summary>
    /// Resizes tex to width x height, sampled with mode, and uploads the result.
    /// </summary>
    public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        if (tex == null)
            return;
        width = Mathf.Max(1, width);
        height = Mathf.Max(1, height);
        tex.filterMode = mode;
        tex.Reinitialize(width, height);
        tex.Apply(true);
    }
}
