/*
 * Scene-side mining spot that lazily registers with MinerSpotController and is backed by a
 * MinerSpotNotMono data object. Init defers linking in two cases: while save data is loading and
 * the controller has not finished loading, and before the game starts unless the data object came
 * from a save. In each case it adds itself to the matching waiting list on the controller.
 * Otherwise LateInit connects the data object to this scene object.
 */
using Evlemex.OccupyMars.QuestEventSystem;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.MinerSpotSytem
{

    public class MinerSpot : TerrainSpawnedObject
    {
        [SerializeField]
        private string variationsGroups;

        [SerializeField]
        private GameObject scalingObject;

        [SerializeField]
        private bool useScaling = true;

        [SerializeField]
        private Collider trigger;

        [SerializeField]
        private MeshRenderer meshRenderer;

        /// <summary>
        /// Registers with the controller on first access. It returns null if registration returns
        /// null or returns an object that is not a MinerSpotNotMono.
        /// </summary>
        public MinerSpotNotMono MinerSpotNotMono {
            get {
                if (terrainSpawnedObjectNotMono == null)
                {
                    terrainSpawnedObjectNotMono = MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.AddTerrainSpawnedObject(this);
                }
                if (terrainSpawnedObjectNotMono == null)
                {
                    return null;
                }
                return terrainSpawnedObjectNotMono as MinerSpotNotMono;
            }
        }

        public string VariationsGroups { get => variationsGroups; }
        public GameObject ScalingObject { get => scalingObject; }
        public bool UseScaling { get => useScaling; }
        public Collider Trigger { get => trigger; }

        public MeshRenderer MeshRenderer { get => meshRenderer; }

        /// <summary>
        /// The order matters: the load check comes before the start-game check, and each early
        /// return leaves linking to whoever processes that waiting list.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (DataManager.isLoadData)
            {
                if (!MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.LoadDone)
                {
                    MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.ObjectsWaitingForLoad.Add(this);
                    return;
                }
            }
            if (!MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.StartGameClicked)
            {
                if (!MinerSpotNotMono.CreatedByLoad)
                {
                    MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.ObjectsWaitingForStartGame.Add(this);
                    return;
                }
            }
            LateInit();

        }

        public override void LateInit()
        {
            base.LateInit();
            MinerSpotNotMono.OnConnectWithTerrainSpawnedObjec(this);

        }

        /// <summary>
        /// Range comes from the spot's variation, so the data object must already be available.
        /// </summary>
        public override float GetMaxRange()
        {
            return MinerSpotNotMono.MinerSpotVariation.Range;
        }
    }
}
