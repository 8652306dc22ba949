/*
 * Holds two GameObject references set in the inspector; it has no behaviour of its own.
 */
using UnityEngine;

public class ReferenceHolder : MonoBehaviour
{
    public GameObject auraGlobalVol;
    public GameObject auraLayerVol;
}
