/*
 * Moves every listed object onto the layer chosen in a layer mask at the end of the first frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LayerSetter : MonoBehaviour
{
    public LayerMask changeToLayer;
    public GameObject[] objectsToChangeLayerOn;
    /// <summary>
    /// Returns the index of the highest set bit, so mask 256 gives layer 8; masks 0 and 1 both give
    /// 0.
    /// </summary>
    private static int MaskToLayer(int mask)
    {
        uint m = (uint)mask;
        int layer = 0;
        while (m > 1)
        {
            m >>= 1;
            layer++;
        }
        return layer;
    }
    void Start()
    {
        StartCoroutine(SetLayers());
    }
    IEnumerator SetLayers()
    {
        yield return new WaitForEndOfFrame();
        foreach (GameObject obj in objectsToChangeLayerOn)
        {
            obj.layer = MaskToLayer(changeToLayer.value);
        }      
    Debug.Log("=== Debug - object layers were set on start.");
}
}
