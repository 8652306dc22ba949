/*
 * Recomputes the inside state of the rooms that touch a piece, and derives an airlock's end-door
 * setup from those rooms.
 */
using UltimateSurvival.Building;
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingRoomInsideStateHandler
	{
		public void CheckDoorAndRoomInsideStateAfterBuildNewPiece(BuildingPiece buildedPiece)
		{
			foreach (BuildingRoom room in buildedPiece.pieceParameters.RoomHandler.Rooms)
			{
				room.CheckInsideState();
			}
			// Every room is checked in the first loop before any room is regenerated here.
			foreach (BuildingRoom room in buildedPiece.pieceParameters.RoomHandler.Rooms)
			{
				room.RegenerateInsideState();
			}
		}

		public void CheckIsAirlockEndDoor(BuildingPiece piece)
		{
			AirlockBase airlock = piece.airlock;
			// One flag per socket, read against the room in the same slot. true marks an end door:
			// every door when the piece is not built, otherwise each door whose room has no inside
			// state.
			bool[] endDoorStates = new bool[piece.pieceParameters.RoomHandler.Sockets.Count];
			if (piece.State != PieceState.Builded)
			{
				for (int i = 0; i < endDoorStates.Length; i++)
				{
					endDoorStates[i] = true;
				}
			}
			else
			{
				for (int j = 0; j < endDoorStates.Length; j++)
				{
					if (!piece.pieceParameters.RoomHandler.Rooms[j].HasInsideState)
					{
						endDoorStates[j] = true;
					}
					else
					{
						endDoorStates[j] = false;
					}
				}
			}
			airlock.SetEndDoorConfiguration(endDoorStates);
		}
	}
}
