/*
 * Collects the building pieces placed under this object, works out how they connect, and then
 * builds them in code as a finished structure. GetPieces fills pieces, standalonePieceVitals and
 * objectInitializer from the hierarchy. TryConnect reads pieces to fill piecesWithSockets, whose
 * indexes match pieces, and ties inside buildings to sockets. AssignBuildingPieceID numbers the
 * pieces whose ID is 0. InitOnPlay then builds everything from those lists, spreading outward from
 * pieces already built, and sets up the rooms of building holders that appeared during the build.
 * InitOnPlayLoad only hands the same pieces to the save ID manager and runs the load-time
 * initializers.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.IntroBaseNewSystem;
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.BuildingRoomSystem.Tools
{
    public class BuildingRoomCreator : MonoBehaviour
    {
        /// <summary>
        /// Position tolerance passed to the socket search in TryConnect and copied into every
        /// IErrorOffsetSnapper by SetErrorOfssetToPieces; the rotation value below is used the same
        /// two ways.
        /// </summary>
        public float searchErrorOffset = 0.2f;
        public float searchRotationErrorOffset = 5f;
        
        /// <summary>
        /// Tolerances for matching an inside building to a socket offset in TryConnect: a
        /// world-space distance, and a yaw difference in degrees accepted on either side of the
        /// 0/360 seam.
        /// </summary>
        public float insideBuildingSearchErrorOffset = 0.2f;
        public float insideBuildingSearchRotationErrorOffset = 5f;
        
        /// <summary>
        /// One entry per PieceParameters found by GetPieces; rebuilt from scratch each time it
        /// runs.
        /// </summary>
        public List<PiecesWithInterior> pieces = new List<PiecesWithInterior>();
        /// <summary>
        /// Filled by TryConnect in the same order as pieces, so index i here and in pieces names
        /// the same piece; connectedSocketPieceIndex values point into this list.
        /// </summary>
        public List<PiecesWithSockets> piecesWithSockets = new List<PiecesWithSockets>();
        
        /// <summary>
        /// PieceVitals that are direct children of this object and are not PieceParameters; they
        /// are built and numbered alongside the pieces but get no socket links.
        /// </summary>
        public List<PieceVitals> standalonePieceVitals = new List<PieceVitals>();
        /// <summary>
        /// Game objects holding an IObjectInitializer under any piece; InitOnPlay and
        /// InitOnPlayLoad call into the first such component on each.
        /// </summary>
        public List<GameObject> objectInitializer = new List<GameObject>();
        
        /// <summary>
        /// Per-piece record: the piece, plus the interior panels and inside buildings tied to it,
        /// each paired with the socket it sits on.
        /// </summary>
        [Serializable]
        public class PiecesWithInterior
        {
            public PieceParameters piece;
            
            [Serializable]
            public class SocketWthInterior
            {
                /// <summary>
                /// InitOnPlay passes the panel's game object and this socket to the piece's
                /// SetupInterior.
                /// </summary>
                public Socket socket;
                public BuildingPanel interiorPanel;

                public SocketWthInterior(Socket socket, BuildingPanel interiorPanel)
                {
                    this.socket = socket;
                    this.interiorPanel = interiorPanel;
                }
            }
            
            /// <summary>
            /// The socket stays null from GetPieces until TryConnect finds a matching piece offset;
            /// InitOnPlay builds the inside building against whatever socket is there, null
            /// included.
            /// </summary>
            [Serializable]
            public class SocketWthInsideBuilding
            {
                public Socket socket;
                public PieceVitals insideBuilding;

                public SocketWthInsideBuilding(Socket socket, PieceVitals insideBuilding)
                {
                    this.socket = socket;
                    this.insideBuilding = insideBuilding;
                }
            }
            
            /// <summary>
            /// Emptied by DeleteInsidePanels; the fresh records made by GetPieces start with it
            /// empty.
            /// </summary>
            public List<SocketWthInterior> interiorPanels = new List<SocketWthInterior>();
            public List<SocketWthInsideBuilding> insideBuildings = new List<SocketWthInsideBuilding>();

            public PiecesWithInterior(PieceParameters piece)
            {
                this.piece = piece;
                
            }
        }

        /// <summary>
        /// Connection table for one piece: one SocketWthConnection per RoomHandler socket, plus the
        /// builded flag that InitOnPlay uses so each piece is built once.
        /// </summary>
        [Serializable]
        public class PiecesWithSockets
        {
            public PiecesWithInterior piece;
            public bool builded;
            
            [Serializable]
            public class SocketWthConnection
            {
                public Socket socket;
                public Socket connectedSocket;
                /// <summary>
                /// Index into piecesWithSockets of the piece that owns connectedSocket; -1 together
                /// with a null connectedSocket means no match was found.
                /// </summary>
                public int connectedSocketPieceIndex;

                public SocketWthConnection(Socket socket, Socket connectedSocket, int connectedSocketPieceIndex)
                {
                    this.socket = socket;
                    this.connectedSocket = connectedSocket;
                    this.connectedSocketPieceIndex = connectedSocketPieceIndex;
                }
            }
            
            public List<SocketWthConnection> socketWthConnection = new List<SocketWthConnection>();

            public PiecesWithSockets(PiecesWithInterior piece)
            {
                this.piece = piece;
            }
        }

        /// <summary>
        /// Rebuilds the lists from the current hierarchy. PieceParameters and standalone
        /// PieceVitals are searched including inactive objects. The inside-building and initializer
        /// searches under each piece pass no flag, so they find only active ones.
        /// </summary>
        public void GetPieces()
        {
            pieces.Clear();
            objectInitializer.Clear();
            standalonePieceVitals.Clear();
            PieceParameters[] childPieceParameters = GetComponentsInChildren<PieceParameters>(true);
            foreach (PieceParameters pieceParameters in childPieceParameters)
            {
                pieces.Add(new PiecesWithInterior(pieceParameters));
            }

            
            foreach (var VARIABLE in pieces)
            {
                PieceVitals[] pieceVitals = VARIABLE.piece.GetComponentsInChildren<PieceVitals>();
                foreach (var PIECEVITALS in pieceVitals)
                {
                    // An inside building is any PieceVitals under the piece that is neither a
                    // BuildingPanel nor the piece itself; its socket is filled in later by
                    // TryConnect.
                    if (PIECEVITALS.GetComponent<BuildingPanel>()==null && PIECEVITALS!=VARIABLE.piece)
                        VARIABLE.insideBuildings.Add(new PiecesWithInterior.SocketWthInsideBuilding(null,PIECEVITALS));
                }
            }

            foreach (var VARIABLE in pieces)
            {
                var initializerArray = VARIABLE.piece.GetComponentsInChildren<IObjectInitializer>();
                foreach (var initializer in initializerArray)
                {
                    objectInitializer.Add(((MonoBehaviour)initializer).gameObject);
                }
            }
            
            
            var arrayPieceVitals = GetComponentsInChildren<PieceVitals>(true);
            foreach (var pieceVitals in arrayPieceVitals)
            {
                // Only direct children count, so PieceVitals nested under a piece or deeper are
                // never standalone.
                if (!(pieceVitals is PieceParameters) && pieceVitals.transform.parent==transform)
                {
                    standalonePieceVitals.Add(pieceVitals);
                }
            }
        }

        /// <summary>
        /// Each piece creates its interiors itself and is handed its own record.
        /// </summary>
        public void InstatiateInsidePanels()
        {
            for (int pieceIndex = 0; pieceIndex < pieces.Count; pieceIndex++)
            {
                pieces[pieceIndex].piece.InstatiateInteriors(pieces[pieceIndex]);
            }
        }

        /// <summary>
        /// DestroyImmediate is used because plain Destroy does not run in edit mode. Only active
        /// BuildingPanel children are found, and each record's interiorPanels list is emptied
        /// afterward.
        /// </summary>
        public void DeleteInsidePanels()
        {
            for (int pieceIndex = 0; pieceIndex < pieces.Count; pieceIndex++)
            {
                BuildingPanel[] panels = pieces[pieceIndex].piece.GetComponentsInChildren<BuildingPanel>();
                foreach (BuildingPanel panel in panels)
                    DestroyImmediate(panel.gameObject);

                pieces[pieceIndex].interiorPanels.Clear();
            }
        }

        


        /// <summary>
        /// Raised in InitOnPlay once per piece in piecesWithSockets with that piece's game object,
        /// right after the piece is set to the built state.
        /// </summary>
        public event System.Action<GameObject> OnBuildingSpawned;

        /// <summary>
        /// Needs pieces from GetPieces and runs in stages, each needing the previous one done.
        /// Every RoomHandler gets its sockets first, because the tables read RoomHandler.Sockets
        /// and the search can look at other pieces' sockets. Then the tables are made, then the
        /// search runs, and then inside buildings are matched.
        /// </summary>
        public void TryConnect()
        {
            piecesWithSockets.Clear();
            for (int pieceIndex = 0; pieceIndex < pieces.Count; pieceIndex++)
            {
                var piecesWithInteriors = pieces[pieceIndex].piece.BuildingPiece;

                // Only active sockets are handed to the RoomHandler.
                pieces[pieceIndex].piece.RoomHandler.InitSockets(new List<Socket>(piecesWithInteriors
                    .GetComponentsInChildren<Socket>(false)));
            }
            for (int pieceIndex = 0; pieceIndex < pieces.Count; pieceIndex++)
            {
                var piecesWithInteriors = pieces[pieceIndex].piece.BuildingPiece;

                
                // This local shadows the field; the list added to is this.piecesWithSockets, which
                // keeps each entry's index equal to pieceIndex.
                PiecesWithSockets piecesWithSockets = new PiecesWithSockets(pieces[pieceIndex]);
                this.piecesWithSockets.Add(piecesWithSockets);

                for (int socketIndex = 0; socketIndex < pieces[pieceIndex].piece.RoomHandler.Sockets.Count; socketIndex++)
                {
                    // Every socket starts unconnected (null, -1) until the search below fills it.
                    piecesWithSockets.socketWthConnection.Add(new PiecesWithSockets.SocketWthConnection(pieces[pieceIndex].piece.RoomHandler.Sockets[socketIndex], null, -1));

                }
            }

            for (int pieceSocketIndex = 0; pieceSocketIndex < piecesWithSockets.Count; pieceSocketIndex++)
            {
                // The search receives the whole list and this piece's index, so it can record
                // matches as indexes into piecesWithSockets.
                MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomSearchingHandler.SearchAndConnectNearSocket(piecesWithSockets[pieceSocketIndex], pieceSocketIndex, piecesWithSockets,  searchErrorOffset, searchRotationErrorOffset);
            }
            
            for (int pieceIndex = 0; pieceIndex < piecesWithSockets.Count; pieceIndex++)
            {
                // Unlike the RoomHandler list above, these sockets include inactive ones.
                Socket[] sockets = piecesWithSockets[pieceIndex].piece.piece.GetComponentsInChildren<Socket>(true);
                for (int insideBuildingIndex = 0;
                    insideBuildingIndex < piecesWithSockets[pieceIndex].piece.insideBuildings.Count;
                    insideBuildingIndex++)
                {
                    var insideBuilding = piecesWithSockets[pieceIndex].piece.insideBuildings[insideBuildingIndex];
                    foreach (Socket socket in sockets)
                    {
                        bool switchOut = false;
                        foreach (var pieceOffset in socket.PieceOffsets)
                        {


                            // A socket offset is a candidate only if it is for a piece whose Name
                            // equals the inside building's.
                            if (pieceOffset.Piece.Name == insideBuilding.insideBuilding.BuildingPiece.Name)
                            {
                                Vector3 rotationPivotRaw =
                                    socket.transform.eulerAngles + pieceOffset.RotationOffsetEuler;
                                // The expected yaw is the socket's angle plus the offset, reduced
                                // mod 360. A difference near 360 also counts as a match: with a 5
                                // degree tolerance, an expected 358 and an actual 2 differ by 356,
                                // which is not below 355, so the offset passes.
                                Vector3 rotationPivot = new Vector3(rotationPivotRaw.x % 360f,
                                    rotationPivotRaw.y % 360, rotationPivotRaw.z % 360);
                                float rotationDifference = Mathf.Abs(rotationPivot.y -
                                                                     insideBuilding.insideBuilding.transform
                                                                         .eulerAngles.y);

                                // continue only moves on to the next offset of the same socket.
                                if (rotationDifference > insideBuildingSearchRotationErrorOffset &&
                                    rotationDifference < 360 - insideBuildingSearchRotationErrorOffset)
                                    continue;

                                // TransformVector applies the socket's rotation and scale to the
                                // offset before it is added to the socket position; the inside
                                // building must lie within insideBuildingSearchErrorOffset of that
                                // point.
                                if (Vector3.Distance(socket.transform.position +
                                                     socket.transform.TransformVector(pieceOffset
                                                         .PositionOffset),
                                        insideBuilding.insideBuilding.transform.position) <=
                                    insideBuildingSearchErrorOffset)
                                {
                                    // The first matching socket wins, and the flag ends the socket
                                    // loop as well. With no match the socket stays null.
                                    insideBuilding.socket = socket;
                                    switchOut = true;
                                    break;
                                }
                            }
                        }

                        if (switchOut)
                            break;
                    }
                }


            }
        }

        /// <summary>
        /// Numbers only pieces whose ID is 0, continuing after the largest ID found. lastID starts
        /// at 1, so if no ID is larger the first new one is 2. Example: one piece with ID 5 and two
        /// with ID 0 end up as 5, 6 and 7, taken in the order inside buildings, interior panels,
        /// the piece, then standalone vitals. Repeated non-zero IDs are left as they are;
        /// DebugAllDuplicatedID lists them.
        /// </summary>
        public void AssignBuildingPieceID()
        {
            int lastID = 1;
            foreach (var piece in pieces)
            {
                foreach (var VARIABLE in piece.insideBuildings)
                {
                    if (VARIABLE.insideBuilding.BuildingPiece.ID > lastID)
                    {
                        lastID = VARIABLE.insideBuilding.BuildingPiece.ID;
                    }
                }
                foreach (var VARIABLE1 in piece.interiorPanels)
                {
                    if (VARIABLE1.interiorPanel.BuildingPiece.ID > lastID)
                    {
                        lastID = VARIABLE1.interiorPanel.BuildingPiece.ID;
                    }
                }

                if (piece.piece.BuildingPiece.ID > lastID)
                {
                    lastID = piece.piece.BuildingPiece.ID;
                }
            }
            foreach (var VARIABLE in standalonePieceVitals)
            {
                if (VARIABLE.BuildingPiece.ID > lastID)
                {
                    lastID = VARIABLE.BuildingPiece.ID;
                }
            }
            
            
            
            
            // Second pass: each ID 0 gets lastID plus one, so a new ID is always above every ID
            // already present.
            foreach (var piece in pieces)
            {
                foreach (var VARIABLE in piece.insideBuildings)
                {
                    if (VARIABLE.insideBuilding.BuildingPiece.ID == 0)
                    {
                        lastID++;
                        VARIABLE.insideBuilding.BuildingPiece.ID = lastID;
                    }
                }
                foreach (var VARIABLE1 in piece.interiorPanels)
                {
                    if (VARIABLE1.interiorPanel.BuildingPiece.ID == 0)
                    {
                        lastID++;
                        VARIABLE1.interiorPanel.BuildingPiece.ID = lastID;
                    }
                }

                if (piece.piece.BuildingPiece.ID == 0)
                {
                    lastID++;
                    piece.piece.BuildingPiece.ID = lastID;
                }
            }
            foreach (var VARIABLE in standalonePieceVitals)
            {
                if (VARIABLE.BuildingPiece.ID == 0)
                {
                    lastID++;
                    VARIABLE.BuildingPiece.ID = lastID;
                }
            }
        }

        /// <summary>
        /// Copies this creator's search tolerances into every IErrorOffsetSnapper below it,
        /// inactive ones included.
        /// </summary>
        public void SetErrorOfssetToPieces()
        {
            foreach (IErrorOffsetSnapper errorOffsetSnapper in GetComponentsInChildren<IErrorOffsetSnapper>(true))
            {
                errorOffsetSnapper.PositionOffsetError = searchErrorOffset;
                errorOffsetSnapper.RotationOffsetError = searchRotationErrorOffset;
            }
        }
        
        /// <summary>
        /// Checks each ID from 0 to 4999 across the same entries AssignBuildingPieceID numbers. The
        /// first entry with an ID sets the flag and each later one is logged by name, so three
        /// pieces sharing ID 7 give two log lines. IDs of 5000 or more are never checked, and
        /// repeats of ID 0 are reported too.
        /// </summary>
        [ContextMenu("DebugAllDuplicatedID")]
        public void DebugAllDuplicatedID()
        {
            for (int iteratorID = 0; iteratorID < 5000; iteratorID++)
            {
                bool xxx = false;
                
                foreach (var piece in pieces)
                {
                    foreach (var VARIABLE in piece.insideBuildings)
                    {
                        if (VARIABLE.insideBuilding.BuildingPiece.ID == iteratorID)
                        {
                            if (xxx)
                            {
                                Debug.Log(VARIABLE.insideBuilding.BuildingPiece.name);
                            }

                            xxx = true;
                        }
                    }
                    foreach (var VARIABLE1 in piece.interiorPanels)
                    {
                        if (VARIABLE1.interiorPanel.BuildingPiece.ID == iteratorID)
                        {
                            if (xxx)
                            {
                                Debug.Log(VARIABLE1.interiorPanel.BuildingPiece.name);
                            }

                            xxx = true;
                        }
                    }

                    if (piece.piece.BuildingPiece.ID == iteratorID)
                    {
                        if (xxx)
                        {
                            Debug.Log(piece.piece.BuildingPiece.name);
                        }

                        xxx = true;
                    }
                }
                foreach (var VARIABLE in standalonePieceVitals)
                {
                    if (VARIABLE.BuildingPiece.ID == iteratorID)
                    {
                        if (xxx)
                        {
                            Debug.Log(VARIABLE.BuildingPiece.name);
                        }

                        xxx = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds the whole structure from the lists filled by GetPieces and TryConnect. The
        /// building holder list is copied first, so that at the end only holders that appeared
        /// during the build get their rooms set up.
        /// </summary>
        public void InitOnPlay()
        {
            
            
            
            List<BuildingHolder> additionalBuildingHolderToRoomInit = new List<BuildingHolder>(GameControllerSecond.Instance.allBuildings);
            
            for (int pieceSocketIndex = 0; pieceSocketIndex < piecesWithSockets.Count; pieceSocketIndex++)
            {
                // Every piece gets full build progress and the built state before any links are
                // made, and the event fires for each.
                piecesWithSockets[pieceSocketIndex].piece.piece.BuildStepByStepBase.setToMax();
                piecesWithSockets[pieceSocketIndex].piece.piece.BuildingPiece.SetState(PieceState.Builded,false,true);
                OnBuildingSpawned?.Invoke(piecesWithSockets[pieceSocketIndex].piece.piece.gameObject);
            }

            foreach (var standaloneVitals in standalonePieceVitals)
            {
                standaloneVitals.BuildStepByStepBase.setToMax();
                standaloneVitals.BuildingPiece.SetState(PieceState.Builded,false,true);
            }
            
            // Connection walk over piecesWithSockets in order. A piece not yet built is attached
            // to neighbours that are already built, then built itself; after that every unbuilt
            // neighbour is built against it at once. Example: with A(0)-B(1)-C(2), A is built with
            // null sockets, B is built off A while A is handled, and C off B while B is handled.
            for (int pieceSocketIndex = 0; pieceSocketIndex < piecesWithSockets.Count; pieceSocketIndex++)
            {
                if (!piecesWithSockets[pieceSocketIndex].builded)
                {
                    // If several built neighbours exist, fromSocket and toSocket keep the last
                    // one; with none, both stay null.
                    Socket fromSocket = null;
                    Socket toSocket = null;
                    
                    for (int socketWthConnectionIndex = 0;
                        socketWthConnectionIndex <
                        piecesWithSockets[pieceSocketIndex].socketWthConnection.Count;
                        socketWthConnectionIndex++)
                    {
                        PiecesWithSockets.SocketWthConnection socketWth = piecesWithSockets[pieceSocketIndex]
                            .socketWthConnection[socketWthConnectionIndex];
                        // Only links whose other piece is already built are used here.
                        if (socketWth.connectedSocket != null)
                            if (piecesWithSockets[socketWth.connectedSocketPieceIndex].builded)
                            {
                                
                                fromSocket = socketWth.socket;
                                toSocket = socketWth.connectedSocket;

                                // Each link is recorded on both sockets and counted on both, and
                                // each socket's entry in its own RoomHandler list is unlocked with
                                // DisableLockEnd.
                                socketWth.socket.attachedSocked.Add(socketWth.connectedSocket);
                                socketWth.connectedSocket.attachedSocked.Add(socketWth.socket);
                                
                                socketWth.socket.howManyPieceIsPlaced += 1;
                                socketWth.connectedSocket.howManyPieceIsPlaced += 1;

                                socketWth.socket.Piece.pieceParameters.RoomHandler.Sockets[socketWth.socket.Piece.pieceParameters.RoomHandler.Sockets.IndexOf(socketWth.socket)].DisableLockEnd();
                                socketWth.connectedSocket.Piece.pieceParameters.RoomHandler.Sockets[socketWth.connectedSocket.Piece.pieceParameters.RoomHandler.Sockets.IndexOf(socketWth.connectedSocket)].DisableLockEnd();

                            }

                    }
                    
                    BuildingHelpers.BuildObjectFromAnotherScriptToSocked(
                       piecesWithSockets[pieceSocketIndex].piece.piece, fromSocket, toSocket, false, false);
                       
                    // Marked after building, so the loop below treats this piece as built.
                    piecesWithSockets[pieceSocketIndex].builded = true;
                }
                
                for (int socketWthConnectionIndex = 0;
                    socketWthConnectionIndex <
                    piecesWithSockets[pieceSocketIndex].socketWthConnection.Count;
                    socketWthConnectionIndex++)
                {
                    if (piecesWithSockets[pieceSocketIndex].socketWthConnection[socketWthConnectionIndex]
                            .connectedSocket == null)
                        continue;
                    
                    // The neighbour is marked built before its links are scanned, so later
                    // iterations skip its first-stage build.
                    if (!piecesWithSockets[piecesWithSockets[pieceSocketIndex].socketWthConnection[socketWthConnectionIndex].connectedSocketPieceIndex].builded)
                    {
                        piecesWithSockets[piecesWithSockets[pieceSocketIndex].socketWthConnection[socketWthConnectionIndex]
                            .connectedSocketPieceIndex].builded = true;
                        for (int socketWthConnectionPiecesIndex = 0;
                            socketWthConnectionPiecesIndex <
                            piecesWithSockets[piecesWithSockets[pieceSocketIndex].socketWthConnection[
                                socketWthConnectionIndex].connectedSocketPieceIndex].socketWthConnection.Count;
                            socketWthConnectionPiecesIndex++)
                        {
                            PiecesWithSockets.SocketWthConnection socketWth = piecesWithSockets[piecesWithSockets[pieceSocketIndex].socketWthConnection[socketWthConnectionIndex].connectedSocketPieceIndex]
                                .socketWthConnection[socketWthConnectionPiecesIndex];
                            // Links back to the current piece are left out here; that socket pair
                            // is passed to the build call below instead.
                            if (socketWth.connectedSocket != null)
                                if (piecesWithSockets[socketWth.connectedSocketPieceIndex].builded && piecesWithSockets[socketWth.connectedSocketPieceIndex] != piecesWithSockets[pieceSocketIndex])
                                {
                                    socketWth.socket.attachedSocked.Add(socketWth.connectedSocket);
                                    socketWth.connectedSocket.attachedSocked.Add(socketWth.socket);

                                    socketWth.socket.howManyPieceIsPlaced += 1;
                                    socketWth.connectedSocket.howManyPieceIsPlaced += 1;
                                    
                                    socketWth.socket.Piece.pieceParameters.RoomHandler.Sockets[socketWth.socket.Piece.pieceParameters.RoomHandler.Sockets.IndexOf(socketWth.socket)].DisableLockEnd();
                                    socketWth.connectedSocket.Piece.pieceParameters.RoomHandler.Sockets[socketWth.connectedSocket.Piece.pieceParameters.RoomHandler.Sockets.IndexOf(socketWth.connectedSocket)].DisableLockEnd();

                                }
                        }
                        
                        // Builds the neighbour from its own socket to the current piece's socket,
                        // with the first flag true, unlike the first-stage call.
                        BuildingHelpers.BuildObjectFromAnotherScriptToSocked(
                            piecesWithSockets[pieceSocketIndex].socketWthConnection[socketWthConnectionIndex]
                                .connectedSocket.Piece.pieceParameters,
                            piecesWithSockets[pieceSocketIndex].socketWthConnection[socketWthConnectionIndex]
                                .connectedSocket,
                            piecesWithSockets[pieceSocketIndex].socketWthConnection[socketWthConnectionIndex]
                                .socket, true, false);
                    }
                }
                

            }

            // Interiors and inside buildings are set up only after every piece has been built and
            // linked.
            for (int pieceSocketIndex = 0; pieceSocketIndex < piecesWithSockets.Count; pieceSocketIndex++)
            {
                for (int interiorPanelIndex = 0;
                    interiorPanelIndex < piecesWithSockets[pieceSocketIndex].piece.interiorPanels.Count;
                    interiorPanelIndex++)
                {                    
                    piecesWithSockets[pieceSocketIndex].piece.piece.SetupInterior(piecesWithSockets[pieceSocketIndex].piece.interiorPanels[interiorPanelIndex].interiorPanel
                        .gameObject,piecesWithSockets[pieceSocketIndex].piece.interiorPanels[interiorPanelIndex].socket);
                }
            }

            for (int pieceSocketIndex = 0; pieceSocketIndex < piecesWithSockets.Count; pieceSocketIndex++)
            {
                for (int insideBuildingIndex = 0;
                    insideBuildingIndex < piecesWithSockets[pieceSocketIndex].piece.insideBuildings.Count;
                    insideBuildingIndex++)
                {
                    // The socket may be null if TryConnect found no matching offset.
                    piecesWithSockets[pieceSocketIndex].piece.insideBuildings[insideBuildingIndex].insideBuilding.BuildStepByStepBase.setToMax();
                    BuildingHelpers.BuildObjectFromAnotherScriptToSocked(
                        piecesWithSockets[pieceSocketIndex].piece.insideBuildings[insideBuildingIndex].insideBuilding,null,
                        piecesWithSockets[pieceSocketIndex].piece.insideBuildings[insideBuildingIndex].socket, true, false);
                }
            }

            // Unity's object truth test skips this when no subscriber component is assigned or it
            // has been destroyed.
            if (buildingRoomCreatorElecSubs)
            {
                buildingRoomCreatorElecSubs.Init();
            }

            // GetComponent returns the first IObjectInitializer on each stored object.
            foreach (GameObject gameObject in objectInitializer)
            {
                gameObject.GetComponent<IObjectInitializer>().ObjectInitialize();
            }
            
            // Only holders that are not null and were added during this build get their rooms
            // reset: target temperature, pressure 100 with an inside state or 0 without, interior
            // hidden, and each room piece's save refreshed.
            foreach (BuildingHolder roomInit in MonoSingleton<GameControllerSecond>.Instance.allBuildings)
            {
                if (roomInit==null)
                    continue;

                if (additionalBuildingHolderToRoomInit.Contains(roomInit))
                    continue;
                
                foreach (BuildingRoom room in roomInit.Rooms)
                {
                    room.setTemperature(Values.BuildSystemValue.TARGET_TEMPERATURE);
                    if (room.HasInsideState)
                    {
                        room.setPressure(100);
                    }
                    else
                    {
                        room.setPressure(0);
                        
                    }

                    room.SetActiveRoomInterior(false, null);
                    foreach (PieceParameters roomPiece in room.Pieces)
                    {
                        roomPiece.refreshSave();
                    }
                }
            }
        }

        /// <summary>
        /// Load path: nothing is built or linked. Each BuildingPiece goes to the save ID manager in
        /// the same order AssignBuildingPieceID uses, then the load hooks of the subscriber and the
        /// initializers run.
        /// </summary>
        public void InitOnPlayLoad()
        {
            
            foreach (PiecesWithInterior piecesWithSockets in pieces)
            {

                foreach (PiecesWithInterior.SocketWthInsideBuilding insideBuilding in piecesWithSockets
                    .insideBuildings)
                {
                    MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(insideBuilding.insideBuilding
                        .BuildingPiece);
                            
                }
                
                foreach (PiecesWithInterior.SocketWthInterior interiorPanel in piecesWithSockets
                    .interiorPanels)
                {
                    MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(interiorPanel
                        .interiorPanel.BuildingPiece);
                        
                            
                }


                MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(piecesWithSockets.piece.BuildingPiece);
                
                
            }
            foreach (var VARIABLE in standalonePieceVitals)
            {
                MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(VARIABLE.BuildingPiece);
            }
            
            if (buildingRoomCreatorElecSubs)
            {
                buildingRoomCreatorElecSubs.InitOnPlayLoad();
            }

            foreach (GameObject gameObject in objectInitializer)
            {
                gameObject.GetComponent<IObjectInitializer>().ObjectInitializeOnLoad();
            }
        }
        
        /// <summary>
        /// Removes every "_onOff" from the names of all Plant objects below this one, inactive ones
        /// included; "Tomato_onOff" becomes "Tomato".
        /// </summary>
        [ContextMenu("changeplantName")]
        public void ChangeplantName()
        {
            var plantList = GetComponentsInChildren<Plant>(true);
            for (int i = 0; i < plantList.Length; i++)
            {
                plantList[i].gameObject.name = plantList[i].gameObject.name.Replace("_onOff", "");
            }
        }

        /// <summary>
        /// Optional; its Init runs near the end of InitOnPlay and its InitOnPlayLoad near the end
        /// of InitOnPlayLoad.
        /// </summary>
        public BuildingRoomCreatorElecSubs buildingRoomCreatorElecSubs;
    }
}
