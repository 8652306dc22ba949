/*
 * Internal texture resolution options from FullRes (0) to EighthRes (3).
 */
namespace Evlemex.OccupyMars.GameSettings.Quality
{
	internal enum TextureCompresion
	{
		FullRes,
		HalfRes,
		QuarterRes,
		EighthRes
	}
}
