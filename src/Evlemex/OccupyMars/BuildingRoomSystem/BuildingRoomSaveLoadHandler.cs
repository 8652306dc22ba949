/*
 * Saves all buildings through ES2 under one key and rebuilds them on load. OnLoad creates a fresh
 * holder per saved building, rebuilds each room from its snapshot, reorders airlock room slots so
 * each slot matches the neighbour on the same socket, and then checks and regenerates inside
 * state. OnLoadRoom remembers the room where the player was saved, and SetPlayerInsideState uses
 * it to place the player and show that room's interior. BuildingRoomSelector subscribes OnSave to
 * the data manager's save event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingRoomSaveLoadHandler
	{
		/// <summary>
		/// Set by OnLoadRoom when a snapshot has the player inside. If several do, the last one
		/// loaded wins; if none do, it stays null.
		/// </summary>
		protected BuildingRoom playerInsideRoom;

		public void OnLoad()
		{
			// A missing key means there is nothing to rebuild; OnSave deletes the key when no
			// buildings exist.
			if (!ES2.Exists("BuildingSpecificData?tag=BuildingHolders"))
			{
				return;
			}
			BuildingHolderES2[] savedBuildings = ES2.LoadArray<BuildingHolderES2>("BuildingSpecificData?tag=BuildingHolders");
			for (int i = 0; i < savedBuildings.Length; i++)
			{
				BuildingHolder newBuilding = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateBuilding();
				for (int j = 0; j < savedBuildings[i].rooms.Length; j++)
				{
					OnLoadRoom(savedBuildings[i].rooms[j], newBuilding);
				}
				foreach (BuildingRoom room in newBuilding.Rooms)
				{
					foreach (AirlockBase airlock in room.Airlocks)
					{
						// An airlock that only one saved room claimed still has its second slot
						// null, so that slot is pointed at the first room and both slots hold the
						// same room.
						if (airlock.pieceParameters.RoomHandler.Rooms[1] == null)
						{
							airlock.pieceParameters.RoomHandler.Rooms[1] = airlock.pieceParameters.RoomHandler.Rooms[0];
							continue;
						}
						// Rooms fill airlock slots in load order, which need not match socket
						// order. A swap also swaps the death action tied to the rooms.
						bool needSwap = CheckAirlockNeedBeSwapped(airlock);
						if (needSwap)
						{
							BuildingRoom swappedRoom = airlock.pieceParameters.RoomHandler.Rooms[0];
							airlock.pieceParameters.RoomHandler.Rooms[0] = airlock.pieceParameters.RoomHandler.Rooms[1];
							airlock.pieceParameters.RoomHandler.Rooms[1] = swappedRoom;
							airlock.pieceParameters.BuildingDeathActions.SwapBuildingRoomDeathAction();
						}
					}
				}
				// Inside state is checked for every room before any room is regenerated, as on the
				// build path.
				foreach (BuildingRoom room in newBuilding.Rooms)
				{
					room.CheckInsideState();
				}
				foreach (BuildingRoom room in newBuilding.Rooms)
				{
					room.RegenerateInsideState();
				}
			}
		}

		/// <summary>
		/// Returns true when either slot's room disagrees with what sits on the socket of the same
		/// index: a built one-room neighbour whose room differs from the slot's room, an empty
		/// socket whose room does not hold exactly one piece, or a built two-room neighbour missing
		/// from the slot's room.
		/// </summary>
		protected bool CheckAirlockNeedBeSwapped(AirlockBase itemAirlock)
		{
			RoomHandler roomHandler = itemAirlock.pieceParameters.RoomHandler;
			if ((roomHandler.Sockets[0].attachedSocked.Count != 0 && roomHandler.Sockets[0].attachedSocked[0].Piece.State == PieceState.Builded && roomHandler.Sockets[0].attachedSocked[0].Piece.pieceParameters.RoomHandler.Rooms.Count == 1 && roomHandler.Sockets[0].attachedSocked[0].Piece.pieceParameters.RoomHandler.Rooms[0] != roomHandler.Rooms[0]) || (roomHandler.Sockets[1].attachedSocked.Count != 0 && roomHandler.Sockets[1].attachedSocked[0].Piece.State == PieceState.Builded && roomHandler.Sockets[1].attachedSocked[0].Piece.pieceParameters.RoomHandler.Rooms.Count == 1 && roomHandler.Sockets[1].attachedSocked[0].Piece.pieceParameters.RoomHandler.Rooms[0] != roomHandler.Rooms[1]))
			{
				return true;
			}
			// Example: socket 0 has nothing attached but Rooms[0] holds 3 pieces, so the method
			// returns true and the slots are swapped.
			if ((roomHandler.Sockets[0].attachedSocked.Count == 0 && roomHandler.Rooms[0].Pieces.Count != 1) || (roomHandler.Sockets[1].attachedSocked.Count == 0 && roomHandler.Rooms[1].Pieces.Count != 1))
			{
				return true;
			}
			if ((roomHandler.Sockets[0].attachedSocked.Count != 0 && roomHandler.Sockets[0].attachedSocked[0].Piece.State == PieceState.Builded && roomHandler.Sockets[0].attachedSocked[0].Piece.pieceParameters.RoomHandler.Rooms.Count == 2 && !roomHandler.Rooms[0].Pieces.Contains(roomHandler.Sockets[0].attachedSocked[0].Piece.pieceParameters)) || (roomHandler.Sockets[1].attachedSocked.Count != 0 && roomHandler.Sockets[1].attachedSocked[0].Piece.State == PieceState.Builded && roomHandler.Sockets[1].attachedSocked[0].Piece.pieceParameters.RoomHandler.Rooms.Count == 2 && !roomHandler.Rooms[1].Pieces.Contains(roomHandler.Sockets[1].attachedSocked[0].Piece.pieceParameters)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds one room from its snapshot inside newBuilding. Saved IDs that no longer resolve
		/// to a piece are skipped, so the room can come back with fewer pieces.
		/// </summary>
		protected void OnLoadRoom(BuildingRoomES2 fromES2Room, BuildingHolder newBuilding)
		{
			BuildingRoom buildingRoom = MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateRoom();
			newBuilding.AddRoom(buildingRoom);
			for (int i = 0; i < fromES2Room.buildingID.Length; i++)
			{
				if (!MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(fromES2Room.buildingID[i]))
				{
					continue;
				}
				PieceParameters loadedPiece = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(fromES2Room.buildingID[i]).GetComponent<PieceParameters>();
				// An airlock whose first slot an earlier room already filled goes into slot 1 and
				// skips section assignment and doAfterBuild, so its sections come only from the
				// room that loaded it first.
				if ((bool)loadedPiece.BuildingPiece.airlock && loadedPiece.RoomHandler.Rooms[0] != null)
				{
					buildingRoom.AddPiece(loadedPiece, 1);
					continue;
				}
				buildingRoom.AddPiece(loadedPiece, 0);
				// Saved section IDs are list positions, so sections are created until that
				// position exists. Example: a saved power ID of 2 with one section present adds
				// two sections, giving three.
				while (fromES2Room.piecePowerSectionID[i] >= newBuilding.PowerSections.Count)
				{
					newBuilding.AddPowerSection(MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreatePowerSection());
				}
				while (fromES2Room.pieceWaterSectionID[i] >= newBuilding.WaterSections.Count)
				{
					newBuilding.AddWaterSection(MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateWaterSection());
				}
				while (fromES2Room.pieceOxygenSectionID[i] >= newBuilding.OxygenSections.Count)
				{
					newBuilding.AddOxygenSection(MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateOxygenSection());
				}
				// An ID of -1 creates nothing in the loops above, so these checks make sure
				// section 0 exists for the fallback below.
				if (newBuilding.PowerSections.Count == 0)
				{
					newBuilding.AddPowerSection(MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreatePowerSection());
				}
				if (newBuilding.WaterSections.Count == 0)
				{
					newBuilding.AddWaterSection(MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateWaterSection());
				}
				if (newBuilding.OxygenSections.Count == 0)
				{
					newBuilding.AddOxygenSection(MonoSingleton<BuildingRoomSelector>.Instance.BuildingRoomFactory.CreateOxygenSection());
				}
				// -1 means the piece's section was not in the holder's list when it was saved; the
				// piece then joins section 0.
				if (fromES2Room.piecePowerSectionID[i] != -1)
				{
					newBuilding.PowerSections[fromES2Room.piecePowerSectionID[i]].AddPieceToSection(loadedPiece);
				}
				else
				{
					newBuilding.PowerSections[0].AddPieceToSection(loadedPiece);
				}
				if (fromES2Room.pieceWaterSectionID[i] != -1)
				{
					newBuilding.WaterSections[fromES2Room.pieceWaterSectionID[i]].AddPieceToSection(loadedPiece);
				}
				else
				{
					newBuilding.WaterSections[0].AddPieceToSection(loadedPiece);
				}
				if (fromES2Room.pieceOxygenSectionID[i] != -1)
				{
					newBuilding.OxygenSections[fromES2Room.pieceOxygenSectionID[i]].AddPieceToSection(loadedPiece);
				}
				else
				{
					newBuilding.OxygenSections[0].AddPieceToSection(loadedPiece);
				}
				loadedPiece.doAfterBuild();
			}
			// Pressure and temperature are applied only after every piece has been added.
			buildingRoom.setPressure(fromES2Room.pressure);
			buildingRoom.setTemperature(fromES2Room.temperature);
			if (fromES2Room.isPlayerInside)
			{
				playerInsideRoom = buildingRoom;
			}
		}

		/// <summary>
		/// Rewrites the whole key from allBuildings on each save. Exceptions are logged and not
		/// rethrown, so a failure does not leave this handler.
		/// </summary>
		public void OnSave()
		{
			try
			{
				BuildingHolderES2[] savedBuildings = new BuildingHolderES2[MonoSingleton<GameControllerSecond>.Instance.allBuildings.Count];
				for (int i = 0; i < savedBuildings.Length; i++)
				{
					savedBuildings[i] = new BuildingHolderES2(MonoSingleton<GameControllerSecond>.Instance.allBuildings[i]);
				}
				// With no buildings the key is deleted rather than saved empty, so OnLoad returns
				// early next time.
				if (savedBuildings.Length != 0)
				{
					ES2.Save(savedBuildings, "BuildingSpecificData?tag=BuildingHolders");
				}
				else if (ES2.Exists("BuildingSpecificData?tag=BuildingHolders"))
				{
					ES2.Delete("BuildingSpecificData?tag=BuildingHolders");
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
		}

		/// <summary>
		/// Hides the interior of each room that has inside state and shows the rest. Then, if a
		/// room was loaded with the player inside, it places the player in that room and shows its
		/// interior.
		/// </summary>
		public void SetPlayerInsideState()
		{
			foreach (BuildingHolder building in MonoSingleton<GameControllerSecond>.Instance.allBuildings)
			{
				foreach (BuildingRoom room in building.Rooms)
				{
					room.CheckInsideState();
					if (room.HasInsideState)
					{
						room.SetActiveRoomInterior(false, null);
					}
					else
					{
						room.SetActiveRoomInterior(true, null);
					}
				}
			}
			if (!playerInsideRoom)
			{
				return;
			}
			// Uses the first piece that is not an airlock, and falls back to Pieces[0] when every
			// piece is an airlock.
			PieceParameters player = playerInsideRoom.Pieces[0];
			for (int i = 0; i < playerInsideRoom.Pieces.Count; i++)
			{
				if (!playerInsideRoom.Pieces[i].BuildingPiece.airlock)
				{
					player = playerInsideRoom.Pieces[i];
					break;
				}
			}
			playerInsideRoom.setPlayerInside(player);
			playerInsideRoom.SetActiveRoomInterior(true, null);
			MonoSingleton<PlayerDayCycle>.Instance.enableDustMask();
		}
	}
}
