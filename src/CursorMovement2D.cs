/*
 * Holds only an integer field, under a header asking for its removal.
 */
using UnityEngine;
using UnityEngine.Events;

public class CursorMovement2D : MonoBehaviour
{
	[Header("REMOVE ME FROM OBJECT!")] public int a;
}
