/*
 * Exposes electricity used and generated per hour as read-only floats, with separate day and night
 * values.
 */
using UnityEngine;
using Evlemex.OccupyMars.Core;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
	public interface IPowerInfo
	{
		float ElectricityUsedPerHourDay { get; }

		float ElectricityGeneratedPerHourDay { get; }

		float ElectricityUsedPerHourNight { get; }

		float ElectricityGeneratedPerHourNight { get; }
	}
}
