/*
 * Folds building pieces into the building of a target piece, one piece at a time. For each piece,
 * the power, water and oxygen sections are merged into the target piece's sections first. Its room
 * is merged next, and then its whole building. Each step does nothing when both sides already
 * share the same object; otherwise the target side absorbs the other object and the absorbed Unity
 * object is destroyed.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.FuseManagement;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingRoomSystem;

public class BuildingRoomConnectingHandler
{
    /// <summary>
    /// indexOfRoom selects which room of currentBuildingPiece absorbs the moved rooms. Pieces with
    /// no building are skipped.
    /// </summary>
    public void MoveAllPieceFromBuildingsToAnother(List<BuildingPiece> piecesToMove,
        BuildingPiece currentBuildingPiece, int indexOfRoom)
    {
        for (int i = 0; i < piecesToMove.Count; i++)
        {
            BuildingPiece piece = piecesToMove[i];
            if (piece.GetBuilding())
            {
                // The building is captured before any merge, so MoveBuilding still receives the
                // piece's original building after its sections and room have been merged.
                BuildingHolder lastBuilding = piece.GetBuilding();
                MovePowerSection(currentBuildingPiece, piece);
                MoveWaterSection(currentBuildingPiece, piece);
                MoveOxygenSection(currentBuildingPiece, piece);
                MoveRoom(currentBuildingPiece, piece, indexOfRoom);
                MoveBuilding(currentBuildingPiece, lastBuilding);
            }
        }
    }

    protected void MoveRoom(BuildingPiece currentBuildingPiece, BuildingPiece pieceToMove, int indexOfRoom)
    {
        // A non-airlock piece is treated as having a single room at index 0. An airlock's room is
        // chosen by the socket that touches the current piece.
        if (!pieceToMove.pieceParameters.BuildingPiece.airlock)
        {
            BuildingRoom moveToRoom = pieceToMove.pieceParameters.RoomHandler.Rooms[0];
            if (moveToRoom != currentBuildingPiece.pieceParameters.RoomHandler.Rooms[indexOfRoom])
            {
                currentBuildingPiece.pieceParameters.RoomHandler.Rooms[indexOfRoom].MergeRoom(moveToRoom);
                GameObject.Destroy(moveToRoom.gameObject);
            }
        }
        else
        {
            // Searches the airlock's sockets in order and stops at the first one listed as
            // attached to any socket of the current piece. If no socket is attached, moveToRoom
            // stays null and no room is merged.
            BuildingRoom moveToRoom = null;
            for (int k = 0; k < pieceToMove.pieceParameters.RoomHandler.Sockets.Count; k++)
            {
                Socket socket1 = pieceToMove.pieceParameters.RoomHandler.Sockets[k];
                bool isConnection = false;
                for (int j = 0; j < currentBuildingPiece.pieceParameters.RoomHandler.Sockets.Count; j++)
                {
                    Socket socket = currentBuildingPiece.pieceParameters.RoomHandler.Sockets[j];

                    if (socket1.attachedSocked.Contains(socket))
                    {
                        // Rooms are indexed in parallel with sockets, so the matching socket's
                        // position picks the room. For example, a match on socket 2 selects
                        // Rooms[2].
                        int index = pieceToMove.pieceParameters.RoomHandler.Sockets
                            .IndexOf(socket1);
                        moveToRoom = pieceToMove.pieceParameters.RoomHandler.Rooms[index];
                        isConnection = true;
                        break;
                    }
                }

                if (isConnection)
                    break;
            }

            if (moveToRoom != null && moveToRoom != currentBuildingPiece.pieceParameters.RoomHandler.Rooms[indexOfRoom])
            {
                currentBuildingPiece.pieceParameters.RoomHandler.Rooms[indexOfRoom].MergeRoom(moveToRoom);
                GameObject.Destroy(moveToRoom.gameObject);
            }
        }
    }

    protected void MovePowerSection(BuildingPiece currentBuildingPiece, BuildingPiece pieceToMove)
    {
        SingleSectionManager moveToSection = pieceToMove.pieceParameters.PowerSection;
        // Unlike water and oxygen, power is merged only when the fuse box reports a connection
        // between the touching sockets.
        if (moveToSection != currentBuildingPiece.pieceParameters.PowerSection)
        {
            Socket socketToHave = null;
            Socket socketToMove = null;
            // Finds the first pair of attached sockets: one on the moved piece and one on the
            // current piece. The loops break as soon as a pair is found, so socketToMove and
            // socketToHave hold that pair.
            for (int j = 0; j < pieceToMove.pieceParameters.RoomHandler.Sockets.Count; j++)
            {
                socketToMove = pieceToMove.pieceParameters.RoomHandler.Sockets[j];
                bool isConnection = false;
                for (int i = 0; i < currentBuildingPiece.pieceParameters.RoomHandler.Sockets.Count; i++)
                {
                    socketToHave = currentBuildingPiece.pieceParameters.RoomHandler.Sockets[i];

                    if (socketToMove.attachedSocked.Contains(socketToHave))
                    {
                        isConnection = true;
                        break;
                    }
                }

                if (isConnection)
                    break;
            }

            if (PieceParametersFuseBox.CheckIsConnectionBetweenPieces(pieceToMove.pieceParameters, socketToMove,
                    currentBuildingPiece.pieceParameters, socketToHave))
            {
                currentBuildingPiece.pieceParameters.PowerSection.MergePieceParametersSection(moveToSection);
                GameObject.Destroy(moveToSection.gameObject);
            }
        }
    }

    protected void MoveWaterSection(BuildingPiece currentBuildingPiece, BuildingPiece pieceToMove)
    {
        WaterSectionManager moveToSection = pieceToMove.pieceParameters.WaterSection;
        // The store is read before the merge and added to the target afterwards. For example, a
        // target holding 40 and a moved section holding 25 end with 65 in the target.
        float baseStore = moveToSection.getActualStore();
        if (moveToSection != currentBuildingPiece.pieceParameters.WaterSection)
        {
            currentBuildingPiece.pieceParameters.WaterSection.MergePieceParametersSection(moveToSection);
            currentBuildingPiece.pieceParameters.WaterSection
                .setActualStore(currentBuildingPiece.pieceParameters.WaterSection.getActualStore() + baseStore);
            GameObject.Destroy(moveToSection.gameObject);
        }
    }

    protected void MoveOxygenSection(BuildingPiece currentBuildingPiece, BuildingPiece pieceToMove)
    {
        // Oxygen is kept in a WaterSectionManager and uses the same read, merge, add and destroy
        // steps as water.
        WaterSectionManager moveToSection = pieceToMove.pieceParameters.OxygenSection;
        float baseStore = moveToSection.getActualStore();
        if (moveToSection != currentBuildingPiece.pieceParameters.OxygenSection)
        {
            currentBuildingPiece.pieceParameters.OxygenSection.MergePieceParametersSection(moveToSection);
            currentBuildingPiece.pieceParameters.OxygenSection
                .setActualStore(currentBuildingPiece.pieceParameters.OxygenSection.getActualStore() + baseStore);
            GameObject.Destroy(moveToSection.gameObject);
        }
    }

    protected void MoveBuilding(BuildingPiece currentBuildingPiece, BuildingHolder lastBuilding)
    {
        {
            if (currentBuildingPiece.GetBuilding() != lastBuilding)
            {
                currentBuildingPiece.GetBuilding().MergeBuilding(lastBuilding);
                // The absorbed building is removed from the global list and destroyed only if the
                // list contains it. Otherwise it is merged but left in the scene.
                if (GameControllerSecond.Instance.allBuildings.Contains(lastBuilding))
                {
                    GameControllerSecond.Instance.allBuildings.Remove(lastBuilding);
                    GameObject.Destroy(lastBuilding.gameObject);
                }
            }
        }
    }
}
