/*
 * Keeps the persistent state of one miner spot, separate from the scene object it binds to: which
 * database variation it uses and how many resources remain. On load, SetParametersFromLoad copies
 * values from a MinerSpotNotMonoES2 snapshot and resolves the variation. On binding,
 * OnConnectWithTerrainSpawnedObjec either rolls a new random variation or reuses the loaded one,
 * then applies its scale and color to the MinerSpot. MinerSpotNotMonoES2.Init copies the same
 * three fields back out for saving.
 */
using System;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.MinerSpotSytem
{
    [System.Serializable]
    public class MinerSpotNotMono : OccupyMars.QuestEventSystem.TerrainSpawnedObjectNotMono
    {
        protected MinerSpot minerSpot;
        
        /// <summary>
        /// Only the group name and ID are saved; this reference is rebuilt from them.
        /// </summary>
        private MinerSpotDatabase.Element minerSpotVariation;
        private int minerSpotVariationID;
        private string minerSpotVariationGroupName;
        private float currentResourcesCount;

        public MinerSpot MinerSpot => minerSpot;

        public int MinerSpotVariationID
        {
            get { return minerSpotVariationID; }
            set { minerSpotVariationID = value; }
        }

        public string MinerSpotVariationGroupName
        {
            get { return minerSpotVariationGroupName; }
            set { minerSpotVariationGroupName = value; }
        }

        public float CurrentResourcesCount
        {
            get { return currentResourcesCount; }
            set { currentResourcesCount = value; }
        }

        public MinerSpotDatabase.Element MinerSpotVariation
        {
            get { return minerSpotVariation; }
            set { minerSpotVariation = value; }
        }

        /// <summary>
        /// Expects fromES2 to be a MinerSpotNotMonoES2. The group name and ID are assigned before
        /// the variation lookup because the lookup reads them.
        /// </summary>
        public override void SetParametersFromLoad(
            OccupyMars.QuestEventSystem.TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            base.SetParametersFromLoad(fromES2);
            
            MinerSpotNotMonoES2 mMonoES2 = fromES2 as MinerSpotNotMonoES2;
            currentResourcesCount = mMonoES2.currentResourcesCount;
            minerSpotVariationGroupName = mMonoES2.minerSpotVariationGroupName;
            minerSpotVariationID = mMonoES2.minerSpotVariationID;
            ID = mMonoES2.ID;

            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);
            minerSpotVariation = MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.GetElement(
                minerSpotVariationGroupName, minerSpotVariationID);
        }

        /// <summary>
        /// Hands this record to the controller's save list when the spot's object is destroyed. It
        /// is skipped if the GameControllerSecond instance is unavailable.
        /// </summary>
        public override void UpdateValueOnDestroy()
        {
            if (MonoSingleton<GameControllerSecond>.Instance)
            {
                MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.AddToSave(this);
            }
        }

        public override void OnConnectWithTerrainSpawnedObjec(
            OccupyMars.QuestEventSystem.TerrainSpawnedObject terrainSpawnedObject)
        {
            // Binds only once; later calls keep the first MinerSpot.
            if (minerSpot != null)
            {
                return;
            }
            
            minerSpot = terrainSpawnedObject as MinerSpot;
            // A value of -1 marks a spot with no saved data. Such a spot gets a random variation
            // from its group and starts with that variation's full ResourcesCount, while loaded
            // spots keep the values set by SetParametersFromLoad.
            if (idInDataToSave == -1)
            {
                minerSpotVariationGroupName = minerSpot.VariationsGroups;
                minerSpotVariationID = MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.RandID(
                    minerSpotVariationGroupName, out minerSpotVariation);
                currentResourcesCount = minerSpotVariation.ResourcesCount;
            }
            
            if (minerSpot.UseScaling && minerSpot.ScalingObject != null)
            {
                // Range is used as a uniform scale. For example, a Range of 2 doubles the scaling
                // object on all three axes.
                minerSpot.ScalingObject.transform.localScale = new Vector3(
                    minerSpotVariation.Range,
                    minerSpotVariation.Range,
                    minerSpotVariation.Range);
            }

            if (minerSpot.Trigger)
            {
                minerSpot.Trigger.enabled = true;
            }
            
            // Reading .material gives the renderer its own material instance, so the color only
            // affects this spot.
            minerSpot.MeshRenderer.material.SetColor("_Color", 
                MonoSingleton<GameControllerSecond>.Instance.MinerSpotController.GetColor(minerSpotVariation.ResourceType));
        }

        public override bool HasTerrainSpawnedObjectRefference()
        {
            return minerSpot != null;
        }
    }

    public class MinerSpotNotMonoES2 : OccupyMars.QuestEventSystem.TerrainSpawnedObjectNotMonoES2
    {
        public float currentResourcesCount;
        public int minerSpotVariationID;
        public string minerSpotVariationGroupName;

        /// <summary>
        /// Expects a MinerSpotNotMono. Returns this so the snapshot can be built and used in one
        /// expression.
        /// </summary>
        public override OccupyMars.QuestEventSystem.TerrainSpawnedObjectNotMonoES2 Init(
            OccupyMars.QuestEventSystem.TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);
            
            MinerSpotNotMono mono = terrainSpawnedObjectNotMono as MinerSpotNotMono;
            currentResourcesCount = mono.CurrentResourcesCount;
            minerSpotVariationID = mono.MinerSpotVariationID;
            minerSpotVariationGroupName = mono.MinerSpotVariationGroupName;

            return this;
        }
    }
}
