/*
 * Returns the ISpawnedEventController linked to a spawned event.
 */
namespace Evlemex.OccupyMars.QuestEventSystem
{
	public interface ISpawnedEvent
	{
		ISpawnedEventController GetController();
    }
}
