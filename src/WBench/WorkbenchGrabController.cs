/*
 * Keeps the workbench's held item attached to a follow point and handles its whole lifecycle.
 * GrabItem rejects any item already held, switches the zoom camera profile and marks the new item
 * as held. UpdatePosition moves that item each call. LeftItem and ResetItemToStartPosition let it
 * go through OnPutOff or OnReject respectively. Each release path restores the item's layer to
 * DEFAULT and clears currentGrabbedObject.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class WorkbenchGrabController : BaseGrabController
    {
        private WorkbenchTable controller;

        /// <summary>
        /// The cast yields null for any other BaseTable, and every later method here reads
        /// controller.
        /// </summary>
        public override void Init(BaseTable controller)
        {
            this.controller = controller as WorkbenchTable;
        }

        public override void GrabItem(BaseInteractableWorkbench objectToGrab)
        {
            // Only one item can be held: the previous one is rejected and its layer restored
            // before the new one is taken.
            if (currentGrabbedObject != null)
            {
                currentGrabbedObject.gameObject.layer = Values.LayerValue.DEFAULT;
                currentGrabbedObject.OnReject(controller);
            }

            // Profile 1 is set for every grab; object-type items switch on to profile 2 below.
            controller.ZoomCamera.GetComponent<ZoomCameraWorkbench>().ChangeProfile(1);
            base.GrabItem(objectToGrab);
            isGrabbed = true;
            currentGrabbedObject = objectToGrab;
            // The held item keeps this layer until a release path sets it back to DEFAULT.
            objectToGrab.gameObject.layer = Values.LayerValue.IGNORE_RAYCAST;
            currentGrabbedObject.OnGrab();
            if (currentGrabbedObject.TypeOfInteractable == WorkbenchEnums.InteractableType.Object)
            {
                controller.ZoomCamera.GetComponent<ZoomCameraWorkbench>().ChangeProfile(2);
            }
        }

        public override void UpdatePosition(Transform posToFollow)
        {
            base.UpdatePosition(posToFollow);

            // The inner if/else forms the whole body of this if, so nothing moves unless an item
            // is actually held.
            if (isGrabbed && currentGrabbedObject != null)
                if (currentGrabbedObject.TypeOfInteractable == WorkbenchEnums.InteractableType.Tool)
                {
                    // Tools move through their parent transform and then update their cable, so
                    // the tool is assumed to be a ToolInteractableWorkbench.
                    currentGrabbedObject.transform.parent.position = posToFollow.position;
                    (currentGrabbedObject as ToolInteractableWorkbench).setCablePosition();
                }
                else
                {
                    Vector3 pos = posToFollow.position;
                    // Non-tool items hover above the follow point. For example, a point at y 1.00
                    // with GrabAdditionalHeight 0.05 puts the item at y 1.05.
                    pos.y += currentGrabbedObject.GrabAdditionalHeight;
                    currentGrabbedObject.transform.position = pos;
                }
        }

        public override void LeftItem()
        {
            base.LeftItem();

            if (isGrabbed)
            {
                isGrabbed = false;

                currentGrabbedObject.gameObject.layer = Values.LayerValue.DEFAULT;

                currentGrabbedObject.OnPutOff(controller);
                currentGrabbedObject = null;
            }
        }

        public override void ResetItemToStartPosition()
        {
            base.ResetItemToStartPosition();
            if (isGrabbed)
            {
                isGrabbed = false;

                currentGrabbedObject.gameObject.layer = Values.LayerValue.DEFAULT;
                currentGrabbedObject.OnReject(controller);
                currentGrabbedObject = null;
            }
        }
    }
}
