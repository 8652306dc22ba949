/*
 * Every frame, in edit mode too, writes the world distance from this object to the airlock into
 * each listed text mesh.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[ExecuteInEditMode]
public class DistanceToIris : MonoBehaviour
{
    public List<TextMeshPro> textMeshes;
    public GameObject airlockToMeasure;
    
    
    void Update()
    {
        foreach (var text in textMeshes)
        {
            text.text = Vector3.Distance(this.transform.position, airlockToMeasure.transform.position).ToString();
        }
    }
}
