/*
 * Lets a soldering-bench tool move around and later snap back to where it started. Start records
 * the starting pose of movingTransform and pins the first two nodes of an optional cable to anchor
 * transforms. resetPosition restores that pose, pins the same cable nodes again and schedules the
 * cable's stop. The raycast and interact overrides from InteractableObject do no work of their
 * own.
 */
using UnityEngine;
using UltimateSurvival;

namespace Soldering
{
    public class Tool : InteractableObject
    {
        public enum ToolType
        {
            Hotair,
            SolderingIron,
            Scissors,
            ScrewDriver,
            Scanner,
            Pillers,
            MultimeterA,
            MultimeterB
        }

        [Header("Typ narzędzia")]
        public Tool.ToolType type;

        /// <summary>
        /// Captured once in Start; resetPosition depends on Start having already run.
        /// </summary>
        Vector3 startLocalPosition;
        Vector3 startPosition;
        Quaternion startRotation;

        public LayerMask layerMaskForTool;

        public Transform movingTransform;
        public Transform transformForCable;
        public Transform transformForCable2;
        public Transform transformForCable3;
        public CableSystem cable;

        public Vector3 rotationToUse;

        public bool isActive;

        public bool disableCableOnStart;

        void Start()
        {
            startPosition = movingTransform.position;
            // Both world and local position are stored; resetPosition applies the world one first
            // and the local one last, so the local value decides the final placement relative to
            // the current parent.
            startLocalPosition = movingTransform.localPosition;
            startRotation = movingTransform.rotation;
            if (cable != null)
            {
                // Node 0 (via GetStartNode) and node 1 are pinned to the two cable anchors, so the
                // cable needs at least two nodes, and three when transformForCable3 is assigned.
                cable.GetStartNode().transform.position = transformForCable.position;
                cable.CableNodes[1].transform.position = transformForCable2.position;
                if (transformForCable3 != null)
                {
                    // When a third anchor is assigned, node 2 is released with Free(); the third
                    // anchor's own position is not used here.
                    cable.CableNodes[2].Free();
                }

                if(disableCableOnStart)
                {
                    // Only runs when disableCableOnStart is set, whereas resetPosition always
                    // schedules the stop after 3 seconds.
                    cable.changeStopAfterTime(3f);
                }
            }
        }
        public void resetPosition()
        {
            movingTransform.position = startPosition;
            movingTransform.localPosition = startLocalPosition;
            movingTransform.rotation = startRotation;
            if (cable != null)
            {
                cable.GetStartNode().transform.position = transformForCable.position;
                cable.CableNodes[1].transform.position = transformForCable2.position;
                if (transformForCable3 != null)
                {
                    cable.CableNodes[2].Free();
                }
                cable.changeStopAfterTime(3f);
            }
        }

        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            if (!GameController.LocalPlayer.DragObject.Active && !GameController.LocalPlayer.DragObjectAnimation.Active)
            {

            }
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (!GameController.LocalPlayer.DragObject.Active && !GameController.LocalPlayer.DragObjectAnimation.Active)
            {

            }
        }

        public override void OnInteractEnd(PlayerEventHandler player)
        {
            
        }
    }
}
