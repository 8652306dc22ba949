/*
 * Lets one raycast target outline the sockets of several static drag builders at once. Awake maps
 * the item name of each DragBuilderPart that any of their sockets supports to the builders
 * offering such a socket, listing each builder once per name. When the player looks at this object
 * while dragging a builder part, the sockets of every builder listed for that part's name are
 * outlined. When the raycast ends, those same builders are un-outlined and forgotten.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using cakeslice;
using UltimateSurvival;
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.DragBuilder
{
    public class MultipleDragBuildersOutlinesRaycast : InteractableObject
    {
        [SerializeField] private List<DragBuilderStatic> dragBuildersStatic;
        [SerializeField] private bool dontOutlineInactiveSockets;
        
        
        /// <summary>
        /// Keyed by DragBuilderPart.ItemName and built once in Awake from the serialized builder
        /// list.
        /// </summary>
        private Dictionary<string, List<DragBuilderStatic>> dragBuildersDictionary;

        /// <summary>
        /// The list outlined at raycast start, kept so the same builders can be un-outlined at
        /// raycast end. It is the dictionary's own list, not a copy.
        /// </summary>
        private List<DragBuilderStatic> outlinedDragBuildersStatic;
        void Awake()
        {
            dragBuildersDictionary = new Dictionary<string, List<DragBuilderStatic>>();
            foreach (var item in dragBuildersStatic)
            {
                foreach (var socket in item.GetSockets())
                {
                    AddEntryToDictionary(socket, item);
                }
            }
        }

        /// <summary>
        /// Context-menu helper that logs every key as an error-level message.
        /// </summary>
        [ContextMenu("dict")]
        public void dict()
        {
            foreach (var item in dragBuildersDictionary)
            {
                Debug.LogError((item.Key ?? String.Empty));
            }
        }

        private void AddEntryToDictionary(DragBuilderSocket socket, DragBuilderStatic dragBuilderStatic)
        {
            foreach (var item in socket.Socket.GetSupportPieceList())
            {
                DragBuilderPart DBP = item.Piece.GetComponent<DragBuilderPart>();

                // Supported pieces without a DragBuilderPart are ignored.
                if (DBP == null)
                    continue;
                
                if (!dragBuildersDictionary.TryGetValue(DBP.ItemName, out var builders))
                {
                    dragBuildersDictionary.Add(DBP.ItemName, new List<DragBuilderStatic>() {dragBuilderStatic});
                    continue;
                }

                if (builders.Contains(dragBuilderStatic))
                {
                    continue;
                }
                
                builders.Add(dragBuilderStatic);
                continue;
            }
        }
        public override void OnRaycastStart (PlayerEventHandler player, bool allowInteraction)
        {
            // Passes true for interaction regardless of allowInteraction.
            base.OnRaycastStart(player, true);
            
            if (GameController.LocalPlayer.SelectedDragableObject.Get() == null)
                return;

            DragBuilderPart DBP = GameController.LocalPlayer.SelectedDragableObject.Get()
                .GetComponent<DragBuilderPart>();

            if (DBP == null)
                return;

            // A name that isn't in the map leaves builders null, so nothing is outlined.
            dragBuildersDictionary.TryGetValue(DBP.ItemName, out var builders);

            if (builders == null)
                return;

            outlinedDragBuildersStatic = builders;

            foreach (var outlinedBuilders in outlinedDragBuildersStatic)
            {
                DragBuilderSocket.OutlineSockets(outlinedBuilders.GetSockets(), DBP);
            }
        }
    
        public override void OnRaycastEnd (PlayerEventHandler player)
        {
            base.OnRaycastEnd (player);

            if (outlinedDragBuildersStatic == null)
                return;

            foreach (DragBuilderStatic DBS in outlinedDragBuildersStatic)
            {
                DragBuilderSocket.UnOutlineSockets(DBS.GetSockets());
            }

            outlinedDragBuildersStatic = null;
        }
    }
}
