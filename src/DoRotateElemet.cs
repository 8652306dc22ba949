/*
 * Tweens the local rotation of configured transforms, one entry per index, each to its target
 * angle over its own duration.
 */
using DG.Tweening;
using System;
using UnityEngine;

[Serializable]
public class SingleDoRotate
{
	public Transform Obj;

	public Vector3 RequestRotation;

	public float TimeToRotate = 1f;
}
public class DoRotateElemet : MonoBehaviour
{
	public SingleDoRotate[] DefineRotations;

	public void Rotate(int ID)
	{
		// IDs at or past the array length are ignored.
		if (ID < DefineRotations.Length)
		{
			DefineRotations[ID].Obj.DOLocalRotate(DefineRotations[ID].RequestRotation, DefineRotations[ID].TimeToRotate);
		}
	}
}
