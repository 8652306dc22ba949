/*
 * Per-piece serialized state that ties a building piece to its own sockets and to the rooms it
 * belongs to. Init starts the piece, reserves one room slot (two for airlocks), collects the
 * piece's sockets and registers OnPieceDeath as the piece's death action. disableLockEnd clears
 * lock ends between linked sockets. OnPieceDeath passes each neighbour socket to the destroy
 * handler, restores its lock end, removes its link back and rebuilds its building data.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Evlemex.OccupyMars.PlantSystem;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	[Serializable]
	public class RoomHandler
	{
		[SerializeField]
		protected bool isEnd;

		[SerializeField]
		protected bool isAlwaysOutside;

		[SerializeField]
		protected PieceParameters pieceParameters;

		[SerializeField]
		protected Transform parentOfSockets;

		[SerializeField]
		protected BasePlantController basePlantController;

		protected List<Socket> sockets = new List<Socket>();

		/// <summary>
		/// Slot 0, and slot 1 for airlocks, stay null until a room claims them;
		/// BuildingRoomSaveLoadHandler tests these nulls to place airlocks.
		/// </summary>
		protected List<BuildingRoom> rooms = new List<BuildingRoom>();

		public BasePlantController BasePlantController => basePlantController;

		public List<Socket> Sockets => sockets;

		public List<BuildingRoom> Rooms
		{
			get
			{
				return rooms;
			}
			set
			{
				rooms = value;
			}
		}

		public bool IsAlwaysOutside
		{
			get
			{
				return isAlwaysOutside;
			}
			set
			{
				isAlwaysOutside = value;
			}
		}

		public bool IsEnd
		{
			get
			{
				return isEnd;
			}
			set
			{
				isEnd = value;
			}
		}

		[ContextMenu("socked")]
		public void PrintSocket()
		{
			for (int i = 0; i < Sockets.Count; i++)
			{
				Debug.Log(Sockets[i].name);
			}
		}

		public void Init()
		{
			// Without both a piece and its BuildingPiece, no slots or sockets are set up.
			if ((bool)pieceParameters && (bool)pieceParameters.BuildingPiece)
			{
				pieceParameters.BuildingPiece.Start();
				rooms.Add(null);
				if ((bool)pieceParameters.BuildingPiece.airlock)
				{
					rooms.Add(null);
				}
				InitSockets(pieceParameters.BuildingPiece.Sockets);
				pieceParameters.BuildingDeathActions.RoomHandlerDeathAction = OnPieceDeath;
			}
		}

		public void InitSockets(List<Socket> socketList)
		{
			Sockets.Clear();
			// The loop runs backwards, so Sockets is in reverse order of socketList; code that
			// reads Sockets[0] and Sockets[1] depends on this order.
			for (int i = socketList.Count - 1; i >= 0; i--)
			{
				if (socketList[i].transform.parent == parentOfSockets)
				{
					Sockets.Add(socketList[i]);
				}
			}
		}

		public void disableLockEnd()
		{
			// A step-by-step piece that is not yet built keeps its lock ends.
			if (pieceParameters.BuildingPiece.State != PieceState.Builded && (bool)pieceParameters.BuildingPiece.GetComponent<BuildStepByStep>())
			{
				return;
			}
			for (int i = 0; i < Sockets.Count; i++)
			{
				// Lock ends are cleared on both sides only when a neighbour exists, either side
				// has a lock end, and the neighbour is built or not step-by-step.
				if (Sockets[i].attachedSocked.Count > 0 && Sockets[i].attachedSocked[0] != null && (Sockets[i].HasLockEnd() || Sockets[i].attachedSocked[0].HasLockEnd()) && (!Sockets[i].attachedSocked[0].Piece.GetComponent<BuildStepByStep>() || Sockets[i].attachedSocked[0].Piece.State == PieceState.Builded))
				{
					Sockets[i].DisableLockEnd();
					Sockets[i].attachedSocked[0].DisableLockEnd();
				}
			}
		}

		public void AddAttachedSocketBeforeRegeneratePowerStructure()
		{
			// Sockets[0] is always queued first, then every non-null neighbour, before the destroy
			// handler collects power sections from them.
			MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.AddAttechedSocket(Sockets[0]);
			for (int i = 0; i < Sockets.Count; i++)
			{
				for (int j = 0; j < Sockets[i].attachedSocked.Count; j++)
				{
					if (Sockets[i].attachedSocked[j] != null)
					{
						MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.AddAttechedSocket(Sockets[i].attachedSocked[j]);
					}
				}
			}
			MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.AddPowerSectionsFromAttechedSockets();
		}

		public void OnPieceDeath()
		{
			// Clearing first leaves only this piece's neighbours in the destroy handler.
			MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.Clear();
			MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.CheckIsRemovedPieceAirlock(pieceParameters);
			for (int i = 0; i < Sockets.Count; i++)
			{
				for (int j = 0; j < Sockets[i].attachedSocked.Count; j++)
				{
					if (Sockets[i].attachedSocked[j] == null)
					{
						continue;
					}
					MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomDestroyHandler.AddAttechedSocket(Sockets[i].attachedSocked[j]);
					Sockets[i].attachedSocked[j].EnableLockEnd();
					// Only the first back link to this socket is removed, together with one count
					// and one destroying event.
					for (int k = 0; k < Sockets[i].attachedSocked[j].attachedSocked.Count; k++)
					{
						if (Sockets[i].attachedSocked[j].attachedSocked[k] == Sockets[i])
						{
							Sockets[i].attachedSocked[j].attachedSocked.RemoveAt(k);
							Sockets[i].attachedSocked[j].howManyPieceIsPlaced--;
							Sockets[i].attachedSocked[j].InvokeDestroyingEvent(pieceParameters.BuildingPiece);
							break;
						}
					}
					BuildingPiece piece = Sockets[i].attachedSocked[j].Piece;
					// A nested piece is rebuilt with CreateDataInside against the nearest
					// BuildingPiece above its parent; otherwise CreateData is used.
					if ((bool)piece.transform.parent)
					{
						BuildingPiece componentInParent = piece.transform.parent.GetComponentInParent<BuildingPiece>();
						if ((bool)componentInParent)
						{
							BuildingData.CreateDataInside(piece.ID, piece.transform, componentInParent, piece.buildingColor);
						}
						else
						{
							BuildingData.CreateData(piece.ID, piece.transform, piece.buildingColor);
						}
					}
					else
					{
						BuildingData.CreateData(piece.ID, piece.transform, piece.buildingColor);
					}
					// The slot is set to null rather than removed, so the list keeps its length.
					Sockets[i].attachedSocked[j] = null;
				}
			}
		}
	}
}
