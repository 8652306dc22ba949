/*
 * Lets a sandstorm event report whether it can be spawned.
 */
namespace Evlemex.OccupyMars.QuestEventSystem.Sandstorm
{
	public interface IConditionEvent
	{
		bool CanBeSpawned();
    }
}
