/*
 * Ways a quest can be completed, with Another as the zero default.
 */
namespace Evlemex.QuestSystem
{
	public enum WayOfCompletion
	{
		Another,
		PlayerNear,
		ItemPickup,
		Build,
		Repair,
		Cook,
		Discover,
		Supply,
		CompleteMission,
		Eat,
		GrowPlant
	}
}
