using System;
using Evlemex.OccupyMars.BuildingRoomSystem;
using UnityEngine;

namespace UltimateSurvival.Building
{
    /// <summary>
    /// The player's building preview and placement. The preview is a copy of the selected piece shown where it would be
    /// placed (coloured by whether placement is allowed); BuildPiece turns a piece into a built one. The static methods place
    /// pieces from other scripts (scenario set-ups, co-op): at a position, or joined to a socket of another piece by the
    /// socket's piece offset. Placed pieces are announced through OnBuildingSpawned and, when the player placed them,
    /// OnPiecePlacedByPlayer.
    /// </summary>
    [Serializable]
    public class BuildingHelpers
    {
        public static event Action<GameObject> OnBuildingSpawned;
        public static event Action<BuildingPiece, Socket> OnPiecePlacedByPlayer;

        [SerializeField] private Color m_AllowedColor = new Color(0f, 1f, 0f, 0.5f);
        [SerializeField] private Color m_NotAllowedColor = new Color(1f, 0f, 0f, 0.5f);
        /// <summary>Layers searched for the neighbours of a piece placed on a socket (building pieces, as PieceParameters searches them).</summary>
        [SerializeField] private LayerMask m_BuildingPieceMask = 256;

        /// <summary>Placement needs no socket and no support.</summary>
        public bool FreeBuild;
        /// <summary>The next selection change keeps the hotbar slot selected.</summary>
        public bool ChangeSelectedBuildableWithoutResetSlot;
        public bool MultiplePanelActive;
        public bool buildWithInterior;
        /// <summary>New pieces are made indestructible (tutorial).</summary>
        public bool SetNewObjectNotDestroyable;

        public BuildingPiece LastBuilded;

        public BuildingPiece CurrentPreviewPiece { get; private set; }
        /// <summary>The piece ShowPreview was given: placing copies it, not the preview.</summary>
        private BuildingPiece m_PreviewSource;
        public bool PlacementAllowed { get; private set; }

        private Color m_ForcedColor = Color.clear;

        public bool PreviewExists()
        {
            return CurrentPreviewPiece != null;
        }

        /// <summary>Shows a preview of the piece at the place, checking whether it may be placed there.</summary>
        public void ShowPreview(BuildingPiece piece, Vector3 position, Quaternion rotation)
        {
            if (piece == null)
            {
                ClearPreview();
                return;
            }
            if (CurrentPreviewPiece == null || CurrentPreviewPiece.Name != piece.Name)
            {
                ClearPreview();
                CurrentPreviewPiece = UnityEngine.Object.Instantiate(piece);
                CurrentPreviewPiece.SetState(PieceState.Preview);
            }
            m_PreviewSource = piece;
            CurrentPreviewPiece.transform.SetPositionAndRotation(position, rotation);
            PlacementAllowed = FreeBuild || !CurrentPreviewPiece.IsBlockedByTerrain();
            PaintPreview(m_ForcedColor != Color.clear ? m_ForcedColor : (PlacementAllowed ? m_AllowedColor : m_NotAllowedColor));
        }

        /// <summary>Paints the preview in this colour from now on (clear goes back to the allowed/not allowed colours).</summary>
        public void ForceSetColorPreview(Color color)
        {
            m_ForcedColor = color;
            if (CurrentPreviewPiece != null)
                PaintPreview(color != Color.clear ? color : (PlacementAllowed ? m_AllowedColor : m_NotAllowedColor));
        }

        private void PaintPreview(Color color)
        {
            foreach (var renderer in CurrentPreviewPiece.GetComponentsInChildren<Renderer>())
                if (renderer.material != null)
                    renderer.material.color = color;
        }

        /// <summary>Removes the preview. With resetSlot (and unless told to keep it) the hotbar selection is cleared too.</summary>
        public void ClearPreview(bool force = false, bool cancelBuilding = false)
        {
            if (CurrentPreviewPiece != null)
                UnityEngine.Object.Destroy(CurrentPreviewPiece.gameObject);
            CurrentPreviewPiece = null;
            PlacementAllowed = false;
            m_ForcedColor = Color.clear;
            if (cancelBuilding && GameController.LocalPlayer != null)
                GameController.LocalPlayer.SelectedBuildable.Set(null);
            if (force && !ChangeSelectedBuildableWithoutResetSlot && UltimateSurvivalMod.GameControllerSecond.hotbar != null)
                UltimateSurvivalMod.GameControllerSecond.hotbar.resetSelectedSlot();
            ChangeSelectedBuildableWithoutResetSlot = false;
        }

        /// <summary>
        /// Places a copy of the selected piece where the preview stands (when allowed), or on the socket by that socket's
        /// offset, joined to its neighbours; tells the listeners the player placed it, and drops the selected piece.
        /// </summary>
        public bool PlacePreview(Socket socket = null)
        {
            if (CurrentPreviewPiece == null || !PlacementAllowed)
                return false;
            BuildingPiece piece;
            if (socket != null)
            {
                piece = PlaceOnSocket(m_PreviewSource.gameObject, socket, PieceState.Placed, false);
                ConnectToNeighbours(piece, socket);
            }
            else
            {
                piece = Spawn(m_PreviewSource.gameObject, CurrentPreviewPiece.transform.position, CurrentPreviewPiece.transform.rotation);
                piece.SetState(PieceState.Placed);
            }
            piece.setNewObjectNotDestroyable = SetNewObjectNotDestroyable;
            LastBuilded = piece;
            OnPiecePlacedByPlayer?.Invoke(piece, socket);
            ClearPreview(cancelBuilding: true);
            return true;
        }

        /// <summary>
        /// The piece's socket named by the offset and the socket it stands on are joined both ways (as BuildingRoomCreator
        /// joins sockets); its other sockets are joined to the pieces they overlap. Both records are written again with the links.
        /// </summary>
        private void ConnectToNeighbours(BuildingPiece piece, Socket socket)
        {
            if (piece.pieceParameters == null)
                return;
            socket.GetPieceOffsetByName(piece.Name, out Socket.PieceOffset offset);
            Socket own = offset == null ? null : piece.pieceParameters.RoomHandler.Sockets.Find(s => s.name == offset.ConnectedSocketName);
            if (own != null)
            {
                own.attachedSocked.Add(socket);
                own.howManyPieceIsPlaced++;
                socket.attachedSocked.Add(own);
            }
            piece.AttachedOn = socket.Piece;
            MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomSearchingHandler.SearchAndConnectNearSocket(piece, socket, own, m_BuildingPieceMask);
            piece.pieceParameters.refreshSave();
            if (socket.Piece.pieceParameters)
                socket.Piece.pieceParameters.refreshSave();
        }

        /// <summary>Records the finished piece (its state is already Builded: this is called from SetState) and joins a room piece to the buildings.</summary>
        public void BuildPiece(BuildingPiece piece)
        {
            if (piece == null)
                return;
            LastBuilded = piece;
            if (piece.pieceParameters)
                JoinBuilding(piece.pieceParameters);
        }

        /// <summary>
        /// A finished room piece gets a building of its own, a room for each of its room slots and its sections (as loading
        /// makes them); the buildings of the finished pieces joined to its sockets are then merged into it (an airlock takes
        /// them into the room on that socket's side), and the rooms' inside state is checked again.
        /// </summary>
        private static void JoinBuilding(PieceParameters piece)
        {
            var selector = MonoSingleton<BuildingRoomSelector>.Instance;
            var factory = selector.BuildingRoomFactory;
            BuildingHolder building = factory.CreateBuilding();
            for (int i = 0; i < piece.RoomHandler.Rooms.Count; i++)
            {
                BuildingRoom room = factory.CreateRoom();
                building.AddRoom(room);
                room.AddPiece(piece, i);
            }
            building.AddPowerSection(factory.CreatePowerSection());
            building.AddWaterSection(factory.CreateWaterSection());
            building.AddOxygenSection(factory.CreateOxygenSection());
            building.PowerSections[0].AddPieceToSection(piece);
            building.WaterSections[0].AddPieceToSection(piece);
            building.OxygenSections[0].AddPieceToSection(piece);
            for (int i = 0; i < piece.RoomHandler.Sockets.Count; i++)
            {
                var neighbours = piece.RoomHandler.Sockets[i].attachedSocked.ConvertAll(s => s.Piece);
                selector.BuildingRoomConnectingHandler.MoveAllPieceFromBuildingsToAnother(neighbours, piece.BuildingPiece, piece.BuildingPiece.airlock ? i : 0);
            }
            selector.BuildingRoomInsideStateHandler.CheckDoorAndRoomInsideStateAfterBuildNewPiece(piece.BuildingPiece);
        }

        // Placement from other scripts

        /// <summary>A built copy of the prefab's piece at the place (rotation as Euler angles).</summary>
        public static BuildingPiece buildObjectFromAnotherScript(GameObject prefab, Vector3 position, Vector3 eulerAngles, bool buildedInside = false)
        {
            var piece = Spawn(prefab, position, Quaternion.Euler(eulerAngles));
            if (piece != null)
                piece.SetState(PieceState.Builded, buildedInside);
            return piece;
        }

        /// <summary>A built copy of the prefab joined to the named socket of the target piece.</summary>
        public static BuildingPiece buildObjectFromAnotherScriptToSocked(GameObject prefab, BuildingPiece target, string socketName, int offsetIndex = 0, bool buildedInside = false)
        {
            var socket = FindSocket(target, socketName);
            return socket == null ? null : PlaceOnSocket(prefab, socket, PieceState.Builded, buildedInside);
        }

        /// <summary>
        /// Joins a copy of the piece (a room part given by its vitals) to a socket: at <paramref name="toSocket"/> (on the target piece, or found by name on the
        /// new piece's parent) by that socket's offset for the piece.
        /// </summary>
        public static BuildingPiece BuildObjectFromAnotherScriptToSocked(PieceVitals piece, Socket fromSocket, Socket toSocket, bool buildedInside = false, bool fromTutorial = false)
        {
            var socket = toSocket != null ? toSocket : fromSocket;
            if (piece == null || socket == null)
                return null;
            var placed = PlaceOnSocket(piece.gameObject, socket, PieceState.Builded, buildedInside, fromTutorial);
            if (placed != null && fromSocket != null && toSocket != null && !fromSocket.attachedSocked.Contains(toSocket))
                fromSocket.attachedSocked.Add(toSocket);
            return placed;
        }

        /// <summary>A placed (not yet built) copy for a piece another player placed.</summary>
        public static BuildingPiece placeGhostFromRPC(GameObject prefab, Vector3 localPosition, Vector3 localEulerAngles, bool fromNetwork)
        {
            var piece = Spawn(prefab, localPosition, Quaternion.Euler(localEulerAngles));
            if (piece != null)
                piece.SetState(PieceState.Placed);
            return piece;
        }

        public static BuildingPiece placeGhostFromRPCToSocked(GameObject prefab, BuildingPiece target, Socket socket, int offsetIndex, bool fromNetwork)
        {
            return socket == null ? null : PlaceOnSocket(prefab, socket, PieceState.Placed, false);
        }

        private static Socket FindSocket(BuildingPiece target, string socketName)
        {
            if (target == null)
                return null;
            foreach (var socket in target.GetComponentsInChildren<Socket>(true))
                if (socket.name == socketName)
                    return socket;
            return null;
        }

        private static BuildingPiece PlaceOnSocket(GameObject prefab, Socket socket, PieceState state, bool buildedInside, bool fromTutorial = false)
        {
            var prefabPiece = prefab != null ? prefab.GetComponent<BuildingPiece>() : null;
            if (prefabPiece == null)
                return null;
            Vector3 position = socket.transform.position;
            Quaternion rotation = socket.transform.rotation;
            if (socket.GetPieceOffsetByName(prefabPiece.Name, out Socket.PieceOffset offset))
            {
                position = socket.transform.TransformPoint(offset.PositionOffset);
                rotation = socket.transform.rotation * offset.RotationOffset;
            }
            var piece = Spawn(prefab, position, rotation);
            if (piece == null)
                return null;
            if (offset != null && offset.ScaleOffset != Vector3.zero)
                piece.transform.localScale = offset.ScaleOffset;
            piece.SetState(state, buildedInside, fromTutorial);
            socket.howManyPieceIsPlaced++;
            socket.InvokeBuildingEvent(piece);
            return piece;
        }

        private static BuildingPiece Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (prefab == null)
                return null;
            var go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            var piece = go.GetComponent<BuildingPiece>();
            OnBuildingSpawned?.Invoke(go);
            return piece;
        }
    }
}
