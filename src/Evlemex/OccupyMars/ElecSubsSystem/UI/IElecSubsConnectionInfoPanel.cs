/*
 * Supplies input sprites, output sprites and input device names as lists for a connection info
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.UI
{
	public interface IElecSubsConnectionInfoPanel
	{
		List<Sprite> InputSprites { get; }

		List<Sprite> OutputSprites { get; }

		List<string> InDeviceNames { get; }
	}
}
