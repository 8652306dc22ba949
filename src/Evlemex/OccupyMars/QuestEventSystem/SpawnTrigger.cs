/*
 * Spawn triggers. None is 2, so default(SpawnTrigger) is Distance, not None.
 */
namespace Evlemex.OccupyMars.QuestEventSystem
{
	public enum SpawnTrigger
	{
        Distance, 
        Time,
        None
    }
}
