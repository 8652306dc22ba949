/*
 * Pushes one set of colour and shader float values onto every listed renderer through per-renderer
 * property blocks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OutpostPropertyBoxChanger : MonoBehaviour
{
    public List<Renderer> renderers;
    public Color color;
    public float ice;
    public float dirt;
    public float Cracks;
    public float S_int;
    public float M_Int;

    private MaterialPropertyBlock propertyBlock;

    public void GetRenderersInChildren()
    {
        // Replaces the list and must run before ChangeMaterial. Inactive children are skipped.
        renderers = GetComponentsInChildren<Renderer>().ToList();
    }

    public void ChangeMaterial()
    {
        foreach (var item in renderers)
        {
            propertyBlock = new MaterialPropertyBlock();
            // Reading the current block first keeps any other overrides already set on the
            // renderer.
            item.GetPropertyBlock(propertyBlock);
            propertyBlock.SetColor("_Color", color);
            propertyBlock.SetFloat("_Ice_Int", ice);
            propertyBlock.SetFloat("_DirtMultipler", dirt);
            propertyBlock.SetFloat("_Cracks_Intense", Cracks);

            propertyBlock.SetFloat("_SInt", S_int);
            propertyBlock.SetFloat("_MInt", M_Int);
            item.SetPropertyBlock(propertyBlock);
        }
    }
}
