/*
 * Holds a water spot's runtime state apart from the scene object: current volume, maximum volume,
 * inflow and an optional map pin. It is filled either from a save record or, on first connection
 * with its WaterSpot component, from that component. It is written back through
 * WaterSpotNotMonoES2 records built by Init. WaterSpotNotMonoES2_VOLD40 is the older record layout
 * that WaterSpotController converts into the current one.
 */
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.QuestEventSystem;
using System;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.WaterSpotSytem
{
    [Serializable]
    public class WaterSpotNotMono : TerrainSpawnedObjectNotMono
    {
        protected WaterSpot waterSpot;
        MapPin mapPin;

        float currentWaterVolume;
        float flow;
        float spotVolume;

        /// <summary>
        /// Set once an old save has been rebased onto the component's values, so that rebase
        /// happens at most once.
        /// </summary>
        protected bool standarized;

        public MapPin MapPin
        {
            get { return mapPin; }
            set { mapPin = value; }
        }

        public WaterSpot WaterSpot
        {
            get { return waterSpot; }
        }

        public float CurrentWaterVolume
        {
            get { return currentWaterVolume; }
        }

        public float Flow
        {
            get { return flow; }
            set { flow = value; }

        }

        public float SpotVolume
        {
            get { return spotVolume; }
            set { spotVolume = value; }
        }

        public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            base.SetParametersFromLoad(fromES2);

            // Expects a WaterSpotNotMonoES2 record.
            WaterSpotNotMonoES2 fromES2WaterSpot = fromES2 as WaterSpotNotMonoES2;

            currentWaterVolume = fromES2WaterSpot.currenWaterVolume;
            flow = fromES2WaterSpot.flow;
            spotVolume = fromES2WaterSpot.spotVolume;
            ID = fromES2WaterSpot.ID;

            // Hands this object to the save ID manager after the loaded ID is set.
            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);

            // A value of -1 means no pin. The base map is captured now, but the pin is looked up
            // only when loading finishes. The handler is first declared as null so the lambda can
            // pass itself in and unsubscribe after one run.
            if (fromES2WaterSpot.mapPinId != -1)
            {
                BaseMap baseMap = GameController.LocalPlayer.GetComponentInChildren<PipboyGUI>().BasePanel.BaseMap;

                DataManager.OnDataManagerEvent delayedInit = null;
                delayedInit = () =>
                {
                    DelayedMapPinInit(baseMap, fromES2WaterSpot.mapPinId, delayedInit);
                };
                DataManager.OnLoadFinish += delayedInit;
            }
        }

        public void DepleteWaterSpot()
        {
            currentWaterVolume = 0;
        }

        void DelayedMapPinInit(BaseMap baseMap, int id, DataManager.OnDataManagerEvent mapPinInit)
        {
            DataManager.OnLoadFinish -= mapPinInit;
            mapPin = baseMap.GetMapPin(id);
        }

        //Update odbywa się co 10 minut, ale ponieważ godzina w grze mija 6 razy szybciej niż wartość flow trzymana na godzine muszę ją podzielić przez 6
        public void After10MinutesUpdate()
        {
            // Each call adds flow/6, clamped between the current volume and spotVolume: flow 60
            // with 100 of 105 stored gives 110, clamped to 105. A negative flow never lowers the
            // volume, because the lower bound is the current volume.
            currentWaterVolume = Mathf.Clamp(currentWaterVolume + (flow / 6), currentWaterVolume, spotVolume);
        }

        public void RemoveWaterFromSpot(float valueToRemove)
        {
            // No lower bound is applied here; callers pass the amount the wells actually produced.
            currentWaterVolume -= valueToRemove;
        }

        public override void UpdateValueOnDestroy()
        {
            // Skipped when the game controller no longer exists, so the state is not queued for
            // saving in that case.
            if (MonoSingleton<GameControllerSecond>.Instance)
            {
                MonoSingleton<GameControllerSecond>.Instance.WaterSpotController.AddToSave(this);
            }
        }

        public override void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject)
        {
            // Connection happens once; later components for the same data are ignored.
            if (waterSpot != null)
                return;

            waterSpot = terrainSpawnedObject as WaterSpot;
            int? saveVersion = DataManager.Instance.SaveFileManager.SaveVersion;

            // A null version fails this test and takes the else branch. Saves before version 30
            // keep the water already used while taking the component's values: old maximum 100
            // with 70 left and a new maximum of 150 gives 120.
            if (saveVersion is < 30 && !standarized)
            {
                currentWaterVolume = waterSpot.SpotVolume - (spotVolume - currentWaterVolume);
                flow = waterSpot.Flow;
                spotVolume = waterSpot.SpotVolume;
                needUpdate = true;
                standarized = true;
            }
            else
            {
                if (idInDataToSave == -1)
                {
                    // Data not yet in a save is filled from the component and returns before the
                    // scaling object is sized.
                    currentWaterVolume = waterSpot.SpotVolume;
                    flow = waterSpot.Flow;
                    spotVolume = waterSpot.SpotVolume;
                    return;
                }
                else
                {
                    // Saved data takes priority over the component's serialized values.
                    waterSpot.SpotVolume = currentWaterVolume;
                    waterSpot.Flow = flow;
                    waterSpot.SpotVolume = spotVolume;
                }
            }

            if (waterSpot.ScalingObject != null)
            {
                // The scale equals the trigger radius on every axis, so a radius of 12 gives (12,
                // 12, 12).
                waterSpot.ScalingObject.transform.localScale = new Vector3(waterSpot.GetSpotRange(), waterSpot.GetSpotRange(), waterSpot.GetSpotRange());

            }
        }

        public override bool HasTerrainSpawnedObjectRefference()
        {
            return waterSpot != null;
        }
    }

    [System.Serializable]
    public class WaterSpotNotMonoES2_VOLD40
    {
        [Tooltip("Cords to search.")]
        public CordsES2 cords;

        [Tooltip("Current Water volume lef in the spot.")]
        public float currenWaterVolume;
        [Tooltip("Spot flow speed in Litres per second")]
        public float flow;
        [Tooltip("Maximum water volume in the spot in HecroLitres.")]
        public float spotVolume;

        [Tooltip("Water Spot ID in the global WaterSpotSytem")]
        public int ID;

        [Tooltip("Map pin will be local by ID, i need to store it in SpotData")]
        public int mapPinId;
    }

    /// <summary>
    /// Not mono replacement for Water spot data
    /// </summary>
    [System.Serializable]
    public class WaterSpotNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {
        [Tooltip("Current Water volume lef in the spot.")]
        public float currenWaterVolume;
        [Tooltip("Spot flow speed in Litres per second")]
        public float flow;
        [Tooltip("Maximum water volume in the spot in HecroLitres.")]
        public float spotVolume;

        [Tooltip("Map pin will be local by ID, i need to store it in SpotData")]
        public int mapPinId;

        public WaterSpotNotMonoES2()
        {

        }

        public WaterSpotNotMonoES2(WaterSpotNotMonoES2_VOLD40 v40)
        {
            cords = v40.cords;
            currenWaterVolume = v40.currenWaterVolume;
            flow = v40.flow;
            spotVolume = v40.spotVolume;
            ID = v40.ID;
            mapPinId = v40.mapPinId;
            resetDataAfterLoad = false;
        }

        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);

            WaterSpotNotMono waterSpot = terrainSpawnedObjectNotMono as WaterSpotNotMono;

            currenWaterVolume = waterSpot.CurrentWaterVolume;
            flow = waterSpot.Flow;
            spotVolume = waterSpot.SpotVolume;

            // The value -1 stands for no pin and is the value SetParametersFromLoad checks for.
            mapPinId = -1;

            if (waterSpot.MapPin)
            {
                mapPinId = waterSpot.MapPin.Id;
            }

            return this;
        }
    }
}
