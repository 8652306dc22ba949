/*
 * A terrain-placed spot where map events can appear. Init records the tile coordinate and then may
 * put the spot off: while saved data is still loading it joins ObjectsWaitingForLoad, and before
 * the game is started it joins ObjectsWaitingForStartGame unless its data object came from a load.
 * Otherwise LateInit links the spot to its non-MonoBehaviour data object, which decides whether
 * the spot is listed as free or gets an event. CheckIsOccupy tests the spot with the event's cast
 * shape, and OnDestroy takes it off the manager's MapEvents list.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.DevConsole;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    [Cheatable(true)]
    public class EventMapObject : TerrainSpawnedObject
    {
        [SerializeField]
        private LayerMask notRaycastedLayer;

        private GameObject SpawnedEvent;

        [SerializeField]
        GameObject SportVisualization;

		private Vector2 tileCord;
        private bool isOccupy;

        /// <summary>
        /// Created on first access through the event spawner manager. Null comes back if the
        /// manager returns nothing or returns an object of another type.
        /// </summary>
        public EventMapObjectNotMono EventMapObjectNotMono // Initiate and get the Not Mono object
        {
            get
            {
                if (terrainSpawnedObjectNotMono == null)
                {
                    terrainSpawnedObjectNotMono = GameControllerSecond.Instance.EventSpawnerManager.AddTerrainSpawnedObject(this);
                }
                if (terrainSpawnedObjectNotMono == null)
                {
                    return null;
                }
                return terrainSpawnedObjectNotMono as EventMapObjectNotMono;
            }
        }

		public Vector2 TileCord
		{
			get
			{
				return tileCord;
			}
		}

		public bool IsOccupy
        {
            get
            {
                return isOccupy;
            }
            set
            {
                isOccupy = value;
            }
        }

        [ContextMenu("Show Event Spot Visualization"), Cheat("ShowsEventVisualisation","Events")]
        void ShowEventSpotVisualization()
        {
            SportVisualization.SetActive(true);
        }

        [ContextMenu("Hide Event Spot Visualization"), Cheat("HidesEventVisualisation", "Events")]
        void HideEventSpotVisualization()
        {
            SportVisualization.SetActive(false);
        }

        [ContextMenu("TeleportPlaer")]
        void TeleportPlayer()
        {
            // Puts the local player 2 units above the spot.
            GameController.LocalPlayer.transform.position = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
        }

        private void OnDestroy() {
			if(GameControllerSecond.Instance) {
				GameControllerSecond.Instance.EventSpawnerManager.MapEvents.Remove(this);
			}
        }

        public override void Init()
        {
			// Built from the terrain tile's x and z, so the Vector2's y holds z; this value is
			// matched against the cord of events waiting to spawn.
			tileCord = new Vector2(terrainTile.coord.x, terrainTile.coord.z);
			base.Init();

			// The load check comes first, so a spot seen during loading waits for the load even if
			// the game has not started yet.
			if(DataManager.isLoadData && !GameControllerSecond.Instance.EventSpawnerManager.LoadDone) {
                GameControllerSecond.Instance.EventSpawnerManager.ObjectsWaitingForLoad.Add(this);
                return;
			}

            if (!GameControllerSecond.Instance.EventSpawnerManager.StartGameClicked && !EventMapObjectNotMono.CreatedByLoad)
            {
                GameControllerSecond.Instance.EventSpawnerManager.ObjectsWaitingForStartGame.Add(this);
                return;
            }
            
            LateInit();

        }

        public override void LateInit()
        {
			base.LateInit();
			// The data object ignores any connection after the first, so a repeated LateInit does
			// not list the spot twice.
			EventMapObjectNotMono.OnConnectWithTerrainSpawnedObjec(this);
        }
		/// <summary>
		/// A positive cast returns true and leaves isOccupy as it was. Otherwise the spot is
		/// marked free and flagged for saving. A raycastType other than Sphere or Box counts as a
		/// clear cast.
		/// </summary>
		public bool CheckIsOccupy(EventData eventData)
        {
			bool raycastFinishedPositive = false;

			switch(eventData.raycastType) {
				case EventRaycaster.RaycastType.Sphere:
					raycastFinishedPositive = EventRaycaster.CastHelper.PerformRaycastSphere(transform, eventData.sphereRadius, notRaycastedLayer);
					break;
				case EventRaycaster.RaycastType.Box:
					raycastFinishedPositive = EventRaycaster.CastHelper.PerformRaycastBox(transform, eventData.boxHalfExtents, notRaycastedLayer);
					break;
			}

            
            if (raycastFinishedPositive)
            {
                return true;
            }

            isOccupy = false;
            EventMapObjectNotMono.NeedUpdate = true;
            return isOccupy;
        }
		
    }
}
