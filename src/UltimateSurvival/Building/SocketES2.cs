using System;
using System.Collections.Generic;
using Mirror;
using UltimateSurvivalMod;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace UltimateSurvival.Building
{
    public class SocketES2
    {
        public List<int> piecesId; // Всё, что нужно для опознавания каждой фигуры в сокете

        public SocketES2(){}
        public SocketES2(List<BuildingPiece> piecesInSocket) // converting sockets
        {
            // Built even for a null list, so a converted socket always has a list, empty when no
            // pieces are given.
            piecesId = new List<int>();
            if(piecesInSocket != null)
            {
                foreach(BuildingPiece p in piecesInSocket)
                {
                    piecesId.Add(p.ID);
                }
            }
        }
    }
}
