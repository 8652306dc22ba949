// Stand-in for the MicroSplat terrain-shading asset's mesh component: the template material is kept as set; nothing is drawn.
using UnityEngine;

/// <summary>Shades a mesh with MicroSplat; the template material is kept as set.</summary>
public class MicroSplatMesh : MonoBehaviour
{
    public Material templateMaterial;
}
