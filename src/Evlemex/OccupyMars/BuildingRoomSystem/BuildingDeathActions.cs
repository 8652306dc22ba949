/*
 * Collects callbacks to run when a building dies. Init must run first to create the slots that
 * owners overwrite by index. OnDeath runs the room handler first, then the room slots, then the
 * electrical slots, and the holder last, skipping empty entries.
 */
using System.Collections.Generic;
using System;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingDeathActions
	{
		Action roomHandlerDeathAction;
		Action buildingHolderDeathAction;
		List<Action> buildingRoomDeathAction = new List<Action>();
		List<Action> elecSubSectionDeathAction = new List<Action>();

		public Action RoomHandlerDeathAction { get => roomHandlerDeathAction; set => roomHandlerDeathAction = value; }
		public Action BuildingHolderDeathAction { get => buildingHolderDeathAction; set => buildingHolderDeathAction = value; }
		public List<Action> BuildingRoomDeathAction { get => buildingRoomDeathAction; }
		public List<Action> ElecSubSectionDeathAction { get => elecSubSectionDeathAction; }

		public void Init(PieceParameters piece)
		{
			// An airlock piece gets 2 room slots and 3 electrical slots, and any other piece gets
			// 1 room slot and 3 electrical slots. Calling Init again appends more nulls.
			BuildingRoomDeathAction.Add(null);

			if (piece.BuildingPiece.airlock)
			{
				BuildingRoomDeathAction.Add(null);
			}

			ElecSubSectionDeathAction.Add(null);
			ElecSubSectionDeathAction.Add(null);
			ElecSubSectionDeathAction.Add(null);
		}

		public void OnDeath()
		{
			if (roomHandlerDeathAction != null)
			{
				roomHandlerDeathAction();
			}

			for (int i = 0; i < buildingRoomDeathAction.Count; i++)
			{
				if (buildingRoomDeathAction[i] != null)
				{
					buildingRoomDeathAction[i]();
				}
			}

			for (int i = 0; i < elecSubSectionDeathAction.Count; i++)
			{
				if (elecSubSectionDeathAction[i] != null)
				{
					elecSubSectionDeathAction[i]();
				}
			}

			if (buildingHolderDeathAction != null)
			{
				buildingHolderDeathAction();
			}
		}

		/// <summary>
		/// Index 1 exists only after Init on an airlock piece; otherwise this throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void SwapBuildingRoomDeathAction()
		{
			Action action = BuildingRoomDeathAction[0];
			BuildingRoomDeathAction[0] = BuildingRoomDeathAction[1];
			BuildingRoomDeathAction[1] = action;
		}
	}
}
