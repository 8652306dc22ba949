/*
 * Spawn distance conditions. Since None comes last, default(SpawnDistance) is Close, not None.
 */
namespace Evlemex.OccupyMars.QuestEventSystem
{
	public enum SpawnDistance
	{
        Close,
        UnloadedTile,
        None
    }
}
