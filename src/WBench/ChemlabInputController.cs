using UnityEngine;

namespace WBench
{
    /// <summary>
    /// Chem lab input. Per frame it runs hit handling, click handling and UI input, then checks the
    /// K shortcut.
    /// </summary>
    public class ChemlabInputController : BaseInputController
    {
        #region Fields

        public ChemlabTable controller;

        #endregion

        #region Methods

        /// <summary>
        /// init cam&listener
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="listener"></param>
        public override void Init(Camera camera, IWorkbench listener, Camera zoomCamera, Vector3 position, BaseTable controller)
        {
            base.Init(camera, listener, zoomCamera, position, controller);
        }

        /// <summary>
        /// update data every frame grabbed or not
        /// </summary>
        /// <param name="isGrabbed"></param>
        public override void UpdateInput(bool isGrabbed)
        {
            // The incoming argument is ignored. From here on, isGrabbed is true when the grab
            // status is Free (hand empty) and false while Grabbed or WaitingForPhial.
            isGrabbed = controller.grabController.status == ChemlabEnums.GrabReadinessStatus.Free ? true : false;

            // Hit handling runs first so hitObject refers to this frame's hover before clicks act
            // on it.
            ManageHitCases(isGrabbed);

            ManageInputWhileGrabbed(isGrabbed);

            ManageInputUI();

            // Read with Unity's legacy Input, not Rewired. Fires in any grab state.
            if(Input.GetKeyDown(KeyCode.K))
            {
                listener.HideToInventory();
            }
        }

        /// <summary>
        /// hittet allowed object
        /// </summary>
        /// <param name="f"></param>
        /// <param name="isGrabbed"></param>
        public override void HittedProperObject(BaseInteractableWorkbench f, bool isGrabbed)
        {
            base.HittedProperObject(f, isGrabbed);
        }

        /// <summary>
        /// hitted forbidden object
        /// </summary>
        public override void HittedOtherObject()
        {
            base.HittedOtherObject();
        }

        /// <summary>
        /// hitted any ui
        /// </summary>
        /// <param name="hit"></param>
        public override void HittedUIObject(RaycastHit hit)
        {
            base.HittedUIObject(hit);
        }

        /// <summary>
        /// management while hitting object(with raycast)
        /// </summary>
        /// <param name="isGrabbed"></param>
        public override void ManageHitCases(bool isGrabbed)
        {
            base.ManageHitCases(isGrabbed);
        }
        
        /// <summary>
        /// user input cases(not hit)
        /// </summary>
        /// <param name="isGrabbed"></param>
        public override void ManageInputCases(bool isGrabbed)
        {
            base.ManageInputCases(isGrabbed);
        }

        /// <summary>
        /// input for ui
        /// </summary>
        public override void ManageInputUI()
        {
            base.ManageInputUI();
        }

        /// <summary>
        /// user input while holding item
        /// </summary>
        /// <param name="isGrabbed"></param>
        public override void ManageInputWhileGrabbed(bool isGrabbed)
        {
            // Clicks act only while the status is Free. Interaction and action clicks both
            // interact with the hovered object. A reject click resets the item. Both branches can
            // run in the same frame.
            if(isGrabbed)
            {
                if(OnlyInteractionClicked() || OnlyActionClicked())
                {
                    // A click with nothing hovered is ignored.
                    if(hitObject != null)
                        listener.OnInteraction(hitObject);
                }

                if(OnlyRejectClicked())
                {
                    listener.OnItemReset();
                }
            }
        }

        /// <summary>
        /// only action button pressed
        /// </summary>
        /// <returns></returns>
        public override bool OnlyActionClicked()
        {
            return base.OnlyActionClicked();
        }

        /// <summary>
        /// only reject button pressed
        /// </summary>
        /// <returns></returns>
        public override bool OnlyRejectClicked()
        {
            return base.OnlyRejectClicked();
        }

        /// <summary>
        /// only interaction button pressed
        /// </summary>
        /// <returns></returns>
        public override bool OnlyInteractionClicked()
        {
            return base.OnlyInteractionClicked();
        }

        /// <summary>
        /// input recieved on action button release
        /// </summary>
        /// <returns></returns>
        public override bool ActionButtonReleased()
        {
            return base.ActionButtonReleased();
        }

        /// <summary>
        /// input recieved on interaction button release
        /// </summary>
        /// <returns></returns>
        public override bool InteractionButtonReleased()
        {
            return base.InteractionButtonReleased();
        }
        
        /// <summary>
        /// input recieved on reject button release
        /// </summary>
        /// <returns></returns>
        public override bool RejectButtonReleased()
        {
            return base.RejectButtonReleased();
        }

        #endregion
    }

}
