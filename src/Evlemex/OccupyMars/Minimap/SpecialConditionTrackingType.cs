/*
 * Two special minimap tracking kinds: ROVER (0) and QUAD (1).
 */
namespace Evlemex.OccupyMars.Minimap
{
	public enum SpecialConditionTrackingType
	{
		ROVER,
		QUAD
	}
}
