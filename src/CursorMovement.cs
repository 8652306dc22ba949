/*
 * Holds only an integer field, under a header asking that it be removed.
 */
using UnityEngine;

public class CursorMovement : MonoBehaviour
{
	[Header("REMOVE ME FROM OBJECT!")] public int a;
}
