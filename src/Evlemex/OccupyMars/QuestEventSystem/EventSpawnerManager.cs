/*
 * Schedules and places random map events. One EventTimer per PossibleEvents entry runs a coroutine
 * that counts that entry's currentTimer down. When the timer goes negative, the event is either
 * spawned on a random free EventMapObject drawn from MapEvents or, if it is not a close event,
 * queued on a distant terrain tile. Spawned events can be kept in trackedEvents, whose Follow flag
 * decides whether a mission target indicator points at them. Save and Load persist the waiting
 * queue, the per-event timers and the tracked data under one key, while the base controller stores
 * the map objects through AddToSave. Init must run to start the timers, and Deinit stops them.
 */
using Evlemex.DevConsole;
using Evlemex.DevConsole.Interfaces;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.QuestEventSystem.EventSpawning;
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;
using Evlemex.OccupyMars.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    [System.Serializable]
    [Cheatable(true)]
    public class EventSpawnerManager : TerrainSpawnedObjectController<EventMapObject, EventMapObjectNotMono, EventMapObjectNotMonoES2>
    {

        /// <summary>
        /// Separate serialized event whose timer IncreaseSandstormSpawnEventTime pushes back.
        /// </summary>
        [SerializeField]
        private EventData SandStormData;
        /// <summary>
        /// Pool of spots for close events; each spawn attempt removes the drawn spot from this
        /// list, whether or not the event is placed on it.
        /// </summary>
        public List<EventMapObject> MapEvents;
        /// <summary>
        /// The list index becomes each entry's eventID and is also the position used to save and
        /// restore its timer, so reordering changes which saved timer an entry gets.
        /// </summary>
        public List<EventData> PossibleEvents;
        /// <summary>
        /// While true, the timer coroutines stop counting down, so events only advance through
        /// DecreaseTime, SetEventsTimer or the CreateEvent* calls.
        /// </summary>
        public bool UseButton;
        public List<EventWaitingToSpawnES2> EventWaitingToSpawn => eventWaitingToSpawn;

        private List<TrackedEventData> trackedEvents = new List<TrackedEventData>();

        public List<TrackedEventData> TrackedEvents => trackedEvents;

        private Dictionary<TerrainSpawnedObject, string> spawnedEvents = new Dictionary<TerrainSpawnedObject, string>();
        private List<EventWaitingToSpawnES2> eventWaitingToSpawn = new List<EventWaitingToSpawnES2>();

        private List<EventTimer> timers = new List<EventTimer>();

        /// <summary>
        /// Reused by TileRandomization, which clears both caches before each use.
        /// </summary>
        private List<Vector2> possibleCordsCache = new List<Vector2>();
        private List<Vector2> notPossibleCordsCache = new List<Vector2>();

        private List<int> currentEventsTimers;

        private const int ADDITIONAL_EVENT_SPAWN_TIME = 1000;

        public EventSpawnerManager()
        {
            // Saves older than version 41 stored the map objects under the older key, so loading
            // reads from there while saving always uses the newer key; a SaveVersion that is not
            // an int also selects the newer key.
            saveIDForLoad = DataManager.Instance.SaveFileManager.SaveVersion is int version && version < 41 ? "EnviroData?tag=EventSpawnerObjectList" : "TerrainObjectData?tag=EventSpawnerObjectList";
            saveID = "TerrainObjectData?tag=EventSpawnerObjectList";
        }

        public override void Load()
        {
            // Without a saved manager entry the lists stay as they are and the timers keep their
            // current values.
            if (ES2.Exists("GameData?tag=EventSpawnerManager"))
            {
                EventSpawnerManagerES2 data = ES2.Load<EventSpawnerManagerES2>("GameData?tag=EventSpawnerManager");

                for (int i = 0; i < data.eventWaitingToSpawn.Length; i++)
                {
                    EventWaitingToSpawn.Add(data.eventWaitingToSpawn[i]);
                }

                // Timers are matched by position in PossibleEvents, so the saved array must be no
                // longer than the current list.
                for (int i = 0; i < data.timers.Length; i++)
                {
                    PossibleEvents[i].currentTimer = data.timers[i];
                }

                for (int i = 0; i < data.trackedEventData.Length; i++)
                {
                    trackedEvents.Add(data.trackedEventData[i]);
                }
            }

            base.Load();

            // AddTrackedTargets unsubscribes itself, so the indicators are restored once, on the
            // next start-button click after loading.
            DataManager.OnStartButtonClick += AddTrackedTargets;
        }

        public override void Save()
        {
            ES2.Save(new EventSpawnerManagerES2(this), "GameData?tag=EventSpawnerManager");
            base.Save();
        }

        /// <summary>
        /// IdInDataToSave of -1 means the object has no slot in dataToSave yet. Objects flagged
        /// ResetDataAfterLoad are only remembered in a cache and get no slot. Other objects get a
        /// slot once they carry an event or their map object is occupied; until then they stay at
        /// -1 and are checked again on the next call. An object that already has a slot is
        /// rewritten in place only when NeedUpdate is set.
        /// </summary>
        public override void AddToSave(EventMapObjectNotMono objectTypeNotMono)
        {
            if (objectTypeNotMono.IdInDataToSave == -1)
            {
                if (objectTypeNotMono.ResetDataAfterLoad)
                {
                    if (!this.notMonosWithResetAfterLoadCache.Contains(objectTypeNotMono))
                    {
                        this.notMonosWithResetAfterLoadCache.Add(objectTypeNotMono);
                    }

                    return;
                }

                if (objectTypeNotMono.EventID != -1 || (objectTypeNotMono.EventMapObject && objectTypeNotMono.EventMapObject.IsOccupy))
                {
                    this.dataToSave.Add(new EventMapObjectNotMonoES2().Init(objectTypeNotMono) as EventMapObjectNotMonoES2);
                    // Records the slot index so that later updates overwrite this entry instead of
                    // appending a new one.
                    objectTypeNotMono.IdInDataToSave = this.dataToSave.Count - 1;
                    objectTypeNotMono.NeedUpdate = false;
                }
            }
            else if (objectTypeNotMono.NeedUpdate)
            {
                this.dataToSave[objectTypeNotMono.IdInDataToSave] = new EventMapObjectNotMonoES2().Init(objectTypeNotMono) as EventMapObjectNotMonoES2;
                objectTypeNotMono.NeedUpdate = false;
            }
        }

        public void Init()
        { 
            InitSpawners();
        }

        public void Deinit()
        {
            for (int i = 0; i < this.timers.Count; i++)
            {
                this.timers[i].Deinit();
            }
        }

        protected void InitSpawners()
        {
            CreateEventsTimer();
        }

        private void CreateEventsTimer()
        {
            foreach (EventData desiredData in PossibleEvents)
            {
                // IndexOf returns the first match, so eventID equals the list position only as
                // long as no EventData appears twice in the list.
                desiredData.eventID = PossibleEvents.IndexOf(desiredData);
                // Constructing the timer starts its coroutine at once; see EventTimer.
                timers.Add(new EventTimer(desiredData, this));
            }
        }

        public void SetupFreeplayEventTimers()
        { 
            // This only has an effect once the timers exist. Each timer coroutine assigns a random
            // value when it is created, which would replace these values. Indices 0 to 2 are the
            // entries spawned by CreateEventSandstorm, CreateEventMeteor and CreateEventProbe.
            PossibleEvents[2].currentTimer = 900;
            PossibleEvents[1].currentTimer = 2400;
            PossibleEvents[0].currentTimer = 18000;
        }

        /// <summary>
        /// Each attempt sets the weather again before trying the next drawn spot; with MapEvents
        /// empty, nothing happens at all.
        /// </summary>
        public void CreateEventSandstorm()
        {
            bool isAlreadyInvoked = false;

            while (!isAlreadyInvoked && MapEvents.Count != 0)
            {
                Evlemex.OccupyMars.Core.WeatherEventSystem.Instance.WeatherEventInvoker.SetNewEvent(WeatherType.SAND_STORM, 0, 1);
                Evlemex.OccupyMars.Core.WeatherEventSystem.Instance.WeatherEventInvoker.UpdateHour(WeatherType.SAND_STORM);
              
                isAlreadyInvoked = SpawnEvent(GetEventMapObject(), PossibleEvents[0]);
            }
        }

        /// <summary>
        /// Same draw-until-placed loop as CreateEventSandstorm, without the weather change.
        /// </summary>
        public void CreateEventMeteor()
        {
            bool isAlreadyInvoked = false;

            while (!isAlreadyInvoked && MapEvents.Count != 0)
            {
                isAlreadyInvoked = SpawnEvent(GetEventMapObject(), PossibleEvents[1]);
            }
        }
        public void CreateEventProbe()
        {
            bool isAlreadyInvoked = false;

            while (!isAlreadyInvoked && MapEvents.Count != 0)
            {
                isAlreadyInvoked = SpawnEvent(GetEventMapObject(), PossibleEvents[2]);
            }
        }

        /// <summary>
        /// Sets every event's countdown to the same value; the coroutine still re-randomizes it
        /// once that event fires.
        /// </summary>
        public void SetEventsTimer(int time)
        { 
            foreach(var desiredData in PossibleEvents)
            {
                desiredData.currentTimer = time;
            }
        }

        /// <summary>
        /// Needs at least four entries in PossibleEvents.
        /// </summary>
        public void CreateEventSupplyDrop() 
        {
            bool isAlreadyInvoked = false;

            while (!isAlreadyInvoked && MapEvents.Count != 0)
            {
                isAlreadyInvoked = SpawnEvent(GetEventMapObject(), PossibleEvents[3]);
            }
        }

        public void ChangeToAutoEvent(bool value) 
        {
            this.UseButton = value;
        }

        /// <summary>
        /// Tries every possible event once, using one drawn spot each and ignoring whether that
        /// spot was occupied. MapEvents must hold at least as many spots as PossibleEvents has
        /// entries, because nothing here checks for an empty list.
        /// </summary>
        public void CreateEvent()
        {
            foreach (EventData desiredData in this.PossibleEvents)
            {
                desiredData.eventID = PossibleEvents.IndexOf(desiredData);
                this.SpawnEvent(GetEventMapObject(), desiredData);
            }
        }

        private EventMapObject GetEventMapObject()
        {
            // Random.Range with ints excludes the upper bound, so the index runs from 0 to
            // Count-1; an empty list has no valid index.
            EventMapObject eventMapObject = MapEvents[UnityEngine.Random.Range(0, MapEvents.Count)];
            MapEvents.Remove(eventMapObject);
            return eventMapObject;
        }

        /// <summary>
        /// Returns true when the caller should stop drawing spots: either the event's
        /// IConditionEvent refuses to spawn or the event was placed. Returns false only when the
        /// spot is occupied for this event, so the calling loops draw another spot.
        /// </summary>
        private bool SpawnEvent(EventMapObject mapObj, EventData edata)
        {
            if (edata.mapEvent.TryGetComponent(out IConditionEvent spawner))
            {
                if (!spawner.CanBeSpawned())
                    return true;
            }

            if (mapObj.CheckIsOccupy(edata))
                return false;

            Debug.LogError("EventSpawned " + edata.name);
            mapObj.EventMapObjectNotMono.SpawnEvent(edata.eventID, true);
            GameControllerSecond.Instance.PipboyGUI.questLog.TabGroup.AddNotification(1);
            NewQuestMessageController.instance.InitEventMessage();

            // A successful spawn delays every pending event by 500. In the timer coroutine, the
            // spawned event's own timer is re-randomized right afterwards anyway.
            foreach (EventData desiredData in this.PossibleEvents)
            {
                desiredData.currentTimer += 500;
            }

            return true;
        }

        /// <summary>
        /// Handles events that are not close. The event is registered with its controller for a
        /// tile chosen by TileRandomization and tracked without Follow. It is then queued in
        /// EventWaitingToSpawn with its tile, its eventID and the returned ID, so the queue is
        /// saved with the game.
        /// </summary>
        private void WaitForUnloadedTile(EventData edata)
        {
            this.TileRandomization(edata);
            int id = edata.mapEvent.GetComponent<ISpawnedEvent>().GetController().AddCustomNotMono(edata.Tile);
            AddTrackedEventData(new TrackedEventData(false, id, false, false));
            this.EventWaitingToSpawn.Add(new EventWaitingToSpawnES2(edata.Tile, edata.eventID, id));
        }

        /// <summary>
        /// Offsets the player's position by the tile difference times 1000 on x and z. For example,
        /// current tile (5,5) and tile (7,4) give the player position plus (2000, 0, -1000).
        /// </summary>
        public Vector3 GetTilePosition(Vector2 tile)
        {
            Den.Tools.Coord currentCoord = GameControllerSecond.Instance.MapMagicObject.tiles.GetCurrentCord();
            Vector2 currentCoordVector = new Vector2(currentCoord.x, currentCoord.z);
            return GameController.LocalPlayer.transform.position + new Vector3(tile.x - currentCoordVector.x, 0, tile.y - currentCoordVector.y) * 1000;
        }

        /// <summary>
        /// Picks a tile 2 or 3 steps from the current one: the 7x7 block of offsets from -3 to 3,
        /// minus the inner 3x3 block, leaves 40 candidates. For example, current tile (10,4) with
        /// offset (-3,2) gives (7,6).
        /// </summary>
        private void TileRandomization(EventData dataE)
        {
            this.possibleCordsCache.Clear();
            this.notPossibleCordsCache.Clear();
            Den.Tools.Coord currentCoord = GameControllerSecond.Instance.MapMagicObject.tiles.GetCurrentCord();
            Vector2 currentCoordVector = new Vector2(currentCoord.x, currentCoord.z);
            int notPossibleCords = 1;
            int possibleCords = 3;

            // Add all not possible tiles
            for (int i = -notPossibleCords; i < notPossibleCords + 1; i++)
            {
                for (int j = -notPossibleCords; j < notPossibleCords + 1; j++)
                {
                    this.notPossibleCordsCache.Add(new Vector2(i, j));
                }
            }

            // Add all possible tiles
            for (int i = -possibleCords; i < possibleCords + 1; i++)
            {
                for (int j = -possibleCords; j < possibleCords + 1; j++)
                {
                    this.possibleCordsCache.Add(new Vector2(i, j));
                }
            }

            // This loop removes impossible tiles
            foreach (Vector2 notPossibleCoord in this.notPossibleCordsCache)
            {
                // The offsets are whole numbers, so Vector2 equality finds each inner offset
                // exactly.
                this.possibleCordsCache.Remove(notPossibleCoord);
            }

            dataE.Tile = currentCoordVector + this.possibleCordsCache[UnityEngine.Random.Range(0, this.possibleCordsCache.Count)];
        }

        /// <summary>
        /// Matches by eventID, not by reference, so a different TrackedEventData with the same ID
        /// counts as present.
        /// </summary>
        public int IndexOfTrackedEventData(TrackedEventData trackedEventData)
        {
            for (int i = 0; i < this.trackedEvents.Count; i++)
            {
                if (this.trackedEvents[i].eventID == trackedEventData.eventID)
                {
                    return i;
                }
            }

            return -1;
        }

        public (bool, TrackedEventData) ContainsEventData(int eventId) 
        {
            foreach (var key in this.trackedEvents)
            {
                if (key.eventID == eventId)
                {
                    return (true, key);
                }
            }

            return (false, null);
        }

        /// <summary>
        /// An entry with an unseen eventID is appended. For a known ID the stored entry is kept
        /// unchanged. Instead, if the object still exists and the passed data has Follow set, its
        /// fake target indicator is replaced by a Mission target on the real one.
        /// </summary>
        public void AddTrackedEventData(TrackedEventData trackedEventData)
        {
            if (IndexOfTrackedEventData(trackedEventData) == -1)
            {
                this.trackedEvents.Add(trackedEventData);
            }
            else
            {
                TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono = GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(trackedEventData.eventID);

                if (terrainSpawnedObjectNotMono == null)
                {
                    return;
                }

                if (trackedEventData.Follow)
                { 
                    var terrainEvent = terrainSpawnedObjectNotMono as ISpawnedEventNotMono;
                    TargetManager.RemoveTransformTarget(terrainSpawnedObjectNotMono.GetFakeTarget().transform);
                    TargetManager.Instance.AddNewTransformTarget(terrainEvent.GetTarget().transform, TargetType.Mission);
                }
            }
        }

        public void IncreaseSandstormSpawnEventTime()
        {
            SandStormData.currentTimer += ADDITIONAL_EVENT_SPAWN_TIME;
        }

        /// <summary>
        /// Replaces the entry with the same eventID; with orAdd set, an unknown ID is appended
        /// instead of ignored.
        /// </summary>
        public void ModifyTrackedEventData(TrackedEventData trackedEventData, bool orAdd = false)
        {
            int index = IndexOfTrackedEventData(trackedEventData);

            if (index == -1)
            {
                if (orAdd)
                {
                    this.trackedEvents.Add(trackedEventData);
                }
                return;
            }

            this.trackedEvents[index] = trackedEventData;
        }

        public void RemoveTrackedEventData(TrackedEventData trackedEventData) => this.trackedEvents.Remove(trackedEventData);

        /// <summary>
        /// Expects the ID to resolve to an object implementing ISpawnedEventNotMono.
        /// </summary>
        public void RemoveTrackedEventDataTargetIndicator(TrackedEventData trackedEventData)
        {
            var terrainEvent = (GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(trackedEventData.eventID) as ISpawnedEventNotMono);
            TargetManager.RemoveTransformTarget(terrainEvent.GetTarget().transform);
        }

        /// <summary>
        /// Unsubscribes first, then adds a Mission target for every followed entry whose object can
        /// still be found, skipping IDs that no longer resolve.
        /// </summary>
        private void AddTrackedTargets()
        {
            DataManager.OnStartButtonClick -= AddTrackedTargets;

            for (int i = 0; i < trackedEvents.Count; i++)
            {
                TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono = GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(trackedEvents[i].eventID);

                if (terrainSpawnedObjectNotMono == null)
                {
                    continue;
                }

                if (trackedEvents[i].Follow)
                {
                    var terrainEvent = (terrainSpawnedObjectNotMono as ISpawnedEventNotMono);
                    TargetManager.Instance.AddNewTransformTarget(terrainEvent.GetTarget().transform, TargetType.Mission);
                }
            }
        }

        /// <summary>
        /// Rewrites one old ID to its new value in both the tracked list and the waiting queue.
        /// </summary>
        public void FixBrokenIDFromSaveVersion42(int oldID, int newId)
        {
            for (int i = 0; i < trackedEvents.Count; i++)
            {
                if (trackedEvents[i].eventID == oldID)
                    trackedEvents[i].eventID = newId;
            }

            for (int i = 0; i < eventWaitingToSpawn.Count; i++)
            {
                if (eventWaitingToSpawn[i].eventpawnedObjectID == oldID) 
                    eventWaitingToSpawn[i].eventpawnedObjectID = newId;
            }
        }

        /// <summary>
        /// Drops entries whose IDs resolve to nothing. Run it after all
        /// FixBrokenIDFromSaveVersion42 remaps, or entries still holding an unresolved old ID are
        /// removed. The i-- keeps the element shifted into the removed slot from being skipped.
        /// </summary>
        public void FinalFixBrokenIDFromSaveVersion42()
        {
            for (int i = 0; i < trackedEvents.Count; i++)
            {
                if (GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(trackedEvents[i].eventID) == null)
                {
                    trackedEvents.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < eventWaitingToSpawn.Count; i++)
            {
                if (GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(eventWaitingToSpawn[i].eventpawnedObjectID) == null)
                {
                    eventWaitingToSpawn.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Advances every timer by the same amount at once, outside the coroutine's 5-second tick.
        /// </summary>
        public void DecreaseTime(int time)
        {
            foreach (var timer in timers)
            {
                timer.DecreaseTime(time);
            }
        }

        /// <summary>
        /// Drives one EventData's countdown. The coroutine runs on DataManager.Instance because
        /// this class is not a MonoBehaviour. It shares edata by reference, so changes to
        /// currentTimer made elsewhere take effect on the next tick.
        /// </summary>
        [System.Serializable]
        public class EventTimer
        {
            private EventData edata;
            protected EventSpawnerManager eventSpawnerManager;
            protected Coroutine cor;

            public EventTimer(EventData edata, EventSpawnerManager eventSpawnerManager)
            {
                this.edata = edata;
                this.eventSpawnerManager = eventSpawnerManager;
                // StartCoroutine runs the body up to its first yield immediately, so currentTimer
                // is already randomized when the constructor returns.
                this.cor = DataManager.Instance.StartCoroutine(this.WaitToSpawnEvent());
            }

            private IEnumerator WaitToSpawnEvent()
            {
                for (;;)
                {
                    // Each cycle starts from a fresh random countdown, replacing any value that
                    // was loaded or set before.
                    this.edata.currentTimer = UnityEngine.Random.Range(this.edata.minSpawnTime, this.edata.maxSpawnTime);

                    // Counts down in steps of 5 every 5 seconds, but only while UseButton is false
                    // and the UniStorm time flow is enabled; the loop exits once the value is
                    // negative.
                    while (this.edata.currentTimer >= 0)
                    {
                        yield return new WaitForSeconds(5.0f);

                        if (!this.eventSpawnerManager.UseButton && GameControllerSecond.unistorm.TimeFlow == UniStorm.UniStormSystem.EnableFeature.Enabled)
                        {
                            this.edata.currentTimer -= 5;
                        }

                        // Each window spans five consecutive values, so a countdown falling by 5
                        // lands in it exactly once. For example, from 112 the tick to 107 triggers
                        // OnOneHourBeforeSpawn and the next tick, to 102, does not.
                        CheckTimeAndTriggerAction(this.edata.currentTimer, 106, 110, this.edata.OnOneHourBeforeSpawn);
                        CheckTimeAndTriggerAction(this.edata.currentTimer, 306, 310, this.edata.OnThreeHoursBeforeSpawn);
                        CheckTimeAndTriggerAction(this.edata.currentTimer, 606, 610, this.edata.OnSixHoursBeforeSpawn);
                    }

                    // With limited loot and an empty event loot table the coroutine ends for good,
                    // so this timer never spawns its event again.
                    if (this.edata.useLimitedLoot && GameControllerSecond.Instance.MMDropTable.CheckEventLootTableEmpty())
                    {
                        yield break;
                    }

                    if (this.edata.spawnDistance == SpawnDistance.Close)
                    {
                        bool isAlreadyInvoked = false;
                        while (!isAlreadyInvoked && this.eventSpawnerManager.MapEvents.Count != 0)
                        {
                            isAlreadyInvoked = this.eventSpawnerManager.SpawnEvent(this.eventSpawnerManager.GetEventMapObject(), this.edata);
                        }
                    }
                    else
                    {
                        // Far events skip the spot pool and are queued on a distant tile instead.
                        this.eventSpawnerManager.WaitForUnloadedTile(this.edata);
                    }
                }
            }

            public void DecreaseTime(int time)
            {
                this.edata.currentTimer -= time;
                // These windows are contiguous (11-110, 111-310 and 311-610), so a jump of any
                // size lands in at most one of them. For example, 400 decreased by 200 gives 200,
                // which triggers only OnThreeHoursBeforeSpawn.
                CheckTimeAndTriggerAction(this.edata.currentTimer, 11, 110, this.edata.OnOneHourBeforeSpawn);
                CheckTimeAndTriggerAction(this.edata.currentTimer, 111, 310, this.edata.OnThreeHoursBeforeSpawn);
                CheckTimeAndTriggerAction(this.edata.currentTimer, 311, 610, this.edata.OnSixHoursBeforeSpawn);
            }

            /// <summary>
            /// Both bounds are inclusive.
            /// </summary>
            private void CheckTimeAndTriggerAction(float currentTimer, float lowerBound, float upperBound, Action eventAction)
            {
                if (currentTimer >= lowerBound && currentTimer <= upperBound)
                {
                    eventAction();
                }
            }

            public void Deinit()
            {
                if (cor != null)
                {
                    // Unity's bool check skips StopCoroutine when DataManager.Instance is null or
                    // destroyed.
                    if (DataManager.Instance)
                    {
                        DataManager.Instance.StopCoroutine(cor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queue entry for an event placed on a distant tile. cord is the tile, eventType is the
    /// EventData.eventID, and eventpawnedObjectID is the ID returned by AddCustomNotMono, which
    /// FixBrokenIDFromSaveVersion42 can rewrite.
    /// </summary>
    [Serializable]
    public class EventWaitingToSpawnES2
    {
        public Vector2 cord;
        public int eventType;
        public int eventpawnedObjectID;

        public EventWaitingToSpawnES2()
        {

        }

        public EventWaitingToSpawnES2(Vector2 cord, int eventType, int eventpawnedObjectID)
        {
            this.cord = cord;
            this.eventType = eventType;
            this.eventpawnedObjectID = eventpawnedObjectID;
        }
    }
}
