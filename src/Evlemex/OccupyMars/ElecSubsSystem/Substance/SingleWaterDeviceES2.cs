/*
 * Copies a water device's day and night hourly rates, current store and substance type into plain
 * fields.
 */
namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
	public class SingleWaterDeviceES2 : BaseSingleDeviceES2
	{
		public SingleWaterDeviceES2()
		{
		}

		public SingleWaterDeviceES2(SingleWaterDevice device) : base(device.valuePerHour, device.valuePerHourNight)
		{
			this.storeValue = device.getActualStore();
			// Keeps the substance enum as its integer value.
			this.substance = (int)device.substanceType;
		}

		public float storeValue;

		public int substance;
	}
}
