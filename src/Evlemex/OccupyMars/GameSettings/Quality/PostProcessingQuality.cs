/*
 * Internal post-processing quality levels: Low (0), Normal (1), Fantastic (2).
 */
namespace Evlemex.OccupyMars.GameSettings.Quality
{
	internal enum PostProcessingQuality
	{
		Low,
		Normal,
		Fantastic
	}
}
