/*
 * Power directions with None as the zero default, then Global and four relative directions.
 */
namespace Evlemex.OccupyMars.FuseManagement
{
	public enum PowerDirection
	{
		None,
		Global,
		Forward,
		Left,
		Right,
		Backward
	}
}
