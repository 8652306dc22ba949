/*
 * Two rock handling choices for coop, DESTROY (0) or NEXTSTAGE (1).
 */
namespace Evlemex.OccupyMars.MarsCoop
{
	public enum CoopRockManagment
	{
		DESTROY,
		NEXTSTAGE
	}
}
