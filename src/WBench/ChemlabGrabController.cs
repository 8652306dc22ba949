/*
 * Holds the chemlab table's single grabbed item and its readiness status, and pulls the item
 * toward a point in front of the camera each frame. GrabItem takes an item only when status is
 * Free and nothing is held. LeftItem and ResetItemToStartPosition release it, restore the default
 * layer and set status back to Free. ResetItemToStartPosition also hands the item to
 * LeftOverPositions. Init must run first, because it binds the table and the leftover positions.
 */
using System;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    [Serializable]
    public class ChemlabGrabController : BaseGrabController
    {
        #region Fields

        public ChemlabTable controller;

        private LeftOverPositions leftOverPositions;

        public ChemlabEnums.GrabReadinessStatus status;

        public Vector3 targetPosition;

        public bool canGrab;

        #endregion

        #region Methods

        /// <summary>
        /// Initialization with assigning proper controller of type ChemlabTable
        /// </summary>
        /// <param name="controller"></param>
        public override void Init(BaseTable controller)
        {
            base.Init(controller);

            this.controller = controller as ChemlabTable;
            canGrab = true;
            leftOverPositions = this.controller.leftOverPositions;
            // The leftover positions belong to the table and are initialised here with it.
            leftOverPositions.Init(this.controller);

            status = ChemlabEnums.GrabReadinessStatus.Free;
        }

        /// <summary>
        /// on item grabbed
        /// </summary>
        /// <param name="objectToGrab"></param>
        public override void GrabItem(BaseInteractableWorkbench objectToGrab)
        {
            base.GrabItem(objectToGrab);

            // Any status other than Free rejects the grab. BigPhialChemlab relies on this to block
            // grabs while water is poured.
            if (status != ChemlabEnums.GrabReadinessStatus.Free)
                return;

            if (controller.grabController.currentGrabbedObject != null)
                return;

            status = ChemlabEnums.GrabReadinessStatus.Grabbed;
            currentGrabbedObject = objectToGrab;
            currentGrabbedObject.gameObject.layer = Values.LayerValue.IGNORE_RAYCAST;
            currentGrabbedObject.OnGrab();
            // For phials, the table also updates its holders with the grabbed PhialChemlab.
            if (objectToGrab.TypeOfInteractable == WorkbenchEnums.InteractableType.Phial)
                controller.ManageHolders((objectToGrab as PhialInteractableChemlab).CurrentPhial);
        }

        /// <summary>
        /// on leaving item from hand
        /// </summary>
        public override void LeftItem()
        {
            base.LeftItem();

            // With nothing held, status and flags are left as they are.
            if (currentGrabbedObject != null)
            {
                status = ChemlabEnums.GrabReadinessStatus.Free;
                isGrabbed = false;
                currentGrabbedObject.gameObject.layer = Values.LayerValue.DEFAULT;
                currentGrabbedObject = null;
            }
        }

        /// <summary>
        /// item to left to some table
        /// </summary>
        /// <param name="item"></param>
        public void LeftItemOnTable(BaseInteractableWorkbench item)
        {
            leftOverPositions.LeftItem(item);
        }

        /// <summary>
        /// reset item on some other place(not rejecting)
        /// </summary>
        public override void ResetItemToStartPosition()
        {
            base.ResetItemToStartPosition();

            // leftOverPositions.LeftItem is called even when nothing is held, and ManageHolders is
            // cleared with null.
            isGrabbed = false;
            if (currentGrabbedObject != null)
                currentGrabbedObject.gameObject.layer = Values.LayerValue.DEFAULT;
            leftOverPositions.LeftItem(currentGrabbedObject);
            status = ChemlabEnums.GrabReadinessStatus.Free;
            currentGrabbedObject = null;
            controller.ManageHolders(null);
        }

        /// <summary>
        /// item following in hand
        /// </summary>
        /// <param name="posToFollow"></param>
        public override void UpdatePosition(Transform posToFollow)
        {
            base.UpdatePosition(posToFollow);

            if (status != ChemlabEnums.GrabReadinessStatus.Grabbed)
                return;

            if (currentGrabbedObject == null)
                return;

            float distToObj = Vector3.Distance(controller.cam.transform.position, posToFollow.position);
            // lerpValue works out to 1/dist, so the target sits one unit from the camera toward
            // the follow point. Example: dist 4 gives 1 - 3/4 = 0.25. When dist is below 1,
            // Vector3.Lerp clamps t to 1 and the target is the follow point itself.
            float lerpValue = 1f - (distToObj - 1f)/ distToObj;
            Vector3 target = Vector3.Lerp(controller.cam.transform.position, posToFollow.position , lerpValue);
            // The object eases toward the target at a rate of deltaTime times 5 rather than
            // jumping there.
            currentGrabbedObject.transform.position = Vector3.Lerp(currentGrabbedObject.transform.position, target, Time.deltaTime * 5f);

            // A phial's desiredPosition gets the unsmoothed target.
            if (status == ChemlabEnums.GrabReadinessStatus.Grabbed && currentGrabbedObject.TypeOfInteractable == WorkbenchEnums.InteractableType.Phial)
                (currentGrabbedObject as PhialInteractableChemlab).CurrentPhial.desiredPosition = target;
        }

        #endregion
    }

}
