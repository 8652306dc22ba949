/*
 * Holds only one public integer field under an inspector header.
 */
using UnityEngine;

public class RaycastManagerObjectFocused2D : MonoBehaviour
{
    [Header("REMOVE ME FROM OBJECT!")]
    public int a;
}
