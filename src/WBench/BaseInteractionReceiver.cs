using UnityEngine;

namespace WBench
{
    /// <summary>
    /// No-op IWorkbench implementation. Subclasses override only the callbacks they need, and the
    /// input controller can call any of them.
    /// </summary>
    public class BaseInteractionReceiver : IWorkbench
    {
        public virtual void Init(BaseTable controller)
        {
        }

        public virtual void OnInteraction(BaseInteractableWorkbench interactObject)
        {
        }

        /// <summary>
        /// Called on any action or interaction release while a target is tracked, even if the press
        /// happened elsewhere.
        /// </summary>
        public virtual void OnInteractionEnd(BaseInteractableWorkbench interactObject)
        {
        }

        public virtual void OnInteractionWithItem(BaseInteractableWorkbench hitObject)
        {
        }

        public virtual void OnInteractionWithItemEnded(BaseInteractableWorkbench hitObject)
        {
        }

        public virtual void OnItemLeft()
        {
        }

        /// <summary>
        /// Called on a reject press while an item is held, whether or not a target is under the
        /// ray.
        /// </summary>
        public virtual void OnItemReset()
        {
        }

        /// <summary>
        /// When raycast stop hitting given object
        /// </summary>
        public virtual void OnRaycastExit(BaseInteractableWorkbench hitObject)
        {
        }

        /// <summary>
        /// When raycast starts to hit another object
        /// </summary>
        public virtual void OnRaycastHit(BaseInteractableWorkbench hitObject)
        {
        }

        /// <summary>
        /// When raycast didn't hit anything or hits object without BaseInteractableWorkbench component
        /// </summary>
        public virtual void OnRaycastNull(BaseInteractableWorkbench hitObject)
        {
        }

        /// <summary>
        /// Update position of cube used for fitting tools
        /// </summary>
        public virtual void UpdateCubeToFollow(Vector3 pos)
        {
        }

        /// <summary>
        /// Called every frame the ray rests on a UI element, not only on entry.
        /// </summary>
        public virtual void OnRaycastHitUI(BaseUIInteractableWorkbench hitUi)
        {
        }

        public virtual void OnRaycastExitUI(BaseUIInteractableWorkbench hitUi)
        {
        }

        public virtual void OnInteractionWithUI(BaseUIInteractableWorkbench hitUi)
        {

        }

        public virtual void OnInteractionWithUIEnded(BaseUIInteractableWorkbench hitUI)
        {

        }

        public virtual void HideToInventory()
        {
        }
    }
}
