using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reassigns the layer of the listed objects once, after startup.
/// </summary>
public class LayerSetter : MonoBehaviour
{
    public LayerMask changeToLayer;
    public GameObject[] objectsToChangeLayerOn;
    void Start()
    {
        StartCoroutine(SetLayers());
    }
    IEnumerator SetLayers()
    {
        // Waiting until the end of the frame applies the layers after this frame's rendering.
        yield return new WaitForEndOfFrame();
        foreach (GameObject obj in objectsToChangeLayerOn)
        {
            obj.layer = changeToLayer.value - 1;
        }      
    Debug.Log("=== Debug - object layers were set on start.");
}
}
