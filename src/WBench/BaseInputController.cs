/*
 * Turns the player's view and mouse or E-key presses into calls on an IWorkbench listener. Each
 * frame, UpdateInput first casts a ray from the center of the camera's viewport. It stores the
 * targeted interactable in hitObject or the targeted UI element in hitUIElem, then reads presses
 * and releases and forwards them for that target. Init must run first, because UpdateInput does
 * nothing while no camera is set. The target fields persist between frames, so comparing them with
 * the new hit gives the listener per-frame hit, exit and null events. Subclasses replace the
 * virtual steps one by one.
 */
using UnityEngine;

namespace WBench
{
    public class BaseInputController
    {
        /// <summary>
        /// Receives every event this controller produces; Init sets it and nothing here checks it
        /// for null.
        /// </summary>
        public IWorkbench listener;
        /// <summary>
        /// Interactable currently under the ray, or null. It decides which object later gets an
        /// exit event, and whether UI elements are checked at all.
        /// </summary>
        public BaseInteractableWorkbench hitObject;
        public BaseUIInteractableWorkbench hitUIElem;
        /// <summary>
        /// Set when a press lands on a DragableUIWorkbench, and cleared only when a button is
        /// released while no UI element is targeted.
        /// </summary>
        public DragableUIWorkbench currentDraggedObject;
        protected Camera currentCamera;
        protected Camera zoomCamera;
        /// <summary>
        /// Set to true whenever an interactable is targeted and to false when the target is lost.
        /// </summary>
        protected bool hitting;

        public virtual void Init(Camera camera, IWorkbench listener, Camera zoomCamera, Vector3 position, BaseTable controller)
        {
            this.currentCamera = camera;
            this.listener = listener;
            this.zoomCamera = zoomCamera;
        }

        /// <summary>
        /// Called in update. Manage player's input
        /// </summary>
        /// <param name="isGrabbed">True if player has grabbed any tool</param>
        public virtual void UpdateInput(bool isGrabbed)
        {
            // Init has not run yet, so there is no camera to cast from; the frame is skipped
            // without touching any target state.
            if(currentCamera == null)
            {
                return;
            }

            ManageHitCases(isGrabbed);                     // Handles hit case -> if ray isn't hitting anything, set hitting bool to false
            ManageInputCases(isGrabbed);                   // Handles input -> if player hit E, has item grabbed etc. call proper listerner/grab class
        }

        public virtual void ManageHitCases(bool isGrabbed)
        {
            // Viewport point (0.5, 0.5) is the screen center, so the ray follows the crosshair.
            // The cast reaches 14 units and uses no layer mask.
            Ray checkRaycastRay = currentCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            RaycastHit checkRaycastHit;

            if (Physics.Raycast(checkRaycastRay, out checkRaycastHit, 14))
            {
                BaseInteractableWorkbench f = checkRaycastHit.transform.gameObject.GetComponent<BaseInteractableWorkbench>();

                if (f != null)
                {
                    HittedProperObject(f, isGrabbed);
                    // For variant parts, a second cast reaching 15 units and hitting only the
                    // Building Piece layer overwrites checkRaycastHit. Both the next cube update
                    // and the one after this block then use that layered result.
                    if(f.GetComponent<VariantPart>() != null)
                    {
                        Physics.Raycast(checkRaycastRay, out checkRaycastHit, 15,  LayerMask.GetMask("Building Piece"));
                        listener.UpdateCubeToFollow(checkRaycastHit.point);
                    }
                }
                else
                {
                    // A hit on something without the component produces an exit event only if an
                    // interactable was targeted before, so the listener hears about each loss
                    // once.
                    if (hitObject != null)
                    {
                        HittedOtherObject();
                    }
                }

                // UI elements are looked at only when no interactable is targeted, so an
                // interactable always takes precedence.
                if(hitObject == null)
                {
                    HittedUIObject(checkRaycastHit);
                }
                listener.UpdateCubeToFollow(checkRaycastHit.point);
            }
            else if (hitObject != null)
            {
                HittedOtherObject();
            }
        }

        public virtual void ManageInputCases(bool isGrabbed) { 
            ManageInputUI();
            ManageInputWhileGrabbed(isGrabbed);
        }

        /// <summary>
        /// Called when object with BaseInteractableWorkbench component is detected by raycast
        /// </summary>
        /// <param name="f">Hitted object with BaseInteractableWorkbench component</param>
        /// <param name="isGrabbed">True if player has grabbed any tool</param>
        public virtual void HittedProperObject(BaseInteractableWorkbench f, bool isGrabbed)
        {
            // Runs when nothing was targeted or the same object is still hit. OnRaycastHit
            // therefore fires on every frame the target stays, not only on entry. A click here
            // starts an interaction only while nothing is held; held-item clicks are sent by
            // ManageInputWhileGrabbed. Releasing E or the left mouse button ends the interaction,
            // whichever key started it.
            if (hitObject == null || f.GetInstanceID() == hitObject.GetInstanceID())
            {
                hitting = true;
                hitObject = f;
                listener.OnRaycastHit(hitObject);

                if (OnlyInteractionClicked() || OnlyActionClicked()) {
                    if (!isGrabbed) listener.OnInteraction(hitObject); 
                }

                if (InteractionButtonReleased() || ActionButtonReleased())
                {
                    listener.OnInteractionEnd(hitObject);
                }
            }

            // Reached when the ray moves from one interactable straight to another. The old one
            // gets OnRaycastExit and the new one OnRaycastHit, and clicks on this frame are not
            // forwarded.
            if (f.GetInstanceID() != hitObject.GetInstanceID())
            {
                hitting = true;
                listener.OnRaycastExit(hitObject);
                hitObject = f;
                listener.OnRaycastHit(hitObject);
            }
        }

        /// <summary>
        /// Manage case when player didn't hit anything or hit object with no BaseInteractableWorkbench component
        /// </summary>
        public virtual void HittedOtherObject()
        {
            // The listener receives the old target before the field is cleared, so it can undo
            // that object's highlight.
            hitting = false;
            this.listener.OnRaycastNull(hitObject);
            hitObject = null;
        }

        public virtual void HittedUIObject(RaycastHit hit)
        {
            // A hit without the UI component clears hitUIElem, so a stale element never receives
            // later clicks.
            BaseUIInteractableWorkbench u = hit.transform.gameObject.GetComponent<BaseUIInteractableWorkbench>();
            if (u != null)
            {
                hitUIElem = u;
                listener.OnRaycastHitUI(hitUIElem);
            }
            else
            {
                hitUIElem = null;
            }
        }

        public virtual void ManageInputUI()
        {
            // A press over a UI element is forwarded first; if the element is draggable, it is
            // also remembered so the matching release can end the drag.
            if (OnlyInteractionClicked() || OnlyActionClicked())
            {
                if(hitUIElem != null)
                {
                    listener.OnInteractionWithUI(hitUIElem);
                    
                    DragableUIWorkbench d = hitUIElem as DragableUIWorkbench;
                    if(d != null)
                    {
                        currentDraggedObject = d;
                    }
                }
            }

            // Releasing away from any UI ends the drag with a null element and forgets the dragged
            // object.
            if(InteractionButtonReleased() || ActionButtonReleased())
            {
                if(currentDraggedObject != null && hitUIElem == null)
                {
                    listener.OnInteractionWithUIEnded(hitUIElem);
                    currentDraggedObject = null;
                }
            }
            // Releasing over a UI element ends the interaction with that element but leaves
            // currentDraggedObject set.
            if (InteractionButtonReleased() || ActionButtonReleased())
            {
                if (currentDraggedObject != null && hitUIElem != null)
                {
                    listener.OnInteractionWithUIEnded(hitUIElem);
                }
            }
        }

        public virtual void ManageInputWhileGrabbed(bool isGrabbed)
        {
            // Everything below applies only while a tool or item is held; free-hand clicks are
            // handled in HittedProperObject.
            if (isGrabbed)
            {
                if (OnlyInteractionClicked() || OnlyActionClicked()) {
                    if (hitObject != null)
                    {
                        listener.OnInteraction(hitObject);
                    }
                }

                if (OnlyRejectClicked())
                {
                   if(hitObject != null)
                    {
                        listener.OnInteractionWithItemEnded(hitObject);
                    }
                }

                // Runs after the item-ended call above, so the target stops interacting before the
                // held item is reset. The reset is sent whether or not anything is targeted.
                if(OnlyRejectClicked())
                {
                    listener.OnItemReset();
                }
            }
        }

        /// <summary>
        /// Gets if player pressed action button
        /// </summary>
        /// <returns>True when only Action key was pressed</returns>
        public virtual bool OnlyActionClicked() {
            // True only on the frame Mouse0 goes down while neither Mouse1 nor E is held. For
            // example, pressing Mouse0 while holding E gives false.
            return (Input.GetKeyDown(KeyCode.Mouse0) && !Input.GetKey(KeyCode.Mouse1) && !Input.GetKey(KeyCode.E));
        }

        /// <summary>
        /// Gets if player pressed reject button
        /// </summary>
        /// <returns>True when only Reject key was pressed</returns>
        public virtual bool OnlyRejectClicked() {
            return (Input.GetKeyDown(KeyCode.Mouse1) && !Input.GetKey(KeyCode.Mouse0) && !Input.GetKey(KeyCode.E));
        }
        
        /// <summary>
        /// Gets if player pressed interaction button
        /// </summary>
        /// <returns>True when only Interaction key was pressed</returns>
        public virtual bool OnlyInteractionClicked() {
            return (Input.GetKeyDown(KeyCode.E) && !Input.GetKey(KeyCode.Mouse1) && !Input.GetKey(KeyCode.Mouse0));
        }

        public virtual bool ActionButtonReleased()
        {
            // Release checks ignore the other keys, so any release of the key counts.
            return Input.GetKeyUp(KeyCode.Mouse0);
        }

        public virtual bool RejectButtonReleased()
        {
            return Input.GetKeyUp(KeyCode.Mouse1);
        }

        public virtual bool InteractionButtonReleased()
        {
            return Input.GetKeyUp(KeyCode.E);
        }
    }

}
