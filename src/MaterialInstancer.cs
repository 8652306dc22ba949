using UnityEngine;

/// <summary>
/// Gives the renderers under it their own copies of their materials, so that changing a material
/// on this object (an outpost's tint, for example) does not change every object sharing it.
/// </summary>
public class MaterialInstancer : MonoBehaviour
{
    private bool instanced;

    /// <summary>Makes the per-renderer material copies (once).</summary>
    public void metoda()
    {
        if (instanced)
            return;
        instanced = true;

        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            Material[] shared = renderer.sharedMaterials;
            Material[] copies = new Material[shared.Length];
            for (int i = 0; i < shared.Length; i++)
            {
                copies[i] = shared[i] != null ? new Material(shared[i]) : null;
            }
            renderer.sharedMaterials = copies;
        }
    }
}
