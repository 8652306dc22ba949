/*
 * Trash piece component holding a base scale vector assigned in the inspector.
 */
using UnityEngine;

public class Trash : MonoBehaviour
{
    [SerializeField]
    private Vector3 basescale;

    public void SetTrashScale()
    {
    }
}
