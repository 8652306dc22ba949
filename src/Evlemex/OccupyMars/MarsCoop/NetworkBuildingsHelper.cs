/*
 * Mirrors local building actions to the other players in a Mirror co-op session. A local event
 * fires when a piece is placed or when a drag-builder part is built or removed. Each event becomes
 * a server command that carries the sender's netId. The server relays it as a client RPC. Other
 * clients replay the action, while the sender either skips it or binds its already-placed object.
 * A one-shot ignore flag, set just before each replay, stops the replay's own event from going
 * back to the server. A queue pairs sender pieces with server-spawned network buildings, and a
 * socket-to-part dictionary lets later removals find replayed parts.
 */
using Mirror;
using Evlemex.OccupyMars.BuildingsUI;
using Evlemex.OccupyMars.DragBuilder;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkBuildingsHelper : NetworkBehaviour
    {
        [SerializeField] private NetworkBuilding networkBuildingPrefab;
        [SerializeField] private NetworkBuildingHolder networkBuildingHolderPrefab;
        [SerializeField] private BuildingsSectionData buildingsSectionData;
        /// <summary>
        /// One-shot flags, one per event kind. An RPC replay sets a flag, and the next matching
        /// local event clears it and is dropped.
        /// </summary>
        private bool ignoreNextBuildingPlacedEvent;
        private bool ignoreNextDragBuilderPartPlacedEvent;
        private bool ignoreNextDragBuilderPartRemovedEvent;

        public BuildingsSectionData BuildingsSectionData => buildingsSectionData;

        /// <summary>
        /// Holds at most one part per drag-builder socket. Dictionary.Add throws if a socket is
        /// already present, so the RPC path checks ContainsKey before adding.
        /// </summary>
        private Dictionary<DragBuilderSocket, DragBuilderPart> dragBuilderPartsDict = new Dictionary<DragBuilderSocket, DragBuilderPart>();
        /// <summary>
        /// FIFO of pieces this client placed and is still waiting on the server for. Each sender
        /// RPC dequeues one, so pairing depends on the RPCs returning in the order the commands
        /// were sent.
        /// </summary>
        private Queue<BuildingPiece> buildingsToInitialize = new Queue<BuildingPiece>();
        private Queue<BuildingHolder> holdersToInitialize = new Queue<BuildingHolder>();

        private void OnEnable()
        {
            // In batch mode no local events are subscribed, so such an instance never originates
            // commands.
            if (Application.isBatchMode) 
                return;

            BuildingHelpers.OnPiecePlacedByPlayer += onPiecePlacedByPlayer;
            BuildingHolder.OnBuildingHolderSpawned += onBuildingHolderSpawned;
            DragBuilderPart.OnPartBuilt += onDragBuilderPartBuilt;
            DragBuilderPart.OnPartRemoved += onDragBuilderPartRemoved;
        }

        private void OnDisable()
        {
            // Uses the same guard as OnEnable, so it only unsubscribes what was subscribed.
            if (Application.isBatchMode)
                return;

            BuildingHelpers.OnPiecePlacedByPlayer -= onPiecePlacedByPlayer;
            BuildingHolder.OnBuildingHolderSpawned -= onBuildingHolderSpawned;
            DragBuilderPart.OnPartBuilt -= onDragBuilderPartBuilt;
            DragBuilderPart.OnPartRemoved -= onDragBuilderPartRemoved;
        }

        private void OnBuildingSpawned(GameObject building)
        {
            MarsCoopLog.Log(this, "ON BUILDING SPAWNED", MarsCoopLog.LogColor.Cyan);
        }

        /// <summary>
        /// Turns a local drag builder and socket into values that name them on every client: the
        /// NetworkIdentity above the builder, the builder's index among that identity's
        /// IDragBuilder children, and the socket's index in GetSockets(). For example, if the
        /// builder is the second of three, componentIndex is 1, and if the socket is fourth,
        /// socketIndex is 3. On any miss it logs, returns false, and leaves the unresolved indices
        /// at -1.
        /// </summary>
        private bool GetDragBuilderInfo(IDragBuilder dragBuilder, Socket socket,
            out NetworkIdentity networkIdentity, out int dragBuilderComponentIndex, out int socketIndex)
        {
            socketIndex = -1;
            dragBuilderComponentIndex = -1;

            networkIdentity = dragBuilder.GetTransform().GetComponentInParent<NetworkIdentity>();
            if (networkIdentity == null)
            {
                MarsCoopLog.LogError(this, $"Network identity is null");
                return false;
            }

            var dragBuilders = networkIdentity.GetComponentsInChildren<IDragBuilder>();
            for (int i = 0; i < dragBuilders.Length; i++)
            {
                if (dragBuilders[i] == dragBuilder)
                {
                    dragBuilderComponentIndex = i;
                    break;
                }
            }

            if (dragBuilderComponentIndex == -1)
            {
                MarsCoopLog.LogError(this, $"Can't find correct drag builder on object");
                return false;
            }

            var sockets = dragBuilder.GetSockets();
            for (int i = 0; i < sockets.Length; i++)
            {
                if (sockets[i].Socket == socket)
                {
                    socketIndex = i;
                    break;
                }
            }

            if (socketIndex == -1)
            {
                MarsCoopLog.LogError(this, $"Can't find correct socket");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inverse of GetDragBuilderInfo on the receiving side. Both indices are range-checked, so
        /// values that don't match this client's hierarchy give false instead of an exception.
        /// </summary>
        private static bool TryGetDragBuilderSocket(NetworkIdentity networkObject, int componentIndex, int socketIndex,
            out DragBuilderSocket dragBuilderSocket)
        {
            dragBuilderSocket = default;
            if (networkObject == null)
                return false;

            var dragBuilders = networkObject.GetComponentsInChildren<IDragBuilder>();
            if (componentIndex < 0 || componentIndex >= dragBuilders.Length)
                return false;

            var sockets = dragBuilders[componentIndex].GetSockets();
            if (sockets == null || socketIndex < 0 || socketIndex >= sockets.Length)
                return false;

            dragBuilderSocket = sockets[socketIndex];
            return true;
        }

        private void onPiecePlacedByPlayer(BuildingPiece piece, Socket socket)
        {
            // Swallows the event raised by RpcSpawnPiece's own replay on this client.
            if (ignoreNextBuildingPlacedEvent)
            {
                ignoreNextBuildingPlacedEvent = false;
                return;
            }

            // A socket-bound piece needs the network building of the piece it attaches to. This is
            // checked before enqueuing, so the queue only ever holds pieces for which a command is
            // actually sent.
            if (piece.RequiresSockets && NetworkBuilding.GetNetworkBuildingAssignedToLocalBuilding(socket.Piece) == null)
            {
                MarsCoopLog.LogError(this, $"Can't find network building for piece {piece.Name}");
                return;
            }

            // Enqueued before the command so the piece is waiting when this client's own RPC comes
            // back.
            buildingsToInitialize.Enqueue(piece);

            if (piece.RequiresSockets)
            {
                var networkBuilding = NetworkBuilding.GetNetworkBuildingAssignedToLocalBuilding(socket.Piece);
                var networkSocket = networkBuilding.GetNetworkSocket(socket);

                // Sends the world position and Euler rotation despite the parameter names, plus
                // the local player's netId so the RPC can tell the originator apart.
                CmdSpawnPiece(piece.Name, networkBuilding, networkSocket.Id, piece.transform.position, piece.transform.eulerAngles,
                    NetworkClient.localPlayer.netId);
            }
            else
            {
                // A null host building and socket id -1 mark a free-standing piece.
                CmdSpawnPiece(piece.Name, null, -1, piece.transform.position, piece.transform.eulerAngles, NetworkClient.localPlayer.netId);
            }
        }

        private void onBuildingHolderSpawned(BuildingHolder spawnedBuildingHolder)
        {
        }

        private void onDragBuilderPartBuilt(IDragBuilder dragBuilder, Socket socket, DragBuilderPart part)
        {
            if (ignoreNextDragBuilderPartPlacedEvent)
            {
                ignoreNextDragBuilderPartPlacedEvent = false;
                return;
            }

            // On failure nothing is recorded and no command is sent.
            if (!GetDragBuilderInfo(dragBuilder, socket, out NetworkIdentity networkIdentity, out int componentIndex, out int socketIndex))
            {
                return;
            }

            // Records the part under its socket so the dictionary matches what other clients build
            // through the RPC.
            dragBuilderPartsDict.Add(dragBuilder.GetSockets()[socketIndex], part);
            CmdSpawnDragBuilderPart(networkIdentity, componentIndex, socketIndex, part.ItemName, NetworkClient.localPlayer.netId);
        }

        private void onDragBuilderPartRemoved(IDragBuilder dragBuilder, Socket socket, DragBuilderPart part)
        {
            if (ignoreNextDragBuilderPartRemovedEvent)
            {
                ignoreNextDragBuilderPartRemovedEvent = false;
                return;
            }

            if (!GetDragBuilderInfo(dragBuilder, socket, out NetworkIdentity networkIdentity, out int componentIndex, out int socketIndex))
            {
                return;
            }

            // Remove is a no-op if the socket was never recorded.
            dragBuilderPartsDict.Remove(dragBuilder.GetSockets()[socketIndex]);
            CmdRemoveDragBuilderPart(networkIdentity, componentIndex, socketIndex, part.ItemName, NetworkClient.localPlayer.netId);
        }

        /// <summary>
        /// requiresAuthority = false lets any client call this on the helper. The server
        /// instantiates the network-building prefab at the given pose and spawns it, then passes
        /// the new building in the RPC. Spawning first means the building is already known to
        /// clients when the RPC referencing it arrives.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdSpawnPiece(string pieceName, NetworkBuilding insideWho, int socketId, Vector3 localPos, Vector3 localRot, uint senderId)
        {
            NetworkBuilding newBuilding = Instantiate(networkBuildingPrefab, localPos, Quaternion.Euler(localRot));

            NetworkServer.Spawn(newBuilding.gameObject);
            RpcSpawnPiece(pieceName, insideWho, socketId, newBuilding, localPos, localRot, senderId);
        }

        /// <summary>
        /// The server only relays. Resolving the indices and the part happens entirely on the
        /// clients.
        /// </summary>
        [Command(requiresAuthority = false)]
        private void CmdSpawnDragBuilderPart(NetworkIdentity networkObject, int componentIndex, int socketIndex,
            string partName, uint senderId)
        {
            RpcSpawnDragBuilderPart(networkObject, componentIndex, socketIndex, partName, senderId);
        }

        [Command(requiresAuthority = false)]
        private void CmdRemoveDragBuilderPart(NetworkIdentity networkObject, int componentIndex, int socketIndex,
            string partName, uint senderId)
        {
            RpcRemoveDragBuilderPart(networkObject, componentIndex, socketIndex, partName, senderId);
        }

        /// <summary>
        /// Same pattern as CmdSpawnPiece: instantiate and spawn the holder prefab, then announce it
        /// by RPC.
        /// </summary>
        [Command(requiresAuthority = false)]
        private void CmdSpawnBuildingHolder(string buildingHolderName, Vector3 localPos, Vector3 localRot, uint senderId)
        {
            NetworkBuildingHolder newHolder = Instantiate(networkBuildingHolderPrefab, localPos, Quaternion.Euler(localRot));

            NetworkServer.Spawn(newHolder.gameObject);
            RpcSpawnBuildingHolder(buildingHolderName, newHolder, localPos, localRot, senderId);
        }

        [ClientRpc]
        private void RpcSpawnPiece(string pieceName, NetworkBuilding insideWho, int socketId, NetworkBuilding networkBuilding,
            Vector3 localPos, Vector3 localRot, uint senderId)
        {

            // The sender already has the piece in the scene, so it only binds the server's network
            // building to its oldest queued piece.
            if (NetworkClient.localPlayer.netId == senderId)
            {
                networkBuilding.Initialize(buildingsToInitialize.Dequeue());
                return;
            }

            MarsCoopLog.Log(this, $"Spawn piece placed by player {senderId}: {pieceName}", MarsCoopLog.LogColor.Cyan);
            // Other clients rebuild the piece from its name through buildingsSectionData.
            BuildingPiece piecePrefab = buildingsSectionData.GetBuilding(pieceName).objectToSpawn;
            if (piecePrefab == null || networkBuilding == null)
            {
                MarsCoopLog.LogError(this, $"Can't spawn piece {pieceName}");
                return;
            }
            if (piecePrefab.RequiresSockets && insideWho == null)
            {
                MarsCoopLog.LogError(this, $"Can't find building for piece {pieceName}");
                return;
            }
            // Set immediately before placing, so that if the placement raises
            // OnPiecePlacedByPlayer, this client does not send the piece back to the server.
            ignoreNextBuildingPlacedEvent = true;
            BuildingPiece placedPiece;
            if (piecePrefab.RequiresSockets)
            {
                // Maps the network socket id back to the host piece's local socket, then places
                // the ghost there.
                var netSocket = insideWho.GetNetworkSocket(socketId);
                placedPiece = BuildingHelpers.placeGhostFromRPCToSocked(
                    piecePrefab.gameObject,
                    insideWho.Piece,
                    netSocket.LocalSocket,
                    0,
                    true);
            }
            else
            {
                placedPiece = BuildingHelpers.placeGhostFromRPC(
                    piecePrefab.gameObject,
                    localPos,
                    localRot,
                    true);
            }

            // Links the replayed local piece to the shared network building, as the sender did
            // with its queued piece.
            networkBuilding.Initialize(placedPiece);
        }

        [ClientRpc]
        private void RpcSpawnDragBuilderPart(NetworkIdentity networkObject, int componentIndex, int socketIndex,
            string partName, uint senderId)
        {
            // The sender built the part locally and already recorded it in onDragBuilderPartBuilt.
            if (senderId == NetworkClient.localPlayer.netId)
            {
                return;
            }
            MarsCoopLog.Log(this, $"Spawn drag builder part {partName} placed by player {senderId}",
                MarsCoopLog.LogColor.Cyan);

            // Also rejects a socket that already holds a part, which prevents a duplicate key in
            // the Add below.
            if (!TryGetDragBuilderSocket(networkObject, componentIndex, socketIndex, out DragBuilderSocket ds)
                || dragBuilderPartsDict.ContainsKey(ds))
            {
                MarsCoopLog.LogError(this, $"Can't find correct socket");
                return;
            }

            InventoryController.Instance.Database.FindItemByName(partName, out ItemData itemData);
            if (itemData == null || itemData.WorldObject == null)
            {
                MarsCoopLog.LogError(this, $"Can't find drag builder part {partName}");
                return;
            }

            // Keeps the snap below from being reported back to the server as a new local build.
            ignoreNextDragBuilderPartPlacedEvent = true;

            GameObject spawnedPart = Instantiate(itemData.WorldObject);
            Rigidbody rb = spawnedPart.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Kinematic so physics does not push the spawned part away from the socket it
                // snaps to.
                rb.isKinematic = true;
            }
            DragBuilderPart spawnedBuilderPart = spawnedPart.GetComponent<DragBuilderPart>();
            Socket socket = ds.Socket;
            // The part is given the target socket as if it had collided with it, then snaps
            // through the normal onSnap path.
            spawnedBuilderPart.LastCollisionSocket = socket;
            spawnedBuilderPart.onSnap();

            dragBuilderPartsDict.Add(ds, spawnedBuilderPart);

        }

        [ClientRpc]
        private void RpcRemoveDragBuilderPart(NetworkIdentity networkObject, int componentIndex, int socketIndex,
            string partName, uint senderId)
        {
            // The sender has already removed the part locally and dropped it from the dictionary.
            if (senderId == NetworkClient.localPlayer.netId)
            {
                return;
            }
            MarsCoopLog.Log(this, $"Remove drag builder part {partName} removed by player {senderId}",
                MarsCoopLog.LogColor.Cyan);

            // The part to remove is found only through the dictionary. A socket this client never
            // recorded is logged and ignored.
            if (!TryGetDragBuilderSocket(networkObject, componentIndex, socketIndex, out DragBuilderSocket dSocket)
                || !dragBuilderPartsDict.TryGetValue(dSocket, out DragBuilderPart part))
            {
                MarsCoopLog.LogError(this, $"Can't find correct socket");
                return;
            }

            // Keeps the removal below from being sent to the server again as a local removal.
            ignoreNextDragBuilderPartRemovedEvent = true;

            // Dropped from the dictionary first, so the socket is free for a later
            // RpcSpawnDragBuilderPart.
            dragBuilderPartsDict.Remove(dSocket);

            part.RemovePartFromBuilder();
            part.deinitSave();

            Destroy(part.gameObject);
        }

        [ClientRpc]
        private void RpcSpawnBuildingHolder(string buildingHolderName, NetworkBuildingHolder buildingHolder,
            Vector3 localPos, Vector3 localRot, uint senderId)
        {
        }
    }
}
