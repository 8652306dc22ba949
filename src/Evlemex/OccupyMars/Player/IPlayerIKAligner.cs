/*
 * Declares argument-free Attach and Detach calls for a player IK aligner.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Player
{
	public interface IPlayerIKAligner
	{
		void Attach();

		void Detach();
	}
}
