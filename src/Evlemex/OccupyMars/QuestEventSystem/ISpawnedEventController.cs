/*
 * Declares AddCustomNotMono for a Vector2 tile, which returns an int, and moving an
 * ISpawnedEventNotMono to new StandardCords coordinates.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
	public interface ISpawnedEventController
	{
		int AddCustomNotMono(Vector2 tile);

		void MoveTerrainSpawnedObjectISpawned(ISpawnedEventNotMono notMono, global::StandardCords.Cords newCords);
    }
}
