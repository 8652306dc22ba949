using UnityEngine;

namespace WBench
{
    /// <summary>
    /// Receives what a table's input controller sees: raycast hits on objects and UI, the start and
    /// end of interactions, and the point the follow cube tracks. BaseInteractionReceiver is the
    /// no-op base of it.
    /// </summary>
    public interface IWorkbench
    {
        void OnInteraction(BaseInteractableWorkbench interactObject);
        void OnInteractionEnd(BaseInteractableWorkbench interactObject);
        void OnInteractionWithItemEnded(BaseInteractableWorkbench hitObject);
        void OnItemReset();
        void OnRaycastExit(BaseInteractableWorkbench hitObject);
        void OnRaycastHit(BaseInteractableWorkbench hitObject);
        void OnRaycastNull(BaseInteractableWorkbench hitObject);
        void UpdateCubeToFollow(Vector3 pos);
        void OnRaycastHitUI(BaseUIInteractableWorkbench hitUi);
        void OnInteractionWithUI(BaseUIInteractableWorkbench hitUi);
        void OnInteractionWithUIEnded(BaseUIInteractableWorkbench hitUI);
        void HideToInventory();
    }
}
