namespace Evlemex.OccupyMars.DroneHelicopter.Boards
{
	/// <summary>
	/// Both members are read-only, so the implementer keeps Condition and Usable.
	/// </summary>
	public interface IBoard
	{
		float Condition { get; }

		bool Usable { get; }
	}
}
