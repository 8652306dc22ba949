using UnityEngine;

/// <summary>
/// transform.FindDeepChild(name) for every namespace; the search is UltimateSurvivalMod.TransformDeepChildExtension's.
/// </summary>
public static class TransformDeepChildExtension
{
    public static Transform FindDeepChild(this Transform parent, string name)
    {
        return UltimateSurvivalMod.TransformDeepChildExtension.FindDeepChild(parent, name);
    }
}
