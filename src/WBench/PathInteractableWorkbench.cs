/*
 * Passes interaction with a board path on to its serialized PathPart. It also stops a repair in
 * progress when the player's raycast leaves the path. Grab, put-off and reject add nothing to the
 * base class.
 */
using UnityEngine;

namespace WBench
{
    public class PathInteractableWorkbench : BaseInteractableWorkbench
    {        
        [SerializeField] private PathPart currentPart;

        public override void Start()
        {
            base.Start();
        }

        public override void Interact(BaseTable controller)
        {
            base.Interact(controller);
            currentPart.Interact(controller);
        }

        public override void StopInteraction(BaseTable controller)
        {
            base.StopInteraction(controller);
            currentPart.StopInteraction(controller);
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
            base.OnReject(controller);
        }

        public override void OnRaycastExit()
        {
            base.OnRaycastExit();

            // Looking away mid-repair ends the repair, using the controller resolved in the base
            // Start because no controller is passed to OnRaycastExit.
            if(currentPart.duringRepair)
            {
                currentPart.StopInteraction(controller);
            }
        }
    }
}
