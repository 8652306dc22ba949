using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UltimateSurvival.Building
{
    /// <summary>
    /// A point on a building piece where other pieces snap. For every piece it accepts it keeps where that piece sits
    /// relative to the socket (PieceOffset); it counts the pieces placed on it and knows the sockets it is joined to.
    /// </summary>
    public class Socket : MonoBehaviour
    {
        /// <summary>Where an accepted piece sits relative to the socket.</summary>
        [Serializable]
        public class PieceOffset
        {
            [SerializeField] private BuildingPiece m_Piece;
            [SerializeField] private Vector3 m_PositionOffset;
            [SerializeField] private Vector3 m_RotationOffset;
            [SerializeField] private Vector3 m_ScaleOffset;
            [SerializeField] private string m_ConnectedSocketName;

            public BuildingPiece Piece => m_Piece;
            public Vector3 PositionOffset => m_PositionOffset;
            public Vector3 RotationOffsetEuler => m_RotationOffset;
            public Quaternion RotationOffset => Quaternion.Euler(m_RotationOffset);
            /// <summary>Scale given to the placed piece; zero keeps its own.</summary>
            public Vector3 ScaleOffset => m_ScaleOffset;
            /// <summary>Name of the socket of the placed piece that joins this one.</summary>
            public string ConnectedSocketName => m_ConnectedSocketName;

            public PieceOffset() { }

            public PieceOffset(BuildingPiece piece, Vector3 positionOffset, Vector3 rotationOffset)
            {
                m_Piece = piece;
                m_PositionOffset = positionOffset;
                m_RotationOffset = rotationOffset;
            }
        }

        [Serializable]
        public class BuildingEvent : UnityEvent<BuildingPiece> { }

        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private List<PieceOffset> m_PieceOffsets = new List<PieceOffset>();
        [SerializeField] private List<PieceOffset> m_PiecePanelsOffsets = new List<PieceOffset>();
        [SerializeField] private bool m_UseSaveSystem = true;
        [SerializeField] private bool m_LockEnd;

        /// <summary>The socket takes one piece at most.</summary>
        public bool canOnlyHaveOnePiece;
        /// <summary>While true, pieces do not snap here.</summary>
        public bool notSnap;
        /// <summary>How many pieces stand on this socket.</summary>
        public int howManyPieceIsPlaced;
        /// <summary>The sockets (of other pieces) joined to this one.</summary>
        public List<Socket> attachedSocked = new List<Socket>();
        /// <summary>Invoked with each piece built on this socket.</summary>
        public BuildingEvent DoAfterBuilding = new BuildingEvent();
        /// <summary>Invoked with each piece removed from this socket.</summary>
        public BuildingEvent DoAfterDestroy = new BuildingEvent();
        /// <summary>Invoked when a loose part enters this socket to be placed.</summary>
        public UnityEvent DoOnPlacingPart = new UnityEvent();
        /// <summary>The pieces built on this socket.</summary>
        public List<BuildingPiece> PiecesBuiltInThisSocket = new List<BuildingPiece>();

        private BuildingPiece m_Piece;

        public float Radius => m_Radius;
        public List<PieceOffset> PieceOffsets => m_PieceOffsets;
        public List<PieceOffset> PiecePanelsOffsets => m_PiecePanelsOffsets;
        public bool UseSaveSystem => m_UseSaveSystem;

        /// <summary>The piece this socket belongs to.</summary>
        public BuildingPiece Piece
        {
            get
            {
                if (m_Piece == null)
                    m_Piece = GetComponentInParent<BuildingPiece>();
                return m_Piece;
            }
            set => m_Piece = value;
        }

        /// <summary>Finds how a piece of that name sits on this socket (pieces first, then panels).</summary>
        public bool GetPieceOffsetByName(string pieceName, out PieceOffset pieceOffset)
        {
            foreach (var offset in m_PieceOffsets)
                if (offset.Piece != null && offset.Piece.Name == pieceName) { pieceOffset = offset; return true; }
            foreach (var offset in m_PiecePanelsOffsets)
                if (offset.Piece != null && offset.Piece.Name == pieceName) { pieceOffset = offset; return true; }
            pieceOffset = null;
            return false;
        }

        public bool SupportsPiece(BuildingPiece piece)
        {
            return piece != null && GetPieceOffsetByName(piece.Name, out PieceOffset offset);
        }

        /// <summary>Tells the listeners a piece was built on this socket.</summary>
        public void InvokeBuildingEvent(BuildingPiece piece)
        {
            if (piece != null && !PiecesBuiltInThisSocket.Contains(piece))
                PiecesBuiltInThisSocket.Add(piece);
            DoAfterBuilding.Invoke(piece);
        }

        /// <summary>Tells the listeners a piece on this socket was removed.</summary>
        public void InvokeDestroyingEvent(BuildingPiece piece)
        {
            PiecesBuiltInThisSocket.Remove(piece);
            DoAfterDestroy.Invoke(piece);
        }

        public void InvokPlacingPartEvent()
        {
            DoOnPlacingPart.Invoke();
        }

        /// <summary>
        /// The piece owning this socket died: it is no longer counted as built here and the listeners hear of it
        /// (the links to joined sockets are undone by the piece's RoomHandler).
        /// </summary>
        public void OnPieceDeath(BuildingPiece piece)
        {
            PiecesBuiltInThisSocket.RemoveAll(p => p == null || p == piece);
            DoAfterDestroy.Invoke(piece);
        }

        /// <summary>The pieces that may be built on this socket.</summary>
        public List<PieceOffset> GetSupportPieceList()
        {
            return m_PieceOffsets;
        }

        /// <summary>Nothing may be built on this socket any more.</summary>
        public void ClearSupportPiece()
        {
            m_PieceOffsets.Clear();
        }

        /// <summary>Index of the offset in the pieces list (then the panels list, counted on), -1 when absent.</summary>
        public int GetPieceOffsetIndex(PieceOffset pieceOffset)
        {
            int index = m_PieceOffsets.IndexOf(pieceOffset);
            if (index >= 0)
                return index;
            index = m_PiecePanelsOffsets.IndexOf(pieceOffset);
            return index >= 0 ? m_PieceOffsets.Count + index : -1;
        }

        /// <summary>The socket closes the end of a run (nothing continues past it).</summary>
        public bool HasLockEnd()
        {
            return m_LockEnd;
        }

        public void DisableLockEnd()
        {
            m_LockEnd = false;
        }

        public void EnableLockEnd()
        {
            m_LockEnd = true;
        }
    }
}
