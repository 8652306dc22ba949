/*
 * Extends the base input handling for the workbench with two raycast modes. In the main mode, the
 * player camera's ray picks targets like the base, but is limited to the Default, pathWorkbench
 * and Building Piece layers and ignores triggers. When that ray lands within firstZoomArea of the
 * center point given to Init while an item is held and the zoom camera is shown, the controller
 * switches to zoom mode. In zoom mode, the player camera's ray only decides whether to stay
 * zoomed, and targets come from a short ray through the zoom camera's center. After the base frame
 * logic, a reject click also clears the grab controller's held object.
 */
using UnityEngine;

namespace WBench
{
    public class WorkbenchInputController : BaseInputController
    {
        private JoyLook cameraJoy;
               
        private Vector3 centerPoint;
        /// <summary>
        /// Radius in world units around centerPoint that decides between the two modes.
        /// </summary>
        private float firstZoomArea = .4f;
        /// <summary>
        /// True selects targeting from the player camera; false selects targeting through the zoom
        /// camera.
        /// </summary>
        private bool mainRaycast = true;
        private ZoomCameraWorkbench zoomcameraScritp;

        WorkbenchTable controller;
        /// <summary>
        /// position becomes the center of the zoom area. The zoom camera must carry a
        /// ZoomCameraWorkbench, and controller must be a WorkbenchTable for the later
        /// grab-controller and board checks.
        /// </summary>
        public override void Init(Camera camera, IWorkbench listener, Camera zoomCamera, Vector3 position, BaseTable controller)
        {
            base.Init(camera, listener, zoomCamera, position, controller);
            this.controller = controller as WorkbenchTable;
            centerPoint = position;
            zoomcameraScritp = zoomCamera.GetComponent<ZoomCameraWorkbench>();
        }

        public override void UpdateInput(bool isGrabbed)
        {
            base.UpdateInput(isGrabbed);

            // The single & evaluates both sides but gives the same result as &&. It runs after
            // base.UpdateInput, so on the same frame ManageInputWhileGrabbed has already sent
            // OnInteraction with the target, if any. Only without a target does OnInteraction(null)
            // ask the receiver to fit the held part.
            if((OnlyInteractionClicked() || OnlyActionClicked()) & isGrabbed && hitObject == null)
            {
                Debug.Log("Interaction Clicked and im holding something");
                listener.OnInteraction(null);
            }
        }

        public override void HittedProperObject(BaseInteractableWorkbench f, bool isGrabbed)
        {
            base.HittedProperObject(f, isGrabbed);
        }

        public override void HittedOtherObject()
        {
            base.HittedOtherObject();
        }

        public override void HittedUIObject(RaycastHit hit)
        {
            base.HittedUIObject(hit);
        }

        /// <summary>
        /// This method is checking few cases with raycast handling that
        /// </summary>
        public override void ManageHitCases(bool isGrabbed)
        {
            if (mainRaycast)
            {
                if(cameraJoy == null)
                {
                    cameraJoy = currentCamera.GetComponent<JoyLook>();
                }
                Ray checkRaycastRay = currentCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
                RaycastHit checkRaycastHit;

                if (Physics.Raycast(checkRaycastRay, out checkRaycastHit, 14, LayerMask.GetMask("Default", "pathWorkbench", "Building Piece"), QueryTriggerInteraction.Ignore))
                {

                    // Entering zoom mode returns before any target update, so on that frame
                    // hitObject keeps its previous value. For example, a hit 0.3 units from
                    // centerPoint with an item held and the camera shown switches modes.
                    if ((checkRaycastHit.point - centerPoint).magnitude < firstZoomArea && controller.grabController.currentGrabbedObject != null && !zoomcameraScritp.hideCamera)
                    {
                        mainRaycast = false;
                        return;
                    }

                    BaseInteractableWorkbench f = checkRaycastHit.transform.gameObject.GetComponent<BaseInteractableWorkbench>();

                    if (f != null)
                    {
                        HittedProperObject(f, isGrabbed);
                    }
                    else
                    {
                        if (hitObject != null)
                        {
                            HittedOtherObject();
                        }
                    }

                    if (hitObject == null)
                    {
                        HittedUIObject(checkRaycastHit);
                    }
                    // The cube follows the main ray's point on every frame that the ray hits,
                    // whether or not an interactable was found.
                    listener.UpdateCubeToFollow(checkRaycastHit.point);
                }
                else if (hitObject != null)
                {
                    HittedOtherObject();
                }
            }
            else
            {
                Ray checkRaycastRay = currentCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
                RaycastHit checkRaycastHit;

                Ray checkRaycastRayForZoom = zoomCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
                RaycastHit checkRaycastHitForZoom;
                
                bool checkValue;

                // The Building Piece layer is included only while the board reports itself
                // flipped; otherwise, only Default surfaces count for staying in zoom mode.
                if(controller.boardRotation != null)
                {
                    if (controller.boardRotation.isfliped)
                    {
                        checkValue = Physics.Raycast(checkRaycastRay, out checkRaycastHit, 14, LayerMask.GetMask("Default", "Building Piece"), QueryTriggerInteraction.Ignore);
                    }
                    else
                    {
                        checkValue = Physics.Raycast(checkRaycastRay, out checkRaycastHit, 14, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore);
                    }
                }
                else
                {
                   checkValue = Physics.Raycast(checkRaycastRay, out checkRaycastHit, 14, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore);
                }

                // If the main ray misses, nothing changes and zoom mode stays on.
                if (checkValue)
                {
                    listener.UpdateCubeToFollow(checkRaycastHit.point);
                    // This is the exit test mirroring the entry test: a point farther than 0.4
                    // units, no held item or a hidden zoom camera returns to main mode. A distance
                    // of exactly 0.4 neither enters nor leaves.
                    if ((checkRaycastHit.point - centerPoint).magnitude > firstZoomArea || controller.grabController.currentGrabbedObject == null || zoomcameraScritp.hideCamera)
                    {
                        mainRaycast = true;
                        return;
                    }

                    // Targets in zoom mode come only from this 1.5-unit ray through the zoom
                    // camera. If it misses, hitObject and hitUIElem are left as they were.
                    if (Physics.Raycast(checkRaycastRayForZoom, out checkRaycastHitForZoom, 1.5f, LayerMask.GetMask("Default", "pathWorkbench"), QueryTriggerInteraction.Ignore))
                    {

                        BaseInteractableWorkbench f = checkRaycastHitForZoom.transform.gameObject.GetComponent<BaseInteractableWorkbench>();

                        if (f != null)
                        {
                            HittedProperObject(f, isGrabbed);
                        }
                        else
                        {
                            if (hitObject != null)
                            {
                                HittedOtherObject();
                            }
                        }

                        if (hitObject == null)
                        {
                            HittedUIObject(checkRaycastHitForZoom);
                        }
                    }
                }
            }
        }

        public override void ManageInputCases(bool isGrabbed)
        {
            base.ManageInputCases(isGrabbed);
        }

        public override void ManageInputUI()
        {
            base.ManageInputUI();
        }

        public override void ManageInputWhileGrabbed(bool isGrabbed)
        {
            base.ManageInputWhileGrabbed(isGrabbed);

            // This runs after the base method and whether or not isGrabbed is true. A reject click
            // always clears the held reference on the grab controller, target or not.
            if(OnlyRejectClicked())
            {
                if (hitObject != null)
                {
                    controller.grabController.currentGrabbedObject = null;
                }
            }

            if (OnlyRejectClicked())
            {
                controller.grabController.currentGrabbedObject = null;
            }
        }

        public override bool OnlyActionClicked()
        {
            return base.OnlyActionClicked();
        }

        public override bool OnlyRejectClicked()
        {
            return base.OnlyRejectClicked();
        }

        public override bool OnlyInteractionClicked()
        {
            return base.OnlyInteractionClicked();
        }

        public override bool ActionButtonReleased()
        {
            return base.ActionButtonReleased();
        }

        public override bool InteractionButtonReleased()
        {
            return base.InteractionButtonReleased();
        }

        public override bool RejectButtonReleased()
        {
            return base.RejectButtonReleased();
        }
    }
}
