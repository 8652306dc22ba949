/*
 * Saveable data side of an event spot, plus the snapshot class used to store it. When a spot links
 * up, saved state from DataToSave is restored if there is any: the occupied flag, whether the
 * event ended, and which event was spawned. Otherwise the spot is added to MapEvents as free,
 * unless an event queued for the same tile claims it first. SpawnEvent places the chosen event
 * prefab as a child of the spot. The snapshot's Init copies occupancy, the ended flag and the
 * event ID back out for saving.
 */
using System.Linq;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    [System.Serializable]
    public class EventMapObjectNotMono : TerrainSpawnedObjectNotMono
    {
        protected EventMapObject eventMapObject;
        /// <summary>
        /// -1 means no event has been spawned here; it is stored as eventType in the snapshot,
        /// where -1 is read back with the same meaning.
        /// </summary>
        int eventID = -1;
        bool eventEnded = false;

        public EventMapObject EventMapObject	// Null return when the event from that position just have spawned
        {
            get
            {
                return eventMapObject;
            }
        }
        public bool EventEnded
        {
            get
            {
                return eventEnded;
            }
            set
            {
                eventEnded = value;
            }
        }

        public int EventID
        {
            get
            {
                return eventID;
            }
            set
            {
                eventID = value;
            }
        }

        public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            base.SetParametersFromLoad(fromES2);
            EventMapObjectNotMonoES2 eventMapObjectNotMonoES2 = fromES2 as EventMapObjectNotMonoES2;
            // The saved ID is put in place before the object is passed to SaveIDManager.GetID.
            ID = eventMapObjectNotMonoES2.ID;
            GameControllerSecond.Instance.SaveIDManager.GetID(this);
        }

        public override void UpdateValueOnDestroy()
        {

            // Skipped when no GameControllerSecond instance exists.
            if (GameControllerSecond.Instance)
            {
                GameControllerSecond.Instance.EventSpawnerManager.AddToSave(this);
            }
        }

        public override void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject)
        {
            // Only the first connection counts; later calls return here.
            if(eventMapObject != null) {	// Already have an reference
                return;
            }
            eventMapObject = terrainSpawnedObject as EventMapObject;
            // -1 means no saved entry, so control falls to the plain registration at the end.
            if (idInDataToSave != -1)
            {
                EventMapObjectNotMonoES2 eventData = GameControllerSecond.Instance.EventSpawnerManager.DataToSave[idInDataToSave];
                // A null slot is handled as if there were no saved state: the spot is listed again
                // unless a waiting event claims it.
                if (eventData == null)
                {
                    if (!CheckWaitingEvent())
                    {
                        GameControllerSecond.Instance.EventSpawnerManager.MapEvents.Add(eventMapObject);
                    }
                    return;
                }

                eventMapObject.IsOccupy = eventData.isOccupy;

                // An ended event leaves the spot out of MapEvents and spawns nothing.
                if (eventData.eventEnded)
                {
                    return;
                }

                // No event recorded: a free spot is listed again, and an occupied one stays
                // unlisted.
                if (eventData.eventType == -1)
                {
                    if (!eventMapObject.IsOccupy && !CheckWaitingEvent())
                    {
                        GameControllerSecond.Instance.EventSpawnerManager.MapEvents.Add(eventMapObject);
                    }
                    return;
                }

                // NeedUpdate is not set because this state has just been restored from the save.
                SpawnEvent(eventData.eventType, false);
                return;

            }
            
                if (!CheckWaitingEvent())
                {
                    GameControllerSecond.Instance.EventSpawnerManager.MapEvents.Add(eventMapObject);
                }
        }

        protected bool CheckWaitingEvent()        // Checks if this events should have spawned
        {
            // The first entry whose cord matches wins. It is removed right before returning, so
            // the index shift does no harm; for example, with a waiting list of [(3,5),(4,7)], a
            // spot at (4,7) spawns the second entry and leaves [(3,5)].
            for (int waitBy = 0; waitBy < GameControllerSecond.Instance.EventSpawnerManager.EventWaitingToSpawn.Count; waitBy++)
            {
                if (GameControllerSecond.Instance.EventSpawnerManager.EventWaitingToSpawn[waitBy].cord == eventMapObject.TileCord)
                {
                    SpawnEvent(GameControllerSecond.Instance.EventSpawnerManager.EventWaitingToSpawn[waitBy]);
                    GameControllerSecond.Instance.EventSpawnerManager.EventWaitingToSpawn.RemoveAt(waitBy);
                    return true;
                }
            }
            return false;
        }

        public void SpawnEvent(int idOfEvent, bool setNeedUpdate = true)
        {
            eventID = idOfEvent;
            // PossibleEvents is indexed by event ID, so the ID must be a valid index.
            Object.Instantiate(GameControllerSecond.Instance.EventSpawnerManager.PossibleEvents[eventID].mapEvent, eventMapObject.transform);
            if (setNeedUpdate)
            {
                NeedUpdate = true;
            }
        }

        public void SpawnEvent(EventWaitingToSpawnES2 eventData, bool setNeedUpdate = true)
        {
            eventID = eventData.eventType;
            TerrainSpawnedObjectNotMono TerrainSpawnedObjectOfEvent = GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(eventData.eventpawnedObjectID);
            // The saved data object of the already spawned event is moved to this spot's Cords
            // through the prefab's controller before the prefab is instantiated.
            GameControllerSecond.Instance.EventSpawnerManager.PossibleEvents[eventID].mapEvent.GetComponent<ISpawnedEvent>().GetController().MoveTerrainSpawnedObjectISpawned(TerrainSpawnedObjectOfEvent as ISpawnedEventNotMono, Cords);
            Object.Instantiate(GameControllerSecond.Instance.EventSpawnerManager.PossibleEvents[eventID].mapEvent, eventMapObject.transform);
            TerrainSpawnedObjectOfEvent.NeedUpdate = true;
            TerrainSpawnedObjectOfEvent.ResetDataAfterLoad = false;
            if (setNeedUpdate)
            {
                NeedUpdate = true;
            }
        }
		
        public override bool HasTerrainSpawnedObjectRefference()
        {
            return eventMapObject != null;
        }

    }

    public class EventMapObjectNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {
        public bool isOccupy;
        public bool eventEnded;
        public int eventType = -1;

        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);
            EventMapObjectNotMono eventMapObjectNotMono = terrainSpawnedObjectNotMono as EventMapObjectNotMono;
            // When no spot is linked, isOccupy keeps its default of false.
            if (eventMapObjectNotMono.EventMapObject)
            {
                isOccupy = eventMapObjectNotMono.EventMapObject.IsOccupy;
            }
            eventEnded = eventMapObjectNotMono.EventEnded;
            eventType = eventMapObjectNotMono.EventID;
            return this;
        }
    }

}
