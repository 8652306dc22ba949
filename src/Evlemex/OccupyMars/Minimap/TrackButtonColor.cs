/*
 * Track button colours, with NONE as the zero default before YELLOW, RED and GREEN.
 */
namespace Evlemex.OccupyMars.Minimap
{
	public enum TrackButtonColor
	{
		NONE,
		YELLOW,
		RED,
		GREEN
	}
}
