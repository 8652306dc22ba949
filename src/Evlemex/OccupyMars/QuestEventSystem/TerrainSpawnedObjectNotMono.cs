/*
 * Base for the serializable half of a terrain-spawned object, which exists apart from the scene
 * component and keeps its cords, ID and save bookkeeping. Subclasses decide how a scene object is
 * linked and what happens when its tile is destroyed. Helpers manage tracked event entries in
 * EventSpawnerManager and a placeholder object at the record's position. The ES2 base class copies
 * the fields that every save entry shares.
 */
using Evlemex.OccupyMars.QuestEventSystem.EventSpawning;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    [System.Serializable]
    public abstract class TerrainSpawnedObjectNotMono
    {
        public abstract void UpdateValueOnDestroy();
        public abstract void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject);
        public abstract bool HasTerrainSpawnedObjectRefference();
        public int ID { get => iD; set => iD = value; }
        public StandardCords.Cords Cords { get => cords; set => cords = value; }
        /// <summary>
        /// Starts true. The controller clears it whenever it writes this record's entry, and after
        /// loading a normal entry.
        /// </summary>
        public virtual bool NeedUpdate { get => needUpdate; set => needUpdate = value; }
        /// <summary>
        /// Index into the controller's dataToSave, or -1 while the record has no entry there.
        /// </summary>
        public int IdInDataToSave { get => idInDataToSave; set => idInDataToSave = value; }
        public bool CreatedByLoad => createdByLoad;
        public bool ResetDataAfterLoad { get => resetDataAfterLoad; set => resetDataAfterLoad = value; }
        public virtual bool IsActive { get; } = true;

        /// <summary>
        /// The base only marks the record as loaded. SupplyDropObject reads that flag to link at
        /// once instead of waiting for the game start; overrides can read the rest of the entry.
        /// </summary>
        public virtual void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            createdByLoad = true;
        }

        /// <summary>
        /// Unlinked variant: a customID other than -1 is set before SaveIDManager.GetID runs, and
        /// the cords are set after it.
        /// </summary>
        public TerrainSpawnedObjectNotMono Init(StandardCords.Cords cords, int customID = -1)
        {
            if (customID != -1)
            {
                iD = customID;
            }
            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);
            this.cords = cords;
            return this;
        }

        public TerrainSpawnedObjectNotMono Init(TerrainSpawnedObject terrainSpawnedObject, StandardCords.Cords cords, int customID = -1)
        {
            // Cords are set before the connect handler runs, so the handler can use the record's
            // position.
            this.cords = cords;
            if (customID != -1)
            {
                iD = customID;
            }
            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);
            OnConnectWithTerrainSpawnedObjec(terrainSpawnedObject);
            return this;
        }

        protected void CreateTrackedEventData(string message)
        {
            // The notification is skipped while a save is loading. An existing tracked entry for
            // this ID keeps its Follow and isNew values; otherwise a new unfollowed entry is
            // added.
            if (!DataManager.isLoadData)
            {
                MonoSingleton<NotificationController>.Instance.ShowMessage(message, Values.NotificationValue.HIGH_PRIORITY, true, InfoPanelManager.MType.Info, false);
            }
            TrackedEventData trackedEventData;

            var (contains, existed) = MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.ContainsEventData(iD);
            if (contains)
            {
                trackedEventData = new TrackedEventData(existed.Follow, iD, false, existed.isNew);
            }
            else
            {
                trackedEventData = new TrackedEventData(false, iD, false, false);
            }

            MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.AddTrackedEventData(trackedEventData);
        }

        protected void ModifyTrackedEventData(bool orAdd = false)
        {
            TrackedEventData trackedEventData = new TrackedEventData(false, iD, orAdd, true);

            MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.ModifyTrackedEventData(trackedEventData, orAdd);
        }

        protected void RemoveTrackedEventData()
        {
            var (contains, existed) = MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.ContainsEventData(iD);
            MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.RemoveTrackedEventDataTargetIndicator(existed);
        }

        /// <summary>
        /// Creates the placeholder object on first use and moves it to the world position of cords
        /// on every call, so callers reuse one object per record.
        /// </summary>
        public GameObject GetFakeTarget()
        {
            if (fakeTargetCache == null)
            {
                fakeTargetCache = GameObject.Instantiate(new GameObject());
            }
            fakeTargetCache.transform.position = StandardCords.GetRelativePosition(cords);
            return fakeTargetCache;
        }

        /// <summary>
        /// Returns early while the scene is unloading or when no tracked entry exists for this ID.
        /// Otherwise it finds the record with the entry's eventID, removes that record's target
        /// transform from TargetManager and clears Follow. That record must implement
        /// ISpawnedEventNotMono.
        /// </summary>
        protected void RemoveFollowedTarget()
        {
            if (DataManager.Instance.DuringSceneUnloading)
            {
                return;
            }

            var (contains, existed) = MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.ContainsEventData(iD);
            if (!contains)
            {
                return;
            }
            var mono = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(existed.eventID);
            if (mono == null)
            {
                return;
            }
            TargetManager.RemoveTransformTarget((mono as ISpawnedEventNotMono).GetTarget().transform);
            existed.Follow = false;
        }

        protected int idInDataToSave = -1;
        protected bool needUpdate = true;
        protected StandardCords.Cords cords;
        protected int iD;
        protected bool createdByLoad;
        protected bool resetDataAfterLoad;

        protected GameObject fakeTargetCache;
    }


    /// <summary>
    /// Fields shared by every save entry. The controller recreates records from cords and ID, and
    /// reads resetDataAfterLoad to choose the load path.
    /// </summary>
    public class TerrainSpawnedObjectNotMonoES2
    {
        public CordsES2 cords;
        [Tooltip("If do not reload after save, data will be resetted on loading game.")]
        public bool resetDataAfterLoad;
        public int ID;

        public virtual TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            cords = new CordsES2(terrainSpawnedObjectNotMono.Cords);
            resetDataAfterLoad = terrainSpawnedObjectNotMono.ResetDataAfterLoad;
            ID = terrainSpawnedObjectNotMono.ID;
            return this;
        }
    }
}
