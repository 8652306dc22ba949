/*
 * A fixed drag builder that takes parts into its configured sockets and records each placed part,
 * so the set can be saved and rebuilt. For each part built in, it marks the socket occupied, opens
 * the sockets that depend on it, takes over the part's saving, and appends the socket index and
 * piece-offset index to two parallel lists. OnSocketRemove trims both lists at the same position.
 * OnSave copies the lists into DragBuilderStaticES2, and OnLoad spawns each recorded piece and
 * snaps it through the part's own onSnap, so loading follows the normal build path. UnityEvents
 * report each addition and removal with the socket index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.DragBuilder
{
    public class DragBuilderStatic : MonoBehaviour, IDragBuilder
    {

        [Header ("Drag Builder Section")]
        [SerializeField] private DragBuilderSocket[] sockets;

        [SerializeField] private OnBSomethingDoOnSocket onAddPart;
        [SerializeField] private OnBSomethingDoOnSocket onRemovePart;

        /// <summary>
        /// Parallel lists in placement order: entry i holds the socket index and piece-offset index
        /// of the i-th placed part. Socket 2 with offset 0, then socket 0 with offset 1, gives
        /// [2,0] and [0,1].
        /// </summary>
        private List<int> socketWithElementIndex    = new List<int>();
        private List<int> pieceOffsetIndexInSocket  = new List<int>();

        public List<int> SocketWithElementIndex => socketWithElementIndex;
        public List<int> PieceOffsetIndexInSocket => pieceOffsetIndexInSocket;

        public void ForceOnInteractEnd (UltimateSurvival.PlayerEventHandler player)
        {
        }

        public DragBuilderSocket[] GetSockets()
        {
            return sockets;
        }

        public void SetSockets(DragBuilderSocket[] sockets)
        {
            this.sockets = sockets;
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public void OnSocketBuild(UltimateSurvival.Building.Socket sock ,DragBuilderPart DBP, UltimateSurvival.Building.Socket.PieceOffset pieceOffset)
        {
            DBP.notInitSave = true;
            
            DragBuilderSocket DBS = DragBuilderSocket.SearchDBS(sockets, sock);
            int socket = DragBuilderSocket.GetSocketIndex(sockets, sock);
            
            // Placing a part opens its dependent sockets, then marks this socket notSnap so
            // nothing else snaps here, and hides the outlines.
            DBS.SetDBSNotSnap(sockets, false);
            sock.notSnap = true;
            DragBuilderSocket.UnOutlineSockets(GetSockets());

            // The part's own save entry is dropped because the builder's lists now describe it.
            DBP.deinitSave();
            DBP.disableExpCollider();
            
            socketWithElementIndex.Add(socket);
            pieceOffsetIndexInSocket.Add(sock.GetPieceOffsetIndex(pieceOffset));
            
            if (onAddPart != null)
            {
                onAddPart.Invoke(socket, DBP, this);
            }
        }

        public void OnSocketRemove(UltimateSurvival.Building.Socket sock, DragBuilderPart DBP)
        {
            DBP.enableExpCollider();
            
            int socket = DragBuilderSocket.GetSocketIndex(sockets, sock);

            // The position found for the socket index is removed from both lists so they stay
            // aligned.
            int index = socketWithElementIndex.IndexOf(socket);
            pieceOffsetIndexInSocket.RemoveAt(index);
            socketWithElementIndex.Remove(socket);

            if (onRemovePart != null)
            {
                onRemovePart.Invoke(socket, DBP, this);
            }
        }

        public void TryToRemovePart()
        {
        }



        #region Save

            public DragBuilderStaticES2 OnSave()
        {
            return new DragBuilderStaticES2(this);
        }

        public void OnLoad(DragBuilderStaticES2 fromES2)
        {

            // Null means nothing was saved for this builder.
            if (fromES2 == null)
                return;

            // Each saved pair is rebuilt in saved order. Because onSnap calls OnSocketBuild, the
            // lists are refilled in that same order.
            for (int i = 0; i < fromES2.socketsId.Length; i++)
            {
                 CreateItemOnSocket (fromES2.socketsId[i],fromES2.elementsId[i]);
            }


        }

        public void CreateItemOnSocket (int socketId, int elementId)
        {

            DragBuilderSocket socket = sockets[socketId];

            // elementId indexes the socket's PieceOffsets, the same index that GetPieceOffsetIndex
            // returned when the part was recorded.
            Component newComponent = Instantiate(socket.Socket.PieceOffsets[elementId].Piece);

            Rigidbody rb = newComponent.GetComponent<Rigidbody>();

            if (rb != null)
            {
                // Made kinematic so the piece doesn't move before onSnap destroys its Rigidbody.
                rb.isKinematic = true;
            }

            DragBuilderPart dragBuilderPart = newComponent.GetComponent<DragBuilderPart>();
            // Setting the target directly bypasses the trigger tracking. onSnap then places the
            // piece and calls OnSocketBuild, which records it again.
            dragBuilderPart.LastCollisionSocket = socket.Socket;

            dragBuilderPart.onSnap();
        }

            #endregion

        /// <summary>
        /// The arguments are the socket's index in the builder's array, the part, and this builder.
        /// </summary>
        [Serializable]
        public class OnBSomethingDoOnSocket : UnityEvent<int, DragBuilderPart, IDragBuilder>
        {
            
        }
    }

    /// <summary>
    /// Plain data form of a builder's placements. socketsId and elementsId are parallel arrays with
    /// one entry per placed part.
    /// </summary>
    [System.Serializable]
    public class DragBuilderStaticES2
    {

        public int[] socketsId;
        public int[] elementsId;

        public DragBuilderStaticES2()
        {
            
        }
        
        public DragBuilderStaticES2(DragBuilderStatic dragBuilder)
        {
            socketsId = new int[dragBuilder.SocketWithElementIndex.Count];
            elementsId = new int[dragBuilder.SocketWithElementIndex.Count];

            for (int i = 0; i < dragBuilder.SocketWithElementIndex.Count; i++)
            {
                socketsId[i]  = dragBuilder.SocketWithElementIndex[i];
                elementsId[i] = dragBuilder.PieceOffsetIndexInSocket[i];
            }
        }
        
    }

}
