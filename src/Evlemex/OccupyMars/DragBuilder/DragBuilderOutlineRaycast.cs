/*
 * Passes raycast hover on its collider to a linked builder. While the player looks at it holding a
 * DragBuilderPart, that builder's sockets are outlined, and the outlines are cleared when the look
 * ends. The DragBuilder reference is used when set; otherwise the DragBuilderStatic is used.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.DragBuilder
{
    public class DragBuilderOutlineRaycast : InteractableObject
    {
        [SerializeField]
        DragBuilder dragBuilder;
        [SerializeField]
        DragBuilderStatic dragBuilderStatic;
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            // The base handler always gets true for allowInteraction, whatever was passed in.
            base.OnRaycastStart(player, true);
            if (GameController.LocalPlayer.SelectedDragableObject.Get() == null)
            {
                return;
            }

            // Only a held object with a DragBuilderPart triggers outlining.
            DragBuilderPart dbp = GameController.LocalPlayer.SelectedDragableObject.Get().GetComponent<DragBuilderPart>();
            if (dbp != null)
            {
                if (dragBuilder != null)
                {
                    DragBuilderSocket.OutlineSockets(dragBuilder.GetSockets(), dbp);
                }
                else if (dragBuilderStatic != null)
                {
                    DragBuilderSocket.OutlineSockets(dragBuilderStatic.GetSockets(), dbp);
                }
            }
        }

        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);
            if (dragBuilder != null)
            {
                DragBuilderSocket.UnOutlineSockets(dragBuilder.GetSockets());
            }
            else if (dragBuilderStatic != null)
            {
                DragBuilderSocket.UnOutlineSockets(dragBuilderStatic.GetSockets());
            }
        }
    }
}
