namespace Evlemex.OccupyMars.Radiation
{
	/// <summary>
	/// The kinds of radiation exposure and protection. Exposure of a kind is cancelled by
	/// protection of the same kind, then by general (BLOCKED_BY_ALL) protection. NO gets no
	/// protection entry.
	/// </summary>
	public enum RadiationDamage
	{
		NO,
		BLOCKED_BY_ALL,
		BLOCKED_BY_SUIT,
		BLOCKED_BY_INSIDE_STATE
	}
}
