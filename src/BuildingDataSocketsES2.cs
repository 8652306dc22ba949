using System;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.FuseManagement;
using UltimateSurvival.Building;
using UnityEngine;

/// <summary>
/// The save record of a building standing on its own: the common building record plus, per room
/// socket, the id of the building attached there and the index of that building's socket (-1 for
/// a free socket), and the contents of its internal and external fuse boxes.
/// </summary>
[Serializable]
public class BuildingDataSocketsES2 : BuildingDataES2
{
	public int[] attachedSockets = new int[0];
	public int[] indexOfSocket = new int[0];
	public FuseSaveES2 internalFuseBox;
	public FuseSaveES2 externalFuseBox;

	public BuildingDataSocketsES2()
	{
	}

	public BuildingDataSocketsES2(int id, Transform buildingTrans, Color buildingColor)
		: base(id, buildingTrans, buildingColor)
	{
	}

	public override void UpdateValues(int id, Transform buildingTrans, Color buildingColor)
	{
		base.UpdateValues(id, buildingTrans, buildingColor);

		PieceParameters pieceParameters = buildingTrans.GetComponent<PieceParameters>();
		if (pieceParameters == null)
		{
			attachedSockets = new int[0];
			indexOfSocket = new int[0];
			return;
		}

		var sockets = pieceParameters.RoomHandler.Sockets;
		attachedSockets = new int[sockets.Count];
		indexOfSocket = new int[sockets.Count];
		for (int i = 0; i < sockets.Count; i++)
		{
			attachedSockets[i] = -1;
			indexOfSocket[i] = -1;
			if (sockets[i] == null || sockets[i].attachedSocked.Count == 0 || sockets[i].attachedSocked[0] == null)
				continue;

			Socket other = sockets[i].attachedSocked[0];
			PieceParameters otherPiece = other.GetComponentInParent<PieceParameters>();
			if (otherPiece == null)
				continue;
			attachedSockets[i] = otherPiece.BuildingPiece.ID;
			indexOfSocket[i] = otherPiece.RoomHandler.Sockets.IndexOf(other);
		}

		if (pieceParameters.PieceParametersFuseBox != null && pieceParameters.PieceParametersFuseBox.FusePanel)
		{
			internalFuseBox = pieceParameters.PieceParametersFuseBox.FusePanel.SaveFuseBoxData();
		}
		if (pieceParameters.powerDevice && pieceParameters.powerDevice.inHub
			&& pieceParameters.powerDevice.inHub.plugs.Count > 0
			&& pieceParameters.powerDevice.inHub.plugs[0] is PowerPlugSocketWithFuse plugWithFuse)
		{
			externalFuseBox = plugWithFuse.FusePanel.SaveFuseBoxData();
		}
	}
}
