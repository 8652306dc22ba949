/*
 * Tracks which building room the local player is in, together with its piece, and keeps a separate
 * room reference whose inside flag is written for saving. Entering a room without a helmet applies
 * suffocation damage of -10000 only if the oxygen dying check passes. Leaving through
 * SetPlayerOutside applies that damage whenever the helmet is off.
 */
using UnityEngine;
using System;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	[Serializable]
	public class ActualRoomController
	{
		BuildingRoom actualRoom;
		/// <summary>
		/// Only this room carries the inside-to-save flag set through this controller, because the
		/// setter clears the previous room before flagging the new one.
		/// </summary>
		BuildingRoom actualRoomToSave;
		PieceParameters actualRoomPiece;

		public PieceParameters ActualRoomPiece { get => actualRoomPiece; }

		public void SetActualRoom(BuildingRoom room, PieceParameters roomPiece)
		{
			// The room being left hides its interior objects before the reference is replaced.
			if (actualRoom != null)
			{
				actualRoom.ManageInteriorObjectOnTabletHide();
			}

			actualRoom = room;
			actualRoomPiece = roomPiece;
			
			SetActualRoomToSave(room);

			// Both conditions must hold, so a player without a helmet takes no damage when the
			// dying check fails.
			if (!GameControllerSecond.Instance.PlayerHasHelmet && PlayerOxygenUsage.Instance.CheckRemoveHelmetDyingConditions())
			{
				GameController.LocalPlayer.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-10000, null, Vector3.zero, Vector3.zero, 0), EntityEventHandler.DamageType.Suffocation);
			}
		}

		public void SetActualRoomToSave(BuildingRoom room)
		{
			if (actualRoomToSave)
			{
				actualRoomToSave.SetIsPlayerInsideToSave(false);
			}

			actualRoomToSave = room;

			if (actualRoomToSave)
			{
				actualRoomToSave.SetIsPlayerInsideToSave(true);
			}
		}

		protected void SetActualRoomNull()
		{
			if (actualRoom != null)
			{
				actualRoom.ManageInteriorObjectOnTabletHide();
			}

			actualRoom = null;
			actualRoomPiece = null;
			SetActualRoomToSave(null);

			// Unlike entering a room, leaving applies the damage without consulting the oxygen
			// check.
			if (!GameControllerSecond.Instance.PlayerHasHelmet)
			{
				GameController.LocalPlayer.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-10000, null, Vector3.zero, Vector3.zero, 0), EntityEventHandler.DamageType.Suffocation);
			}
		}

		public BuildingRoom GetActualRoom()
		{
			return actualRoom;
		}

		public BuildingRoom GetActualRoomToSave()
		{
			return actualRoomToSave;
		}

		public PieceParameters GetActualRoomPiece()
		{
			return actualRoomPiece;
		}

		public void SetPlayerOutside()
		{
			// The state becomes Outside before the room is cleared, and the displays refresh
			// afterwards with a pressure of 1.0.
			GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;

			if (GetActualRoom())
				GetActualRoom().setPlayerNotInside();

			SetActualRoomNull();
			GameControllerSecond.helmetGUI.OnChanged_Temperature();
			GameControllerSecond.damageGUI.canvasFadePlayerEffect.onChangedPressure(1.0f);
		}
	}
}
