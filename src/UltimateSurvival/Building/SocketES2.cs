/*
 * Records which building pieces occupy a socket as a saveable list of their ID values, built in
 * list order by the converting constructor.
 */
using System;
using System.Collections.Generic;
using Mirror;
using UltimateSurvivalMod;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace UltimateSurvival.Building
{
    public class SocketES2 : SaveObject
    {
        public List<int> piecesId = new List<int>(); // Всё, что нужно для опознавания каждой фигуры в сокете

        public SocketES2(){}
        public SocketES2(List<BuildingPiece> piecesInSocket) // converting sockets
        {
            piecesId = new List<int>();
            // A null piece list yields an empty piecesId instead of an exception.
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
