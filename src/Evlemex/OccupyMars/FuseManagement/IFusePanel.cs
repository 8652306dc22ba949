/*
 * Exposes a FusePanel and an action that switches the fuse with a given id.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.FuseManagement
{
	public interface IFusePanel
	{
		FusePanel FusePanel { get; }

		void SwitchFuseAction(int fuseId);
	}
}
