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
        /// <summary>Invoked with a piece built on this socket when it is gone.</summary>
        public BuildingEvent DoAfterDestroy = new BuildingEvent();
        /// <summary>The pieces built on this socket (destroyed ones read as null).</summary>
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
            PiecesBuiltInThisSocket.Add(piece);
            DoAfterBuilding.Invoke(piece);
        }

        /// <summary>Tells the listeners a piece built on this socket is gone.</summary>
        public void InvokeDestroyingEvent(BuildingPiece piece)
        {
            PiecesBuiltInThisSocket.Remove(piece);
            DoAfterDestroy.Invoke(piece);
        }

        /// <summary>The piece that owns this socket died: the pieces built on it are told gone and the count is cleared.</summary>
        public void OnPieceDeath(BuildingPiece piece)
        {
            foreach (var built in PiecesBuiltInThisSocket.ToArray())
                InvokeDestroyingEvent(built);
            howManyPieceIsPlaced = 0;
        }

        /// <summary>Invoked when a drag-builder part enters this socket to be placed.</summary>
        public UnityEvent DoOnPlacingPart = new UnityEvent();

        public void InvokPlacingPartEvent()
        {
            DoOnPlacingPart.Invoke();
        }

        /// <summary>The pieces this socket takes (not the panels).</summary>
        public List<PieceOffset> GetSupportPieceList()
        {
            return m_PieceOffsets;
        }

        /// <summary>Where that offset stands in the socket's piece list (-1 when not there).</summary>
        public int GetPieceOffsetIndex(PieceOffset pieceOffset)
        {
            return m_PieceOffsets.IndexOf(pieceOffset);
        }

        /// <summary>The socket takes no piece any more.</summary>
        public void ClearSupportPiece()
        {
            m_PieceOffsets.Clear();
            m_PiecePanelsOffsets.Clear();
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
