/*
 * Links building pieces through their sockets by testing the placement offsets that sockets
 * declare. The first overload works in the live scene: for each socket of a placed piece it finds
 * nearby pieces with a physics sphere query. When a neighbour's socket declares an offset for this
 * piece's name and socket name and the piece sits at that offset, it links the two sockets both
 * ways. The second overload does the same matching over an in-memory list of pieces and records
 * the partner sockets and piece indices on the list entries instead of changing the scene sockets.
 */
using System.Collections.Generic;
using UltimateSurvivalMod;
using UltimateSurvival.Building;
using UnityEngine;
using Evlemex.OccupyMars.BuildingRoomSystem.Tools;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingRoomSearchingHandler
	{
		public void SearchAndConnectNearSocket(BuildingPiece piece, Socket lastSocket, Socket thisPieceSocket, LayerMask m_BuildingPieceMask)
		{
			foreach (Socket socket in piece.pieceParameters.RoomHandler.Sockets)
			{
				if (socket == thisPieceSocket)
				{
					continue;
				}
				// The radius is twice the socket radius. Results go into a shared buffer, so hits
				// beyond its length are dropped, and hitCount bounds the loop because later slots
				// may still hold results from earlier queries.
				int hitCount = Physics.OverlapSphereNonAlloc(socket.transform.position, socket.Radius * 2f, GameControllerSecond.MemoryBuffer.OverlapCast, m_BuildingPieceMask, QueryTriggerInteraction.Ignore);
				for (int i = 0; i < hitCount; i++)
				{
					PieceParameters component = GameControllerSecond.MemoryBuffer.OverlapCast[i].GetComponent<PieceParameters>();
					if (component == null || component.RoomHandler.Sockets.Count == 0 || component == piece.pieceParameters)
					{
						continue;
					}
					for (int j = 0; j < component.RoomHandler.Sockets.Count; j++)
					{
						// A neighbour socket is skipped when it allows only one piece and already
						// has one, or when it is lastSocket.
						if ((component.RoomHandler.Sockets[j].attachedSocked.Count >= 1 && component.RoomHandler.Sockets[j].canOnlyHaveOnePiece) || component.RoomHandler.Sockets[j] == lastSocket)
						{
							continue;
						}
						foreach (Socket.PieceOffset pieceOffset in component.RoomHandler.Sockets[j].PieceOffsets)
						{
							if (pieceOffset.Piece == null || pieceOffset.Piece.Name != piece.Name || pieceOffset.ConnectedSocketName != socket.name)
							{
								continue;
							}
							// Only yaw is compared, with 5 degrees of tolerance on either side of
							// the wrap. Example: expected 358 and piece 2 give a difference of
							// 356, which is not below 355, so it matches; a difference of 6 is
							// rejected. Position must also match within 0.1.
							Vector3 socketAngles = component.RoomHandler.Sockets[j].transform.eulerAngles + pieceOffset.RotationOffsetEuler;
							socketAngles = new Vector3(socketAngles.x % 360f, socketAngles.y % 360f, socketAngles.z % 360f);
							float angleDifference = Mathf.Abs(socketAngles.y - piece.transform.eulerAngles.y);
							if ((angleDifference > 5f && angleDifference < 355f) || !(Vector3.Distance(component.RoomHandler.Sockets[j].transform.position + component.RoomHandler.Sockets[j].transform.TransformVector(pieceOffset.PositionOffset), piece.transform.position) <= 0.1f))
							{
								continue;
							}
							// The link is added on both sides and both counters are raised;
							// RoomHandler.OnPieceDeath later removes the neighbour's link and
							// lowers its counter.
							socket.attachedSocked.Add(component.RoomHandler.Sockets[j]);
							socket.howManyPieceIsPlaced++;
							component.RoomHandler.Sockets[j].attachedSocked.Add(socket);
							component.RoomHandler.Sockets[j].howManyPieceIsPlaced++;
							// The neighbour keeps an existing AttachedOn and only takes this piece
							// when it has none.
							if (component.BuildingPiece.AttachedOn == null)
							{
								component.BuildingPiece.AttachedOn = piece;
							}
							BuildingData.CreateData(component.BuildingPiece.ID, component.transform, component.BuildingPiece.buildingColor);
						}
					}
				}
			}
		}

		/// <summary>
		/// Pieces are compared by reference. Each match writes the link into both entries, and a
		/// later match overwrites an earlier one. By default position must match within 0.1 and yaw
		/// within 1 degree, so a yaw difference of 0.5 or 359.5 matches and 2 does not.
		/// </summary>
		public void SearchAndConnectNearSocket(BuildingRoomCreator.PiecesWithSockets piece, int actualIndex, List<BuildingRoomCreator.PiecesWithSockets> piecesWithSockets, float errorOffset = 0.1f, float rotationErrorOffset = 1f)
		{
			foreach (BuildingRoomCreator.PiecesWithSockets.SocketWthConnection socket in piece.socketWthConnection)
			{
				for (int i = 0; i < piecesWithSockets.Count; i++)
				{
					if ((object)piecesWithSockets[i].piece == (object)piece.piece)
					{
						continue;
					}
					for (int j = 0; j < piecesWithSockets[i].socketWthConnection.Count; j++)
					{
						foreach (Socket.PieceOffset pieceOffset in piecesWithSockets[i].socketWthConnection[j].socket.PieceOffsets)
						{
							if (pieceOffset.Piece == null || pieceOffset.Piece.Name != piece.piece.piece.BuildingPiece.Name || pieceOffset.ConnectedSocketName != socket.socket.name)
							{
								continue;
							}
							Vector3 socketAngles = piecesWithSockets[i].socketWthConnection[j].socket.transform.eulerAngles + pieceOffset.RotationOffsetEuler;
							socketAngles = new Vector3(socketAngles.x % 360f, socketAngles.y % 360f, socketAngles.z % 360f);
							float angleDifference = Mathf.Abs(socketAngles.y - piece.piece.piece.transform.eulerAngles.y);
							if ((!(angleDifference > rotationErrorOffset) || !(angleDifference < 360f - rotationErrorOffset)) && Vector3.Distance(piecesWithSockets[i].socketWthConnection[j].socket.transform.position + piecesWithSockets[i].socketWthConnection[j].socket.transform.TransformVector(pieceOffset.PositionOffset), piece.piece.piece.transform.position) <= errorOffset)
							{
								socket.connectedSocket = piecesWithSockets[i].socketWthConnection[j].socket;
								socket.connectedSocketPieceIndex = i;
								piecesWithSockets[i].socketWthConnection[j].connectedSocket = socket.socket;
								piecesWithSockets[i].socketWthConnection[j].connectedSocketPieceIndex = actualIndex;
							}
						}
					}
				}
			}
		}
	}
}
