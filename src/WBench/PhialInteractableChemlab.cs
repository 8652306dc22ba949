/*
 * Interactable wrapper around a PhialChemlab set in the inspector and initialised in Start.
 * Interact first stops whatever the table's grab controller holds. Then, if this phial can
 * interact, it runs the base interaction and passes the ChemlabTable to the phial's OnInteract.
 * Rejecting releases the hand before the base reject runs.
 */
using UnityEngine;

namespace WBench
{
    public class PhialInteractableChemlab : BaseInteractableWorkbench
    {
        #region Fields

        [SerializeField]
        private PhialChemlab currentPhial;

        /// <summary>
        /// Read by the grab controller for ManageHolders and desiredPosition, and by
        /// BigPhialChemlab for substance checks.
        /// </summary>
        public PhialChemlab CurrentPhial { get { return currentPhial; } }

        #endregion

        #region Methods

        public override void Start()
        {
            base.Start();
            currentPhial.Init();
        }

        /// <summary>
        /// interacted
        /// </summary>
        /// <param name="controller"></param>
        public override void Interact(BaseTable controller)
        {
            Debug.Log((this.controller as ChemlabTable).grabController.currentGrabbedObject + " " + canInteract);
            // The held object is looked up through the cached controller but stopped with the
            // passed one.
            if ((this.controller as ChemlabTable).grabController.currentGrabbedObject != null)
                (controller as ChemlabTable).grabController.currentGrabbedObject.StopInteraction(controller);

            if (!canInteract)
                return;

            base.Interact(controller);

            // canInteract is checked again after the base call, so the phial reacts only if it is
            // still true.
            if (canInteract)
                currentPhial.OnInteract(controller as ChemlabTable);
        }

        public override void StopInteraction(BaseTable controller)
        {
            base.StopInteraction(controller);
        }

        /// <summary>
        /// grabbed
        /// </summary>
        public override void OnGrab()
        {
            Debug.Log((controller as ChemlabTable).grabController.currentGrabbedObject);
            base.OnGrab();
        }

        /// <summary>
        /// item left but not rejected
        /// </summary>
        /// <param name="controller"></param>
        public override void OnPutOff(BaseTable controller)
        {
            base.OnPutOff(controller);
        }

        /// <summary>
        /// rejected
        /// </summary>
        /// <param name="controller"></param>
        public override void OnReject(BaseTable controller)
        {
            (controller as ChemlabTable).grabController.LeftItem();
            // Runs after the hand has already been released.
            base.OnReject(controller);
        }

        public override void RespawnNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
        {
            base.RespawnNotification(pos, message, duration, notificationType);
        }

        public override void ChangeDescription(string newDescription)
        {
            base.ChangeDescription(newDescription);
        }

        #endregion
    }
}
