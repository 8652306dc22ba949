/*
 * Data-side supply drop event record. For a new event, it spawns the container building 300 units
 * above the spawn point, keeps the building's ID, and ends the event when the container's health
 * changes or the container's end-event listener fires. For a loaded event, it waits until saved
 * buildings are restored and then finds the container by the saved ID. It ends the event at once
 * if the container is already damaged or was saved as finished. If the container is missing, the
 * record is simply marked finished. Ending the event posts quest notifications, updates the
 * tracked data, and flags the record for saving.
 */
using UltimateSurvival.Building;
using UnityEngine;
using UltimateSurvivalMod;
using UltimateSurvival;
using Evlemex.OccupyMars.QuestEventSystem;
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;
using Evlemex.OccupyMars.DynamicSaveHelpers;
using Evlemex.OccupyMars.UI;

namespace Evlemex.OccupyMars.QuestEventSystem.SupplyDrop
{
    public class SupplyDropObjectNotMono : TerrainSpawnedObjectNotMono, ISpawnedEventNotMono
    {
        public BuildingPiece SupplyDrop { get; private set; }

        public SupplyDropObject SupplyObject { get; private set; }

        public SupplyDropView SupplyDropView { get; private set; }
        /// <summary>
        /// Building ID of the container, saved so a loaded record can find the same container
        /// again.
        /// </summary>
        public int ContainerID { get; private set; }
        public bool Finished { get; private set; } = false;

        /// <summary>
        /// Restores the container ID and the record ID. The cast expects a
        /// SupplyDropObjectNotMonoES2 entry.
        /// </summary>
        public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            base.SetParametersFromLoad(fromES2);

            SupplyDropObjectNotMonoES2 ioES2 = fromES2 as SupplyDropObjectNotMonoES2;

            ContainerID = ioES2.ContainerID;
            ID = ioES2.ID;
            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);
        }

        /// <summary>
        /// Queues this record for saving with the supply drop controller when its scene object is
        /// destroyed, unless the game controller is gone.
        /// </summary>
        public override void UpdateValueOnDestroy()
        {
            if (MonoSingleton<GameControllerSecond>.Instance)
            {
                MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.AddToSave(this);
            }
        }

        public override void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject)
        {
            // Repeat connections are ignored, so each record spawns only one container.
            if (SupplyObject != null)
            {
                return;
            }                

            this.SupplyObject = terrainSpawnedObject as SupplyDropObject;

            if (idInDataToSave == -1)
            {
                NeedUpdate = true;

                // Spawns the container high above the object. For example, an object at y 12 gives
                // a container at y 312.
                CreateSupply(new Vector3(SupplyObject.transform.position.x, SupplyObject.transform.position.y + 300, SupplyObject.transform.position.z));
                CreateTrackedEventData(Language.Get(KeyTranslation.SupplyDropNotification));
            }
            else
            {
                // The container is a building, so the lookup has to wait until buildings are
                // loaded. The handler unsubscribes itself when it runs.
                DataManager.OnLoadDataAfter3xBuildings += FindContainer;
                NeedUpdate = true;
            }
        }

        private void FindContainer()
        {
            DataManager.OnLoadDataAfter3xBuildings -= FindContainer;

            SupplyDrop = MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.TryGetBuildingOfID(ContainerID);
            
            if (SupplyDrop)
            {
                SupplyDropView = SupplyDrop.GetComponent<SupplyDropView>();
                SupplyDropView.Vitals.Entity.Health.AddChangeListener(OnEventEnded);
                SupplyDropView.SetEndEventListener(true, OnEventEnded);

                // Health below the maximum means the container was already hit before saving, so
                // the event ends immediately. A saved finished flag has the same effect.
                if (SupplyDropView.Vitals.Entity.Health.Get() < SupplyDropView.Vitals.m_MaxHealth || MonoSingleton<GameControllerSecond>.Instance.SupplyDropObjectController.DataToSave[idInDataToSave].finished)
                {
                    OnEventEnded();
                }
            }
            else
            {
                // If no building has that ID, the container no longer exists, and the event is
                // treated as finished without any notifications.
                Finished = true;
                Debug.Log("SupplyDropObjectNotMono: event was ended.");
            }
        }

        private void CreateSupply(Vector3 spawnPosition)
        {
            SupplyDrop = GameObject.Instantiate(SupplyObject.SupplyDropPrefab, spawnPosition, Quaternion.identity);
            // Marks the container as placed and then built, so it is treated as a finished
            // building.
            SupplyDrop.SetState(PieceState.Placed, false, false);
            SupplyDrop.SetState(PieceState.Builded, false, false);
            
            // The building's ID is stored so it can be saved and used to find the container again
            // after loading.
            ContainerID = SupplyDrop.ID;

            SupplyDropView = SupplyDrop.GetComponent<SupplyDropView>();
            SupplyDropView.Vitals.Entity.Health.AddChangeListener(OnEventEnded);
            SupplyDropView.SetEndEventListener(true, OnEventEnded);
        }

        private void OnEventEnded()
        {
            // Both listeners are removed first so that a later health change does not end the
            // event a second time.
            SupplyDropView.Vitals.Entity.Health.RemoveChangeListener(OnEventEnded);
            SupplyDropView.SetEndEventListener(false, OnEventEnded);

            Debug.Log("SupplyDropObjectNotMono: event was ended.");
            if (MonoSingleton<GameControllerSecond>.Instance != null)
            {
                MonoSingleton<GameControllerSecond>.Instance.PipboyGUI.questLog.TabGroup.AddNotification(2);
                NewQuestMessageController.instance.InitEventEndedMessage();
                ModifyTrackedEventData(true);
                RemoveTrackedEventData();

            }

            Finished = true;
            NeedUpdate = true;
        }

        public override bool HasTerrainSpawnedObjectRefference()
        {
            return SupplyObject != null;
        }

        public string GetHeader()
        {
            return Language.Get(KeyTranslation.SupplyDropName);
        }
        public string GetDescription()
        {
            return Language.Get(KeyTranslation.SupplyDropDesc);
        }
        /// <summary>
        /// Returns a placeholder target once the container is gone.
        /// </summary>
        public GameObject GetTarget()
        {
            if (SupplyDrop)
            {
                return SupplyDrop.gameObject;
            }

            return GetFakeTarget();
        }
    }
}
