using UnityEngine;

/// <summary>
/// Script for simple shader decal painter
/// </summary>
public class ChangeMateriall : MonoBehaviour
{
    public Material m_Material;
    [Range(0, 1)]
    public float DirtLvl;

    [ExecuteInEditMode]
    void Update()
    {
        // Writes to the assigned material every frame, so every renderer sharing it changes. Range
        // limits the value only in the Inspector.
        m_Material.SetFloat("_DirtLvl", DirtLvl);
    }
}
