/*
 * Tip categories, with Information as the zero default and Mission last.
 */
namespace Evlemex.OccupyMars.UI.Tips
{
	public enum TipType
	{
		Information,
		Attention,
		Help,
		Mission
	}
}
