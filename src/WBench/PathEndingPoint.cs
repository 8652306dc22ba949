/*
 * Marks one end of a repaired path where the multimeter is placed to measure it. Init links the
 * point to its IPathEnd listener and hides it, and ActivateMeasureState shows it when measuring
 * can begin. A multimeter interaction parks the tool on the point and sets measured to 1, which
 * the listener adds up across ends. RestoreTool gives the tool back to the player and, once the
 * measurement is done, hides the point for good.
 */
using UnityEngine;


namespace WBench
{
    public class PathEndingPoint : BaseInteractableWorkbench
    {
        public GameObject tip;
        public IPathEnd listener;
        private BoxCollider currentCollider;
        private MeshRenderer currentRenderer;
        /// <summary>
        /// 1 while a multimeter is parked here and 0 otherwise; PathPart sums these values to know
        /// when both ends are covered.
        /// </summary>
        public int measured;
        public ToolInteractableWorkbench usedTool;
        private Transform previousToolParent;

        /// <summary>
        /// Resets measured and shownNotification so the point can be used again after the part is
        /// reinitialised.
        /// </summary>
        public void Init(IPathEnd listener)
        {
            this.listener = listener;
            measured = 0;
            currentCollider = GetComponent<BoxCollider>();
            currentRenderer = GetComponent<MeshRenderer>();
            currentCollider.enabled = false;
            shownNotification = false;
            tip.gameObject.SetActive(false);
        }

        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);

            // Reads this.controller, the inherited field, and not the method argument. It also
            // assumes a tool is in use.
            if((this.controller as WorkbenchTable).currentToolInUse.typeOfTool == WorkbenchEnums.ToolType.Multimeter)
            {
                MakeToolUnInteractable(controller);
                listener.OnMultimeterUse();
                tip.SetActive(false);
            }
        }

        /// <summary>
        /// Locks the tool: grabbing is blocked, it is flagged as measuring and linked back here,
        /// the grab controller drops it and its effects stop. Reparenting to the current variant
        /// keeps the tool with the board while the player's hand is free.
        /// </summary>
        public void MakeToolUnInteractable(BaseTable controller)
        {
            var currController = controller as WorkbenchTable;
            usedTool = currController.currentToolInUse;
            usedTool.canGrab = false;
            usedTool.duringMeasurment = true;
            usedTool.pathEnding = this;
            currController.grabController.LeftItem();
            usedTool.tool.ActivateUsingEffects(false);
            measured = 1;

            RespawnNotification(transform, Language.Get(KeyTranslation.MultimeterPlaced),1f, WorkbenchEnums.NotificationType.Information);
            usedTool.transform.SetParent(currController.currentVariant.transform);

        }

        /// <summary>
        /// Undoes MakeToolUnInteractable and shows the tip again for another try. With isDone true
        /// the collider, renderer and tip are then hidden, so the point cannot be used again until
        /// ActivateMeasureState turns it back on.
        /// </summary>
        public void RestoreTool(bool isDone)
        {
            usedTool.ResetPosition();
            usedTool.canGrab = true;
            usedTool.duringMeasurment = false;
            usedTool.pathEnding = null;
            usedTool.tool.ActivateUsingEffects(false);
            tip.SetActive(true);
            measured = 0;

            if (isDone)
            {
                currentCollider.enabled = false;
                currentRenderer.enabled = false;
                tip.gameObject.SetActive(false);
            }
        }

        public override void StopInteraction(BaseTable controller)
        {
            base.StopInteraction(controller);
        }

        

        public void ActivateMeasureState(bool isActive)
        {
            currentCollider.enabled = isActive;
            currentRenderer.enabled = isActive;
            tip.gameObject.SetActive(isActive);
        }

        public override void RespawnNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
        {
            base.RespawnNotification(pos, message, duration, notificationType);
        }
    }
}
