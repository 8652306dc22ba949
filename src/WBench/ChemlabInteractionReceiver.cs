using UnityEngine;
using DG.Tweening;

namespace WBench
{
    /// <summary>
    /// Routes events from the input controller to the hovered interactable, the grab controller and
    /// the table's info canvas and drag sprite.
    /// </summary>
    public class ChemlabInteractionReceiver : BaseInteractionReceiver
    {
        #region Fields

        public ChemlabTable controller;

        #endregion

        #region Methods

        /// <summary>
        /// init receiveer
        /// </summary>
        /// <param name="controller"></param>
        public override void Init(BaseTable controller)
        {
            base.Init(controller);
            this.controller = controller as ChemlabTable;
        }

        /// <summary>
        /// interaction from input controller
        /// </summary>
        /// <param name="interactObject"></param>
        public override void OnInteraction(BaseInteractableWorkbench interactObject)
        {
            base.OnInteraction(interactObject);
            // Base handling runs first, then the item's own Interact with this table.
            interactObject.Interact(controller);
        }

        /// <summary>
        /// interaction stopped signal
        /// </summary>
        /// <param name="interactObject"></param>
        public override void OnInteractionEnd(BaseInteractableWorkbench interactObject)
        {
            base.OnInteractionEnd(interactObject);
            interactObject.StopInteraction(controller);
        }

        /// <summary>
        /// interacted with item
        /// </summary>
        /// <param name="hitObject"></param>
        public override void OnInteractionWithItem(BaseInteractableWorkbench hitObject)
        {
            base.OnInteractionWithItem(hitObject);
        }

        /// <summary>
        /// end of interacting
        /// </summary>
        /// <param name="hitObject"></param>
        public override void OnInteractionWithItemEnded(BaseInteractableWorkbench hitObject)
        {
            base.OnInteractionWithItemEnded(hitObject);

            // Ending an item interaction returns whatever is held through the same reset used by
            // reject and put-down.
            controller.grabController.ResetItemToStartPosition();
        }

        /// <summary>
        /// forced item reset from input controller
        /// </summary>
        public override void OnItemReset()
        {
            base.OnItemReset();
            controller.grabController.ResetItemToStartPosition();
        }

        public override void OnItemLeft()
        {
            base.OnItemLeft();
            // Put-down also goes through ResetItemToStartPosition, so leftOverPositions decides
            // where the item lands.
            controller.grabController.ResetItemToStartPosition();
        }

        /// <summary>
        /// exit from raycast
        /// </summary>
        /// <param name="hitObject"></param>
        public override void OnRaycastExit(BaseInteractableWorkbench hitObject)
        {
            base.OnRaycastExit(hitObject);
            hitObject.OnRaycastExit();
            controller.infoCanvas.HideCanvas();
        }

        /// <summary>
        /// hit object
        /// </summary>
        /// <param name="hitObject"></param>
        public override void OnRaycastHit(BaseInteractableWorkbench hitObject)
        {
            base.OnRaycastHit(hitObject);
            hitObject.OnRaycastHit();
            // Recorded even when the object cannot be interacted with.
            controller.currentRaycastedObject = hitObject;

            if(hitObject.canInteract)
            {
                // The canvas is hidden before being re-activated and re-initialised, so moving
                // from one item to the next restarts its display.
                controller.infoCanvas.HideCanvas();
                controller.infoCanvas.gameObject.SetActive(true);
                controller.infoCanvas.Init(hitObject.translationName, hitObject.ItemIcon, hitObject.DefaultInfoPosition, hitObject.transform.position);
            }
        }

        /// <summary>
        /// hit null
        /// </summary>
        /// <param name="hitObject"></param>
        public override void OnRaycastNull(BaseInteractableWorkbench hitObject)
        {
            base.OnRaycastNull(hitObject);
            controller.infoCanvas.HideCanvas();
            hitObject.OnRaycastExit();
        }

        /// <summary>
        /// setting invisible cube target position - following the hit point
        /// </summary>
        /// <param name="pos"></param>
        public override void UpdateCubeToFollow(Vector3 pos)
        {
            base.UpdateCubeToFollow(pos);
            // The smoothing rate of 15 is tied to frame rate. At 60 fps the cube covers 15/60 =
            // 25% of the gap each frame.
            controller.cubeToFollow.transform.position = Vector3.Lerp(controller.cubeToFollow.transform.position, pos, Time.deltaTime * 15f);
        }

        /// <summary>
        /// interaction with ui
        /// </summary>
        /// <param name="hitUi"></param>
        public override void OnInteractionWithUI(BaseUIInteractableWorkbench hitUi)
        {
            base.OnInteractionWithUI(hitUi);

            hitUi.OnClick(controller);
        }

        /// <summary>
        /// end of interacton with UI
        /// </summary>
        /// <param name="hitUI"></param>
        public override void OnInteractionWithUIEnded(BaseUIInteractableWorkbench hitUI)
        {
            base.OnInteractionWithUIEnded(hitUI);
            // The drag sprite is hidden even when no UI element is passed.
            controller.dragSprite.gameObject.SetActive(false);

            if (hitUI != null)
            {
                hitUI.OnClickReleased(controller);
            }
        }

        /// <summary>
        /// raycast on ui hit
        /// </summary>
        /// <param name="hitUi"></param>
        public override void OnRaycastHitUI(BaseUIInteractableWorkbench hitUi)
        {
            base.OnRaycastHitUI(hitUi);

            hitUi.OnRaycastHit(controller);
        }

        /// <summary>
        /// raycast exit from ui
        /// </summary>
        /// <param name="hitUi"></param>
        public override void OnRaycastExitUI(BaseUIInteractableWorkbench hitUi)
        {
            base.OnRaycastExitUI(hitUi);

            hitUi.OnRaycastExit(controller);
        }

        public override void HideToInventory()
        {
            // Bound to the K key in ChemlabInputController.
            controller.TryAddToInventory();
        }

        #endregion
    }

}
