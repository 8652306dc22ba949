/*
 * Supplies a header, a description and a target GameObject for a spawned event.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
	public interface ISpawnedEventNotMono
	{
		string GetHeader();
		string GetDescription();
        GameObject GetTarget();
    }
}
