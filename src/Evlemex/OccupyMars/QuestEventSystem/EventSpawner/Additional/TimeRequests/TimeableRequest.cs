/*
 * Abstract asset whose subclasses must handle the one, three and six hour points before a spawn.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.EventSpawner.Additional.TimeRequests
{
    public abstract class TimeableRequest : ScriptableObject
    {
        public abstract void OnOneHourBeforeSpawn();
        public abstract void OnThreeHoursBeforeSpawn();
        public abstract void OnSixHoursBeforeSpawn();
    }
}
