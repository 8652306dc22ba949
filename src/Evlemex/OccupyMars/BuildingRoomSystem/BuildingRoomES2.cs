/*
 * Holds a save-ready snapshot of one room: for each piece, its building ID and the position of its
 * power, water and oxygen section in the owning holder's section lists, plus the room's pressure,
 * temperature and player-inside flag. The parameterless constructor leaves every array null.
 */
using System;
using UltimateSurvival.Building;
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingRoomSystem
{
	public class BuildingRoomES2
	{
		public int[] buildingID;

		public int[] piecePowerSectionID;

		public int[] pieceWaterSectionID;

		public int[] pieceOxygenSectionID;

		public float pressure;

		public bool isPlayerInside;

		public float temperature;

		public BuildingRoomES2()
		{
		}

		public BuildingRoomES2(BuildingRoom room, BuildingHolder buildingHolder)
		{
			buildingID = new int[room.Pieces.Count];
			piecePowerSectionID = new int[room.Pieces.Count];
			pieceWaterSectionID = new int[room.Pieces.Count];
			pieceOxygenSectionID = new int[room.Pieces.Count];
			pressure = room.getPressure();
			temperature = room.getTemperature();
			isPlayerInside = room.GetIsPlayerInsideToSave();
			for (int i = 0; i < room.Pieces.Count; i++)
			{
				buildingID[i] = room.Pieces[i].BuildingPiece.ID;
				// IndexOf gives -1 when the piece's section is not in the holder's list, and the
				// loader then puts the piece in section 0.
				piecePowerSectionID[i] = buildingHolder.PowerSections.IndexOf(room.Pieces[i].PowerSection);
				pieceWaterSectionID[i] = buildingHolder.WaterSections.IndexOf(room.Pieces[i].WaterSection);
				pieceOxygenSectionID[i] = buildingHolder.OxygenSections.IndexOf(room.Pieces[i].OxygenSection);
			}
		}
	}
}
