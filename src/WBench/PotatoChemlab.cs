/*
 * Potato crushable that repeats the grab after the base interaction and takes itself off its stand
 * with a second GrabItem call.
 */
using UnityEngine;

namespace WBench
{
    public class PotatoChemlab : BaseCrushableChemlab
    {
        #region Methods

        public override void Interact(BaseTable controller)
        {
            // The base already tries to grab. A repeated GrabItem is ignored by the grab
            // controller while something is held or status is not Free.
            base.Interact(controller);

            if (!interactable.canInteract)
                return;

            // Reassigned on every call, whereas the base keeps only the first table.
            this.controller = controller as ChemlabTable;
            if (!this.controller.grabController.isGrabbed && this.controller.grabController.canGrab)
            {
                this.controller.grabController.GrabItem(interactable);

                if (spotHolder != null)
                    OnTakenFromStand();
            }
        }

        public override void OnTakenFromStand()
        {
            base.OnTakenFromStand();

            // Frees the stand spot and clears spotHolder so later interactions skip this step.
            // Grabbing is then re-enabled before the grab is retried.
            spotHolder.TakeItemFromSpot();
            spotHolder = null;
            controller.grabController.canGrab = true;
            controller.grabController.GrabItem(interactable);
        }

        #endregion
    }
}
