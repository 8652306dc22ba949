/*
 * Scene-side probe event object that works like the meteorite one. It registers with the probe
 * controller on first access to get its data record. Init is delayed while a save is loading or
 * before the game starts. In LateInit it hands itself to the record, which then spawns the probe
 * prefab. GetController exposes the probe controller through the spawned-event interface.
 */
using UnityEngine;
using UltimateSurvivalMod;
using UltimateSurvival;

namespace Evlemex.OccupyMars.QuestEventSystem.Probe
{
    public class ProbeObject : TerrainSpawnedObject, ISpawnedEvent
    {
        [field: SerializeField] public ProbeView ProbeObjectPrefab { get; private set; }

        public ProbeObjectNotMono ProbeObjectNotMono
        {
            get
            {
                // The first read registers this object with the probe controller and caches the
                // returned record in the inherited field.
                if (terrainSpawnedObjectNotMono == null)
                {
                    terrainSpawnedObjectNotMono = MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.AddTerrainSpawnedObject(this);
                }

                if (terrainSpawnedObjectNotMono == null)
                {
                    return null;
                }
                return terrainSpawnedObjectNotMono as ProbeObjectNotMono;
            }
        }

        public override void Init()
        {
            base.Init();

            if (DataManager.isLoadData && MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.LoadDone == false)
            {
                MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.ObjectsWaitingForLoad.Add(this);
                return;
            }

            // Reading CreatedByLoad goes through the property, so this check also registers the
            // object if it has no record yet.
            if (MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.StartGameClicked == false && this.ProbeObjectNotMono.CreatedByLoad == false)
            {
                MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController.ObjectsWaitingForStartGame.Add(this);
                return;
            }

            LateInit();
        }

        public override void LateInit()
        {
            base.LateInit();
            // The record ignores repeat calls once it holds a probe object, so calling this more
            // than once does not spawn a second prefab.
            this.ProbeObjectNotMono.OnConnectWithTerrainSpawnedObjec(this);
        }

        //ISpawnedEvent
        public ISpawnedEventController GetController()
        {
            return MonoSingleton<GameControllerSecond>.Instance.ProbeObjectController;
        }
    }
}
