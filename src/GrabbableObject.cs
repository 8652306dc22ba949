/*
 * Tracks whether the object is held; subclasses can extend grab and release.
 */
using UnityEngine;

public class GrabbableObject : MonoBehaviour
{
	public bool isGrabb;

	public virtual void GrabObject()
	{
		isGrabb = true;
	}

	public virtual void ReleaseObject()
	{
		isGrabb = false;
	}
}
