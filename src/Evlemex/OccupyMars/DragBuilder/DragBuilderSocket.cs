/*
 * Pairs a building socket with the visuals and dependent sockets of a drag builder, and provides
 * static helpers that work on a builder's whole socket array. Lookups match sockets by reference.
 * For a dragged piece, outlining shows only open sockets that have an offset for that piece's
 * name. SetDBSNotSnap is called with false when a part is placed here, which opens the dependent
 * sockets, and with true when the part is removed, which closes them again.
 */
using UnityEngine;
using cakeslice;

namespace Evlemex.OccupyMars.DragBuilder
{

    [System.Serializable]
    public class DragBuilderSocket
    {

        [SerializeField] private UltimateSurvival.Building.Socket socket;
        [SerializeField] private GameObject outlineObject;
        /// <summary>
        /// Objects shown while this socket is free and hidden once a part is placed, switched by
        /// SetDBSNotSnap.
        /// </summary>
        [SerializeField] private GameObject[] outlineColliderOnSnap;
        /// <summary>
        /// Indices into the builder's socket array for sockets that accept parts only after this
        /// socket holds one.
        /// </summary>
        [SerializeField] private int[] enableOnPlace;
        /// <summary>
        /// True while a part is placed here, kept as the inverse of the last value passed to
        /// SetDBSNotSnap.
        /// </summary>
        [SerializeField] bool addedPart = false;

        public UltimateSurvival.Building.Socket Socket
        {
            get => socket;
            set => socket = value;
        }

        public GameObject OutlineObject
        {
            get => outlineObject;
            set => outlineObject = value;
        }

        public GameObject[] OutlineColliderOnSnap
        {
            get => outlineColliderOnSnap;
            set => outlineColliderOnSnap = value;
        }

        public int[] EnableOnPlace
        {
            get => enableOnPlace;
            set => enableOnPlace = value;
        }

        public bool AddedPart
        {
            get => addedPart;
            set => addedPart = value;
        }


        /// <summary>
        /// Linear search by reference that returns the first match, or null if there is none.
        /// </summary>
        public static DragBuilderSocket SearchDBS(DragBuilderSocket[] socketsArray, UltimateSurvival.Building.Socket searchedSocket)
        {
    
            for (int i = 0; i < socketsArray.Length; i++)
            {
                if (socketsArray[i].Socket == searchedSocket)
                {
                    return socketsArray[i];
                }
            }
    
            return null;
        }
        
        /// <summary>
        /// Same search, returning the array position, or -1 when the socket is absent.
        /// </summary>
        public static int GetSocketIndex(DragBuilderSocket[] socketsArray, UltimateSurvival.Building.Socket searchedSocket)
        {
    
            for (int i = 0; i < socketsArray.Length; i++)
            {
                if (socketsArray[i].Socket == searchedSocket)
                {
                    return i;
                }
            }
    
            return -1;
        }
        
        
        public static void OutlineSockets(DragBuilderSocket[] socketsArray, DragBuilderPart DBP)
        {
            UltimateSurvival.Building.BuildingPiece BP = DBP.GetComponent<UltimateSurvival.Building.BuildingPiece>();
            foreach (DragBuilderSocket item in socketsArray)
            {
                // A dedicated outline object takes priority. Otherwise every Outline under the
                // socket, inactive ones included, is considered.
                if (item.OutlineObject != null)
                {
                    OutlineBuilderPart(item, BP, item.OutlineObject);
                }
                else
                {
                    Outline[] childrenOutlines = item.Socket.gameObject.GetComponentsInChildren<Outline>(true);

                    foreach (Outline outline in childrenOutlines)
                    {
                        OutlineBuilderPart(item, BP, outline.gameObject);
                    }
                }
            }
        }

        private static void OutlineBuilderPart(DragBuilderSocket item, UltimateSurvival.Building.BuildingPiece BP,
            GameObject outlineObject)
        {
            UltimateSurvival.Building.Socket.PieceOffset pieceOffset;

            // Shown only when the socket isn't marked notSnap and has an offset for the piece
            // name, so occupied or closed sockets and unsupported pieces stay unlit.
            if (!item.Socket.notSnap &&
                outlineObject &&
                item.Socket.GetPieceOffsetByName(BP.Name, out pieceOffset))
            {
                outlineObject.SetActive(true);
            }
        }

        public static void UnOutlineSockets(DragBuilderSocket[] socketsArray)
        {
            foreach (DragBuilderSocket item in socketsArray)
            {
                // Hides outlines regardless of socket state. Entries with neither an outline
                // object nor a socket are skipped.
                if (item.OutlineObject)
                {
                    item.OutlineObject.SetActive(false);
                }
                else if(item.Socket)
                {
                    Outline[] outlines = item.Socket.GetComponentsInChildren<Outline>(true);

                    foreach (Outline VARIABLE in outlines)
                    {
                        VARIABLE.gameObject.SetActive(false);
                    }

                }
            }
        }

        public bool CheckIfAllChildSocketFree(DragBuilderSocket[] socketsArray)
        {
            // True when none of the dependent sockets is marked notSnap, and also when
            // EnableOnPlace is empty.
            for (int i = 0; i < EnableOnPlace.Length; i++)
            {
                if (socketsArray[EnableOnPlace[i]].Socket.notSnap)
                {
                    return false;
                }
            }

            return true;
        }

        public void SetDBSNotSnap(DragBuilderSocket[] socketsArray, bool value)
        {
            // With false (placing), the dependent sockets open and the outline colliders hide.
            // With true (removing), the reverse happens.
            for (int i = 0; i < EnableOnPlace.Length; i++)
            {
                socketsArray[EnableOnPlace[i]].Socket.notSnap = value;
            }

            for (int i = 0; i < OutlineColliderOnSnap.Length; i++)
            {
                OutlineColliderOnSnap[i].SetActive(value);   
            }

            AddedPart = !value;
        }
        
    }
}
