/*
 * Links an interactable to the BasePart on the same GameObject. Start fetches that part, and
 * Interact, StopInteraction and OnReject are passed straight to it. Grab and put-off keep the base
 * class's empty behaviour.
 */
using UnityEngine;

namespace WBench
{
    /// <summary>Klasa odpowiedzialna za interakcje z czesciami w schemacie</summary>
    public class ItemInteractableWorkbench : BaseInteractableWorkbench
    {        
        [HideInInspector] public BasePart part;

        public override void Start()
        {            
            base.Start();
            // Fetched after base.Start; the forwarding methods below all depend on a BasePart
            // being present on this GameObject.
            part = GetComponent<BasePart>();
        }

        public override void Interact(BaseTable controller)
        {            
            part.Interact(controller);
        }

        public override void StopInteraction(BaseTable controller)
        {
            part.StopInteraction(controller);
        }

        public override void OnGrab()
        {
            base.OnGrab();

        }

        public override void OnPutOff(BaseTable controller)
        {           
            base.OnPutOff(controller);            
        }

        public override void OnReject(BaseTable controller)
        {
            part.OnReject(controller);
        }
    }
}
