/*
 * Implements the workbench's reactions to input-controller events by acting on the WorkbenchTable
 * passed to Init. It tracks the targeted object and shows its info canvas, adding a repair
 * description for broken parts that have a recipe. It also forwards interactions to objects, moves
 * the follow cube and hands drop and reset requests to the grab controller. Init must run first,
 * since most handlers read controller.
 */
using UnityEngine;

namespace WBench
{
    public class WorkbenchInteractionReceiver : BaseInteractionReceiver
    {
        public WorkbenchTable controller;

        public override void Init(BaseTable controller)
        {
            base.Init(controller);

            this.controller = controller as WorkbenchTable;
        }

        /// <summary>
        /// The input controller calls this on every frame the same target stays under the ray. For
        /// interactable targets, the canvas is therefore hidden, reactivated and re-initialised
        /// each time.
        /// </summary>
        public override void OnRaycastHit(BaseInteractableWorkbench f)
        {
            f.OnRaycastHit();
            controller.currentRaycastedObject = f;
            if (f.canInteract)
            {
                controller.infoCanvas.HideCanvas();
                controller.infoCanvas.gameObject.SetActive(true);
                controller.infoCanvas.Init(f.translationName, f.ItemIcon, f.DefaultInfoPosition, f.transform.position);

                VariantPart v = f.GetComponent<VariantPart>();


                if (v != null)
                {
                    if (v.isBroken)
                    {
                        // Broken variant parts show the repair text only if a recipe is assigned;
                        // the canvas is initialised again before the description is added.
                        if (v.repairProfile.currentRecipe != null)
                        {
                            controller.infoCanvas.Init(f.translationName, f.ItemIcon, f.DefaultInfoPosition, f.transform.position);
                            controller.infoCanvas.ShowRepairDescription(true, v.repairProfile.currentRecipe.description);
                        }
                    }
                }


            }
        }

        public override void OnRaycastExit(BaseInteractableWorkbench f)
        {
            controller.currentRaycastedObject = null;
            controller.infoCanvas.HideCanvas();
            f.OnRaycastExit();
        }

        public override void OnRaycastNull(BaseInteractableWorkbench hitObject)
        {

            controller.currentRaycastedObject = null;
            controller.infoCanvas.HideCanvas();
            hitObject.OnRaycastExit();
        }

        public override void OnInteraction(BaseInteractableWorkbench interactObject)
        {
            // A null argument means the player clicked with an item held but no target. Only a
            // held VariantPart is then fitted into its spot, and anything else is ignored.
            if (interactObject != null)
            {
                interactObject.Interact(controller);
            }
            else
            {
                if(controller.grabController.currentGrabbedObject != null)
                {
                    VariantPart v = controller.grabController.currentGrabbedObject.GetComponent<VariantPart>();

                    if (v != null)
                    {
                        v.FitPartInProperSpot(controller);
                    }
                }
            }
        }

        public override void OnInteractionEnd(BaseInteractableWorkbench interactObject)
        {
            interactObject.StopInteraction(controller);
        }

        /// <summary>
        /// After a drop, the bare hand becomes the active tool again; the reset path below does the
        /// same.
        /// </summary>
        public override void OnItemLeft()
        {
            controller.grabController.LeftItem();
            controller.currentToolInUse = controller.handTool;
        }

        public override void OnItemReset()
        {
            controller.grabController.ResetItemToStartPosition();
            controller.currentToolInUse = controller.handTool;
        }

        public override void OnInteractionWithItem(BaseInteractableWorkbench interactableItem)
        {
            // Only Object and Spot targets react; other types, such as tools, are ignored here.
            if(interactableItem.TypeOfInteractable == WorkbenchEnums.InteractableType.Object || interactableItem.TypeOfInteractable == WorkbenchEnums.InteractableType.Spot)
            {
                interactableItem.Interact(controller);
            }
        }

        public override void OnInteractionWithItemEnded(BaseInteractableWorkbench interactableItem)
        {
            interactableItem.StopInteraction(controller);
        }

        public override void UpdateCubeToFollow(Vector3 pos)
        {
            // Each coordinate is rounded to five decimal places. For example, x = 1.2345678
            // becomes 1.23457 (the nearest float to it), which keeps the cube from picking up tiny
            // variations in hit points.
            controller.cubeToFollow.transform.position = new Vector3((float)System.Math.Round(pos.x, 5), (float)System.Math.Round(pos.y, 5), (float)System.Math.Round(pos.z, 5));
        }

        public override void OnInteractionWithUI(BaseUIInteractableWorkbench hitUi)
        {
            base.OnInteractionWithUI(hitUi);
            hitUi.OnClick(controller);
        }

        public override void OnInteractionWithUIEnded(BaseUIInteractableWorkbench hitUI)
        {
            base.OnInteractionWithUIEnded(hitUI);
            // The drag sprite is hidden on every drag end. OnClickReleased is skipped when the
            // release happened away from any UI element, since the input controller then passes
            // null.
            controller.dragSprite.gameObject.SetActive(false);
            if(hitUI != null)
            {
                hitUI.OnClickReleased(controller);
            }
        }

        public override void OnRaycastExitUI(BaseUIInteractableWorkbench hitUi)
        {
            base.OnRaycastExitUI(hitUi);
        }

        public override void OnRaycastHitUI(BaseUIInteractableWorkbench hitUi)
        {
            base.OnRaycastHitUI(hitUi);
        }
    }
}
