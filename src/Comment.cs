/*
 * Component holding a multi-line text note shown in the Unity Inspector.
 */
using UnityEngine;

public class Comment : MonoBehaviour
{
	[Multiline]
	public string Note;
}
