/*
 * Scene component for a water source spawned on the terrain. It is paired with a WaterSpotNotMono
 * that holds its runtime water state and is created through WaterSpotController. Init delays the
 * pairing until saved data has loaded or, for newly generated spots, until the game is started.
 * LateInit then scales capacity and inflow outside campaign mode and connects the two objects. The
 * player entering its trigger raises the found-water-spot game event.
 */
using MapMagic.Terrains;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.QuestEventSystem;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.WaterSpotSytem
{
    public class WaterSpot : TerrainSpawnedObject
    {
        [Header("Maksymalny zasięg spota")]
        [SerializeField] float spotMaxRange;

        [Header("Pojemność spota")]
        [SerializeField] float spotVolume;

        [Header("Stałe wpływanie wody ze śródeł (l/h)")]
        [SerializeField] float flow;

        [SerializeField] SphereCollider findCollider;
        [SerializeField] GameObject scalingObject;
        
        public float GetSpotRange()
        {
            // The trigger collider radius, also used as the uniform scale of the scaling object.
            // It is separate from spotMaxRange, which GetMaxRange returns.
            return findCollider.radius;
        }
        
        public GameObject ScalingObject
        {
            get { return scalingObject; }
        }

        public float SpotVolume
        {
            get { return spotVolume; }
            set { spotVolume = value; }
        }

        public float Flow
        {
            get { return flow; }
            set { flow = value; }
        }

        public WaterSpotNotMono WaterSpotNotMono
        {
            get
            {
                // Registers with the controller on first access. The cast yields null if the
                // controller returns a different subclass.
                if (terrainSpawnedObjectNotMono == null)
                {
                    terrainSpawnedObjectNotMono = MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.AddTerrainSpawnedObject(this);
                }

                if (terrainSpawnedObjectNotMono == null)
                {
                    return null;
                }

                return terrainSpawnedObjectNotMono as WaterSpotNotMono;
            }
        }

        public override void Init()
        {
            base.Init();

            // While saved data is still loading, the spot waits in the controller's load queue. A
            // spot restored from the save skips the start-game wait.
            if (DataManager.isLoadData && !MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.LoadDone)
            {
                MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.ObjectsWaitingForLoad.Add(this);
            }
            else
            {
                if (!MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.StartGameClicked && !WaterSpotNotMono.CreatedByLoad)
                {
                    MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.ObjectsWaitingForStartGame.Add(this);
                }
                else
                {
                    LateInit();
                }
            }
        }

        public override void LateInit()
        {
            base.LateInit();

            //Scalowanie parametrów spota za pomocą wealth resources
            if (DataManager.Instance.GetMode() != GameMode.Campaign && WaterSpotNotMono.IdInDataToSave == -1)
            {
                // Only spots not yet in save data are scaled, so a reloaded spot keeps its stored
                // values. The factor is 1.5 - 0.5*W: W = 0 gives 1.5, W = 1 gives 1.0 and W = 2
                // gives 0.5.
                flow = (-0.5f * Freeplay.Data.FreeplayStartConditions.WEALTH_RESOURCES + 1.5f) * flow;
                spotVolume = (-0.5f * Freeplay.Data.FreeplayStartConditions.WEALTH_RESOURCES + 1.5f) * spotVolume;
                WaterSpotNotMono.SpotVolume = spotVolume;
                WaterSpotNotMono.Flow = flow;
            }

            // Runs after scaling, so the paired object takes the scaled values.
            WaterSpotNotMono.OnConnectWithTerrainSpawnedObjec(this);
        }

        private void OnDrawGizmos()
        {
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER)
            {
                MonoSingleton<GameEvents>.Instance.CallOnFindWaterSpot();
            }
        }

        public override float GetMaxRange()
        {
            return spotMaxRange;
        }
    }
}
