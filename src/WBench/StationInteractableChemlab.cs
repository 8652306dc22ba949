/*
 * Interactable that passes its behaviour to a BaseStationFunctionality assigned in the inspector.
 * Start gives the functionality a reference back to this interactable. Interact runs the base
 * interaction and then, only if canInteract is still true, calls the functionality's OnInteraction
 * with the table cast to ChemlabTable.
 */
using UnityEngine;

namespace WBench
{
    public class StationInteractableChemlab : BaseInteractableWorkbench
    {
        #region Fields

        public BaseStationFunctionality functionality;

        #endregion

        #region Methods

        public override void Start()
        {
            base.Start();

            // Stores this interactable in the functionality's interactable field.
            functionality.Init(this);
        }

        /// <summary>
        /// interaction
        /// </summary>
        /// <param name="controller"></param>
        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);

            // Checked after the base call, so the base interaction runs even when the station
            // refuses.
            if (!canInteract)
                return;

            functionality.OnInteraction(controller as ChemlabTable);
        }

        public override void StopInteraction(BaseTable controller)
        {
            base.StopInteraction(controller);
        }

        /// <summary>
        /// raycast hit
        /// </summary>
        public override void OnRaycastHit()
        {
            base.OnRaycastHit();
        }

        /// <summary>
        /// raycast exit
        /// </summary>
        public override void OnRaycastExit()
        {
            base.OnRaycastExit();
        }

        public override void RespawnNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
        {
            base.RespawnNotification(pos, message, duration, notificationType);
        }

        #endregion
    }

}
