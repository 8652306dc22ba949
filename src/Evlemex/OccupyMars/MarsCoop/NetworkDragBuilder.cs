/*
 * Replicates drag-builder placements across peers. The placing client finds the socket's index in
 * its IDragBuilder socket array and sends that index, the part's item name and its own player
 * netId to the server, which checks them and broadcasts them. Every other client drops a new copy
 * of that item in the world and, after the next physics step, snaps it to the socket at the same
 * index. Because sockets are matched by position, all peers must get the same socket order from
 * GetSockets.
 */
using System.Collections;
using Mirror;
using Evlemex.OccupyMars.DragBuilder;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.MarsCoop
{
    [RequireComponent(typeof(IDragBuilder))]
    public class NetworkDragBuilder : NetworkBehaviour
    {
        private IDragBuilder iDragBuilder;

        private void Awake()
        {
            iDragBuilder = GetComponent<IDragBuilder>();
        }

        public void SyncBuiltPart(Socket socket, DragBuilderPart part)
        {
            var localDragBuilder = iDragBuilder.GetSockets();
            for (var i = 0; i < localDragBuilder.Length; i++)
            {
                var localSocket = localDragBuilder[i];
                if (localSocket.Socket == socket)
                {
                    // Other peers resolve the socket from this index; index 3 here means
                    // sockets[3] on every client.
                    CmdSyncBuiltPart(i, part.ItemName, NetworkClient.localPlayer.netId);
                    return;
                }
            }

            MarsCoopLog.LogError(this, "Can't find socket " + socket.gameObject.name);
        }

        /// <summary>
        /// Any client may call this, not only the object's owner, so the server rechecks the index
        /// bounds and the part name before broadcasting.
        /// </summary>
        [Command(requiresAuthority = false)]
        private void CmdSyncBuiltPart(int socketIndex, string partName, uint sender)
        {
            var sockets = iDragBuilder.GetSockets();
            if (sockets == null || socketIndex < 0 || socketIndex >= sockets.Length || string.IsNullOrEmpty(partName))
            {
                MarsCoopLog.LogError(this, "Invalid built part data for socket " + socketIndex);
                return;
            }

            RpcSyncBuiltPart(socketIndex, partName, sender);
        }

        [ClientRpc]
        private void RpcSyncBuiltPart(int socketIndex, string partName, uint sender)
        {
            if (sender == NetworkClient.localPlayer.netId)
            {
                return; //Not need to update yourself
            }
            
            var sockets = iDragBuilder.GetSockets();
            if (sockets == null || socketIndex < 0 || socketIndex >= sockets.Length)
            {
                MarsCoopLog.LogError(this, "Can't find socket with index " + socketIndex);
                return;
            }

            if (string.IsNullOrEmpty(partName) ||
                !InventoryController.Instance.Database.FindItemByName(partName, out var dragBuilderPartItemData))
            {
                MarsCoopLog.LogError(this, "Can't find part " + partName);
                return;
            }

            var dropedPart = new System.Collections.Generic.List<GameObject>();
            // Spawns one unit of the part's item at this builder's position; only its
            // DragBuilderPart component is used below.
            var droppedObject = InventoryController.Instance.ItemDropHandler.dropItemInWorld(transform.position, 
                dragBuilderPartItemData, 1, ref dropedPart);
            var part = droppedObject != null ? droppedObject.GetComponent<DragBuilderPart>() : null;
            if (part == null)
            {
                MarsCoopLog.LogError(this, "Part " + partName + " is not a drag builder part");
                return;
            }

            var socket = sockets[socketIndex].Socket;

            
            StartCoroutine(SnapDragBuilderPart(socket, part));
        }

        private IEnumerator SnapDragBuilderPart(Socket socket, DragBuilderPart dragBuilderPart)
        {
            // Snapping waits for one FixedUpdate after the drop, so it runs after the new part's
            // first physics step.
            yield return new WaitForFixedUpdate();
            dragBuilderPart.LastCollisionSocket = socket;
            dragBuilderPart.onSnap();
        }
    }
}
