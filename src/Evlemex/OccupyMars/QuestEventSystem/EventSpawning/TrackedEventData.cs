/*
 * Serializable record for one tracked event: its id, and whether it is followed, has ended and is
 * new. The parameterless constructor leaves every field at false or 0.
 */
using System;

namespace Evlemex.OccupyMars.QuestEventSystem.EventSpawning {
    [Serializable]
    public class TrackedEventData
    {
        public bool Follow;
        public int eventID;
        public bool isEnded;
        public bool isNew;

        public TrackedEventData()
        {
            
        }
        public TrackedEventData(bool follow, int eventID, bool isEnded, bool isNew)
        {
            Follow = follow;
            this.eventID = eventID;
            this.isEnded = isEnded;
            this.isNew = isNew;
        }
    }
}
