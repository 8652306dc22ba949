/*
 * Internal shadow options from Disabled (0) through HardShadows (1) to HardAndSoftShadows (2).
 */
namespace Evlemex.OccupyMars.GameSettings.Quality
{
	internal enum Shadows
	{
		Disabled,
		HardShadows,
		HardAndSoftShadows
	}
}
