/*
 * Waits 240 frames after Start, then reparents this transform under the assigned target and places
 * it at the given local offset.
 */
using System.Collections;
using UnityEngine;

public class ChangeParentAfterStart : MonoBehaviour
{
	public Transform where;
	public Vector3 offset;

	private void Start()
	{
		StartCoroutine(changeAfter());
	}

	IEnumerator changeAfter()
	{
		for (int i = 0; i < 240; i++)
		{
			yield return null;
		}
		transform.parent = where;
		transform.localPosition = offset;
	}
}
