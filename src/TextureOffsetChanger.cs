/*
 * Keeps a material's texture offsets in step with world shifts. Each end-of-shift event subtracts
 * the shift from an accumulated offset and writes the result into two material vectors. The
 * handler is subscribed in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using MapMagic;

public class TextureOffsetChanger : MonoBehaviour
{
    public List<Texture> allTexture = new List<Texture>();

    public Material MaterialTosetOffset;

    public Shader shader;
    public Vector2 offset;

    // Start is called before the first frame update
    void Start()
    {
        WorldShifter.OnWorldShiftedEnd += SetOffset;
    }


    public void SetOffset(Vector2 shift)
    {
        offset -= shift;
        if (MaterialTosetOffset != null)
        {
            Vector4 ss = MaterialTosetOffset.GetVector("_UVScale");
            // The offset is divided by the scale in x and y before being stored in z and w, so an
            // offset of 10 with a scale of 2 stores 5.
            ss.z = offset.x / ss.x;
            ss.w = offset.y / ss.y;
            MaterialTosetOffset.SetVector("_UVScale", ss);

            ss = MaterialTosetOffset.GetVector("_TriplanarUVScale");
            ss.z = offset.x / ss.x;
            ss.w = offset.y / ss.y;
            MaterialTosetOffset.SetVector("_TriplanarUVScale", ss);
        }
    }


    void OnDestroy()
    {
        WorldShifter.OnWorldShiftedEnd -= SetOffset;
    }
}
