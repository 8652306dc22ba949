using Evlemex.OccupyMars.QuestEventSystem;
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Building
{
    /// <summary>
    /// Base for buildings that link to the nearest terrain spot of SpotType. Subclasses supply the
    /// save data and the save key.
    /// </summary>
    public abstract class OnSpotBuilding<SpotType, SpotNotMonoType, OnSpotBuildingES2Type> : MonoBehaviour
        where SpotType : TerrainSpawnedObject
        where SpotNotMonoType : TerrainSpawnedObjectNotMono
        where OnSpotBuildingES2Type : OnSpotBuildingES2, new()
    {
        /// <summary>
        /// Static per closed generic type, so each set of type arguments has its own list. It is
        /// rebuilt on every search.
        /// </summary>
        protected static List<SpotType> spotsCache = new();

        protected SpotNotMonoType spotNotMono;
        public virtual SpotNotMonoType SpotNotMono { get=>spotNotMono; protected set=>spotNotMono = value; }

        protected bool buildedOnSpot;
        public bool BuildedOnSpot => buildedOnSpot;

        #region Serialized Fields

        [SerializeField] protected BuildStepByStep buildStepByStep;
        [SerializeField] protected BuildingPiece piece;

        #endregion

        public abstract OnSpotBuildingES2Type CreateOnSpotBuildingES2Type();
        public abstract string GetSaveString();

        #region Mono Methods

        protected virtual void Awake()
        {
            buildStepByStep.OnBuildComplete += BuildFinish;
        }

        protected virtual void Start()
        {
            // These subscriptions are made in Start and removed in OnDestroy.
            DataManager.OnLoadDataAfterBuildings += OnLoad;
            DataManager.OnSaveData += OnSave;
        }

        [ContextMenu(nameof(BuildFinish))]
        protected virtual void BuildFinish()
        {
            // creating particles for map icon spawning
            ToggleParticle(true);

            // REMINDER: this block of code doesnt allow replay of the quest
            // if data was loaded section recognition does not happen at the instantiation
            // only after data is loaded the parameters will actually be correct
            if (!DataManager.isLoadData)
            {
                CheckSpot(out _);  // this section recognizes a spot where a map icon should be spawned
            }
            else
            {
                LoadOnBuildFinish();
            }
        }

        protected virtual void LoadOnBuildFinish()
        {

        }

        /// <summary>
        /// Added SpotType so that classes which are not children of this class can
        /// reference spots which they are linked to
        /// </summary>
        /// <param name="spotFound"></param>
        public void CheckSpot(out bool spotFound)
        {
            spotFound = false;

            // Once a spot is linked, whether loaded or found earlier, the search is skipped so
            // upgrades keep the same spot.
            if (spotNotMono != null) // when component is loaded from data it finds the spot automatically and saves terrain spawned object not mono instance.
            {
                spotFound = true;  // don't recaclulate when build upgrades
                return;
            }

            // getting all available 
            spotsCache.Clear();
            // Scans the children of every tile on each search.
            foreach (MapMagic.Terrains.TerrainTile item in UltimateSurvivalMod.GameControllerSecond.Instance.MapMagicObject.tiles.Tiles())
            {
                spotsCache.AddRange(item.GetComponentsInChildren<SpotType>());
            }

            // With no spots, spotFound stays false and nothing is linked.
            if (spotsCache.Count == 0) return;

            // locating closest spot
            SpotType closestSpot = spotsCache[0];
            float closestDistance = Vector3.Distance(transform.position, closestSpot.transform.position);
            for (int i = 1; i < spotsCache.Count; i++)
            {
                float distance = Vector3.Distance(transform.position, spotsCache[i].transform.position);

                // Strict comparison, so on equal distance the earlier spot is kept.
                if (closestDistance > distance && closestSpot != spotsCache[i])
                {
                    closestSpot = spotsCache[i];
                    closestDistance = distance;
                }

            }

            // if in range
            if (closestDistance <= closestSpot.GetMaxRange())
            {
                buildedOnSpot = true;
                spotFound = true;

                // "as" yields null if the spot's object is another type. buildedOnSpot is still
                // set, and the next CheckSpot searches again.
                SpotNotMono = closestSpot.TerrainSpawnedObjectNotMono as SpotNotMonoType;

                OnConnectToSpot(closestSpot, closestDistance);
            }
        }

        protected virtual void OnConnectToSpot(SpotType selectedSpot, float distance)
        {

        }

        protected virtual void OnDestroy()
        {
            DataManager.OnLoadDataAfterBuildings -= OnLoad;
            DataManager.OnSaveData -= OnSave;
        }

        virtual protected void OnLoad()
        {

        }

        public void OnSave()
        {
            try
            {
                // The key comes from the subclass. Exceptions are logged so other OnSaveData
                // handlers still run.
                ES2.Save(CreateOnSpotBuildingES2Type(), GetSaveString());
            }
            catch (Exception ex)
            {
                // Log the error message
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }

        }

        protected virtual void ToggleParticle(bool value)
        {

        }

        public virtual float GetProduction()
        {
            return 0;
        }

        #endregion
    }

    /// <summary>
    /// Base save data; subclasses add the fields.
    /// </summary>
    public class OnSpotBuildingES2
    {
        // IMPORTANT: DO NOT CHANGE SAVING ORDER
        // sub class from this
    }
}
