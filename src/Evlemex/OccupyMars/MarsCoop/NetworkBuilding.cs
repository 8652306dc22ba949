/*
 * Mirrors one local building piece across Mirror clients by pairing it with a networked object
 * that any client may drive. Initialize links the piece, its synchronizers and build-step events,
 * and registers the pair in a static lookup. When one client finishes the build, a command reaches
 * the server, which broadcasts it; the other clients force their copy to finished while a flag
 * stops them sending it back. Socket changes use the same command-then-broadcast route, with a
 * queue marking socket events that came from another player. Destroying the piece unspawns this
 * object on the server.
 */
using Mirror;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using System;
using System.Collections.Generic;
using UltimateSurvival.Building;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkBuilding : MainNetworkBehaviour
    {
        public BuildingPiece Piece { get => piece; }
        /// <summary>
        /// Static map from local piece to its networked wrapper, shared by all instances and filled
        /// only by Initialize; it turns a BuildingPiece into a NetworkBuilding that can be sent in
        /// a command.
        /// </summary>
        private static Dictionary<BuildingPiece, NetworkBuilding> BuildingsDict = new Dictionary<BuildingPiece, NetworkBuilding>();

        public static NetworkBuilding GetNetworkBuildingAssignedToLocalBuilding(BuildingPiece localPiece)
        {
            if (BuildingsDict.TryGetValue(localPiece, out NetworkBuilding networkBuilding))
            {
                return networkBuilding;
            }
            else
            {
                MarsCoopLog.LogError(nameof(NetworkBuilding).GetType().Name, "Couldn't find NetworkBuilding!");
            }

            return null;
        }

        private GameObjectSynchronizer gameObjectSynchronizer;

        private BuildingPiece piece;
        private BuildingHolder buildingHolder;
        private NetworkSocket[] socketsInside;
        private NetworkInteractablesController networkInteractablesController;

        public void Initialize(BuildingPiece newPiece)
        {
            piece = newPiece;

            networkInteractablesController = GetComponent<NetworkInteractablesController>();
            gameObjectSynchronizer = GetComponent<GameObjectSynchronizer>();

            gameObjectSynchronizer.Initialize(piece.gameObject);
            networkInteractablesController.Initialize(piece.gameObject);

            BuildStepByStep buildStep = piece.GetComponent<BuildStepByStep>();
            // The destroyed handler is attached only if the piece is already Placed at this
            // moment; a piece in any other state gets none here.
            if (piece.State == PieceState.Placed)
            {
                buildStep.OnBuildingDestroyed += onBuildingDestroyed;
            }
            buildStep.OnBuildComplete += onBuildComplete;

            GetComponent<BuildStepByStepSynchronization>().LocalInitialize(buildStep);

            // Dictionary.Add throws on a piece that is already registered, so Initialize must run
            // once per piece.
            BuildingsDict.Add(newPiece, this);

            this.name = "@@@ NetworkBuilding | " + newPiece.Name;
        }

        /// <summary>
        /// An index outside the array gives null, and a null slot is logged but still returned.
        /// socketsInside stays null until the build completes, so both socket lookups need a
        /// finished build.
        /// </summary>
        public NetworkSocket GetNetworkSocket(int index)
        {
            if (index >= socketsInside.Length || index < 0)
            {
                MarsCoopLog.LogError(this, $"Wrong socket index {index}");
                return null;
            }
            if (socketsInside[index] == null)
            {
                MarsCoopLog.LogError(this, $"Socket {index} null!");
            }

            return socketsInside[index];
        }

        public NetworkSocket GetNetworkSocket(Socket socket)
        {
            for (int i = 0; i < socketsInside.Length; i++)
            {
                if (socket == socketsInside[i].LocalSocket)
                {
                    return socketsInside[i];
                }
            }
            MarsCoopLog.LogError(this, "Couldn't find socket " + socket.name);
            return null;
        }

        /// <summary>
        /// Sockets whose next local build or destroy event was caused by a remote message; the
        /// handlers remove the entry and skip sending, so the change is not broadcast again.
        /// </summary>
        private List<NetworkSocket> socketsToSyncQueue = new List<NetworkSocket>();

        private void InitializeSockets()
        {
            Socket[] sockets = piece.GetComponentsInChildren<Socket>();
            MarsCoopLog.Log(this, $"Found {sockets.Length} sockets", MarsCoopLog.LogColor.Cyan);

            // Ids are positions in GetComponentsInChildren order, and remote messages index
            // socketsInside by id, so every client's piece must list its sockets in the same
            // order; the third socket found is id 2 everywhere.
            socketsInside = new NetworkSocket[sockets.Length];
            for (int i = 0; i < socketsInside.Length; i++)
            {
                NetworkSocket ns = new NetworkSocket(sockets[i], i);
                socketsInside[i] = ns;
            }
        }

        private void OnSomethingBuiltInSocket(NetworkSocket socket, BuildingPiece piece)
        {
            if (socketsToSyncQueue.Contains(socket))
            {
                socketsToSyncQueue.Remove(socket);
                return;
            }

            // The piece argument, not the field, is looked up; an unregistered piece makes the
            // indexer throw.
            CmdChangeBuildingsInSocketList(true, BuildingsDict[piece], socket.Id, NetworkClient.localPlayer.netId);
        }

        private void OnSomethingDestroyedInSocket(NetworkSocket socket, BuildingPiece piece)
        {
            if (socketsToSyncQueue.Contains(socket))
            {
                socketsToSyncQueue.Remove(socket);
                return;
            }
        }

        /// <summary>
        /// Set just before a remote completion forces this piece finished, so the onBuildComplete
        /// that follows builds the sockets but sends no command; that call clears it.
        /// </summary>
        private bool processingBuildCompletedEventFromAnotherPlayer = false;

        private void onBuildComplete()
        {
            InitializeSockets();
            if (processingBuildCompletedEventFromAnotherPlayer)
            {
                processingBuildCompletedEventFromAnotherPlayer = false;
                return;
            }

            CmdOnBuildComplete(NetworkClient.localPlayer.netId);
        }

        private void onBuildingDestroyed()
        {
            CmdOnBuildingDestroyed(NetworkClient.localPlayer.netId);
        }

        /// <summary>
        /// requiresAuthority = false lets any client call these commands, not only the owner of
        /// this object.
        /// </summary>
        [Command(requiresAuthority = false)]
        private void CmdChangeBuildingsInSocketList(bool shouldAdd, NetworkBuilding changedBuilding, int socketId, uint sender)
        {
            RpcChangeBuildingsInSocketList(shouldAdd, changedBuilding, socketId, sender);
        }

        [Command(requiresAuthority = false)]
        private void CmdOnBuildingDestroyed(uint senderId)
        {
            NetworkServer.UnSpawn(this.gameObject);
        }

        [Command(requiresAuthority = false)]
        private void CmdOnBuildComplete(uint senderId)
        {
            RpcOnBuildComplete(senderId);
        }

        [ClientRpc]
        private void RpcChangeBuildingsInSocketList(bool shouldAdd, NetworkBuilding changedBuilding, int socketId, uint sender)
        {
            // The sending client already applied the change itself, so it ignores its own
            // broadcast.
            if (sender == NetworkClient.localPlayer.netId) return;

            NetworkSocket networkSocket = socketsInside[socketId];

            if (shouldAdd)
            {
                networkSocket.LocalSocket.InvokeBuildingEvent(changedBuilding.Piece);
                socketsToSyncQueue.Add(networkSocket);
            }
            else
            {
                // This branch drops only null entries from the socket's list, not a particular
                // piece.
                networkSocket.LocalSocket.PiecesBuiltInThisSocket.RemoveAll(x => x == null);
            }
        }

        [ClientRpc]
        private void RpcOnBuildComplete(uint senderId)
        {
            if (senderId == NetworkClient.localPlayer.netId) return;

            // A piece that is already Builded is left alone; otherwise setToMax and
            // CheckIfFinished(false) finish it, with the flag set so a completion raised here is
            // not sent again.
            if (piece.State != PieceState.Builded)
            {
                processingBuildCompletedEventFromAnotherPlayer = true;

                BuildStepByStep buildStepByStep = piece.GetComponent<BuildStepByStep>();
                buildStepByStep.setToMax();
                buildStepByStep.CheckIfFinished(false);
            }
        }

        private void OnDestroy()
        {
            if (piece != null)
            {
                Destroy(this.piece.gameObject);
            }
        }

        /// <summary>
        /// Wraps one local Socket with its index and re-raises the socket's build and destroy
        /// events with itself as the first argument, so handlers know which socket changed.
        /// </summary>
        [Serializable]
        public class NetworkSocket
        {
            private Socket localSocket;
            private int id;

            public Socket LocalSocket { get => localSocket; }
            public int Id { get => id; }

            public event Action<NetworkSocket, BuildingPiece> DoAfterBuilding;
            public event Action<NetworkSocket, BuildingPiece> DoAfterDestroy;

            private void OnDoAfterBuilding(BuildingPiece piece)
            {
                if (DoAfterBuilding != null)
                {
                    DoAfterBuilding(this, piece);
                }
            }

            private void OnDoAfterDestroy(BuildingPiece piece)
            {
                if (DoAfterDestroy != null)
                {
                    DoAfterDestroy(this, piece);
                }
            }

            public NetworkSocket(Socket socket, int id)
            {
                this.localSocket = socket;
                this.id = id;

                localSocket.DoAfterBuilding.AddListener(OnDoAfterBuilding);
                localSocket.DoAfterDestroy.AddListener(OnDoAfterDestroy);
            }
        }
    }
}
