/*
 * Data-side probe event record that outlives its scene object and tracks whether the event is
 * done. When a ProbeObject connects, the record spawns the ProbeView prefab and listens for two
 * things: the resource source being destroyed, or the loot door opening or closing. Either one
 * ends the event. Ending the event posts a quest-log notification and an end message, updates and
 * then removes the tracked event data, and sets Finished and NeedUpdate. A loaded record restores
 * the rocket's active state and keeps its listeners only if the rocket was active and the saved
 * entry is not finished.
 */
using UltimateSurvival.Building;
using UnityEngine;
using UltimateSurvivalMod;
using UltimateSurvival;
using Evlemex.OccupyMars.QuestEventSystem;
using Evlemex.OccupyMars.DynamicSaveHelpers;
using Evlemex.OccupyMars.UI;

namespace Evlemex.OccupyMars.QuestEventSystem.Probe
{
    public class ProbeObjectNotMono : TerrainSpawnedObjectNotMono, ISpawnedEventNotMono
    {
        public ProbeObject ProbeObject { get; private set; }
        public ProbeView ProbeObjectPrefab { get; private set; }

        public bool WasRocketActive { get; private set; } = false;
        public bool Finished { get; private set; } = false;
        /// <summary>
        /// Set when connecting a record that has saved data. CreatePrefab passes it to the view so
        /// a loaded probe starts in its landed state.
        /// </summary>
        public bool loaded = false;

        /// <summary>
        /// Restores the rocket flag and the ID from a saved entry. The cast expects a
        /// ProbeObjectNotMonoES2, which also covers the V42 type.
        /// </summary>
        public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            base.SetParametersFromLoad(fromES2);

            ProbeObjectNotMonoES2 ioES2 = fromES2 as ProbeObjectNotMonoES2;
            WasRocketActive = ioES2.WasRocketActive;
            ID = ioES2.ID;
            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);
        }

        /// <summary>
        /// Queues this record for saving with the probe controller when its scene object is
        /// destroyed. This is skipped when the game controller instance no longer exists.
        /// </summary>
        public override void UpdateValueOnDestroy()
        {
            if (MonoSingleton<GameControllerSecond>.Instance)
            {
                MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.AddToSave(this);
            }
        }

        public override void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject)
        {
            // Only the first connection is handled, so each record spawns its prefab once.
            if (this.ProbeObject != null)
            {
                return;
            }

            this.ProbeObject = terrainSpawnedObject as ProbeObject;

            // An idInDataToSave of -1 means there is no saved entry, so this is a new event and it
            // is announced through the tracked event notification.
            if (idInDataToSave == -1)
            {
                CreatePrefab();

                ProbeObjectPrefab.ResourcesSourcue.DoOnDestroy.AddListener(OnEventEnded);
                ProbeObjectPrefab.SetEndEventListener(true, OnEventEnded);

                needUpdate = true;

                CreateTrackedEventData(Language.Get(KeyTranslation.ProbeEventNotification));
            }
            else
            {
                loaded = true;
                CreatePrefab();
                ProbeObjectPrefab.SetRockerActive(WasRocketActive);

                ProbeObjectPrefab.ResourcesSourcue.DoOnDestroy.AddListener(OnEventEnded);
                ProbeObjectPrefab.SetEndEventListener(true, OnEventEnded);

                // A loaded probe whose rocket was inactive, or whose saved V42 entry is finished,
                // drops the listeners it just added. Otherwise it keeps them and is flagged for
                // update.
                if (WasRocketActive == false || MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.DataToSave[idInDataToSave].finished == true)
                {
                    RemoveListener();
                }
                else
                {
                    needUpdate = true;
                }
            }
        }

        private void RemoveListener()
        {
            ProbeObjectPrefab.ResourcesSourcue.DoOnDestroy.RemoveListener(OnEventEnded);
            ProbeObjectPrefab.SetEndEventListener(false, OnEventEnded);
        }

        /// <summary>
        /// The destroy listener is removed first so a second trigger cannot run this again. During
        /// scene unloading the method stops there, so tearing down the scene does not end the
        /// event.
        /// </summary>
        private void OnEventEnded()
        {
            ProbeObjectPrefab.ResourcesSourcue.DoOnDestroy.RemoveListener(OnEventEnded);

            if (DataManager.Instance.DuringSceneUnloading)
            {
                return;
            }

            ProbeObjectPrefab.SetEndEventListener(false, OnEventEnded);

            Debug.Log("ProbeObjectNotMono: event was ended.");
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

        /// <summary>
        /// Adapter that lets the door's open/close event, which passes the door, end the event.
        /// </summary>
        private void OnEventEnded(Door door)
        {
            OnEventEnded();
        }

        private void CreatePrefab()
        {
            // Spawns the view at the probe object's position and rotation, picks its starting look
            // from the loaded flag, and gives it this record's ID for its save key.
            ProbeObjectPrefab = GameObject.Instantiate(this.ProbeObject.ProbeObjectPrefab, this.ProbeObject.transform.position, this.ProbeObject.transform.rotation);
            ProbeObjectPrefab.StartCondition(this.ProbeObject.gameObject, loaded);
            ProbeObjectPrefab.Initialize(ID);
        }

        //ISpawnedEventNotMono

        public override bool HasTerrainSpawnedObjectRefference()
        {
            return ProbeObject != null;
        }

        public string GetHeader()
        {
            return Language.Get(KeyTranslation.ProbeEventName);
        }
        public string GetDescription()
        {
            return Language.Get(KeyTranslation.ProbeEventDesc);
        }
        /// <summary>
        /// Returns a placeholder target once the prefab no longer exists.
        /// </summary>
        public GameObject GetTarget()
        {
            if (ProbeObjectPrefab)
            {
                return ProbeObjectPrefab.gameObject;
            }

            return GetFakeTarget();
        }
    }
}
