/*
 * Tip info kinds, INTRO (0) through TRACKWATERSPOT (3).
 */
namespace Evlemex.UI.Tips
{
	public enum TipInfoType
	{
		INTRO,
		ROVER,
		WATERDETECTOR,
		TRACKWATERSPOT
	}
}
