/*
 * Serves as an empty base for grab handling on a workbench table: every method is a virtual no-op,
 * and the public fields hold the grabbed object and a grab flag for subclasses.
 */
using UnityEngine;

namespace WBench
{
	public class BaseGrabController
	{
		public BaseInteractableWorkbench currentGrabbedObject;

		public bool isGrabbed;

		public virtual void Init(BaseTable controller)
		{
		}

		public virtual void GrabItem(BaseInteractableWorkbench objectToGrab)
		{
		}

		public virtual void UpdatePosition(Transform posToFollow)
		{
		}

		public virtual void LeftItem()
		{
		}

		public virtual void ResetItemToStartPosition()
		{
		}
	}
}
