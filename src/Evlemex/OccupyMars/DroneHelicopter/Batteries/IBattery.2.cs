namespace Evlemex.OccupyMars.DroneHelicopter.Batteries
{
	public interface IBattery
	{
		bool IsRechargeable { get; set; }

		bool IsConsumable { get; set; }

		float Percentage { get; }

		float Amount { get; }

		void Charge(float amount);

		/// <summary>
		/// Consume returns a bool but Charge returns nothing, so check the result before relying on
		/// the consume.
		/// </summary>
		bool Consume(float amount);
	}
}
