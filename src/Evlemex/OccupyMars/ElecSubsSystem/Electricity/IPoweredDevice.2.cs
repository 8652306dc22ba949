using Evlemex.OccupyMars.Core.Saver;
using System;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
	public interface IPoweredDevice
	{
		DevicePowerUsageController PowerUsageController { get; }

		bool IsActivated { get; }

		event Action OnDeviceActivated;

		event Action OnDeviceDeactivated;

		/// <summary>
		/// One method with a bool covers both turning the device on and turning it off.
		/// </summary>
		void Activate(bool activate);
	}
}
