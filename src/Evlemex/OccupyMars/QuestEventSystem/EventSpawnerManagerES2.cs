/*
 * Snapshot of EventSpawnerManager's runtime state as arrays for saving: the waiting queue, each
 * PossibleEvents entry's currentTimer by list index, and the tracked event data. The arrays hold
 * the same object references as the manager's lists, and Load reads them back in the same order.
 */
using Evlemex.OccupyMars.QuestEventSystem.EventSpawning;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class EventSpawnerManagerES2
    {
        public EventWaitingToSpawnES2[] eventWaitingToSpawn;
        public int[] timers;
        public TrackedEventData[] trackedEventData;

        public EventSpawnerManagerES2()
        {

        }

        public EventSpawnerManagerES2(EventSpawnerManager manager)
        {
            this.eventWaitingToSpawn = new EventWaitingToSpawnES2[manager.EventWaitingToSpawn.Count];
            timers = new int[manager.PossibleEvents.Count];
            this.trackedEventData = new TrackedEventData[manager.TrackedEvents.Count];

            for (int i = 0; i < manager.EventWaitingToSpawn.Count; i++)
            {
                this.eventWaitingToSpawn[i] = manager.EventWaitingToSpawn[i];
            }

            for (int i = 0; i < manager.PossibleEvents.Count; i++)
            {
                timers[i] = manager.PossibleEvents[i].currentTimer;
            }

            for (int i = 0; i < manager.TrackedEvents.Count; i++)
            {
                this.trackedEventData[i] = manager.TrackedEvents[i];
            }
        }
    }
}
