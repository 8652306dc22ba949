/*
 * Declares what a drag-built object exposes: its sockets and transform, callbacks when a socket
 * gets a part built or removed, a part removal attempt, and forcing a player's interaction to end.
 */
using UnityEngine;
using UltimateSurvival.Building;
using UltimateSurvival;

namespace Evlemex.OccupyMars.DragBuilder
{
	public interface IDragBuilder
	{
		DragBuilderSocket[] GetSockets();

		Transform GetTransform();

		void OnSocketBuild(Socket sock,
			DragBuilderPart DBP,
			Socket.PieceOffset pieceOffset);

		void OnSocketRemove(Socket sock,
			DragBuilderPart DBP);

		void TryToRemovePart();

		void ForceOnInteractEnd(PlayerEventHandler player);
	}
}
