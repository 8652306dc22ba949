/*
 * A ScriptableObject asset that describes one map event: the prefab to place, its ID, the spawn
 * trigger and timer window, loot and distance settings, and the cast shape used to test whether a
 * spot is free. The three countdown methods pass each signal on to every timeable request, in list
 * order.
 */
using Evlemex.OccupyMars.QuestEventSystem.EventRaycaster;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    [System.Serializable]
	[CreateAssetMenu(fileName = "MapEventData", menuName = "MapEvents/EventData")]
	public class EventData : ScriptableObject
	{
		public GameObject mapEvent;
		public int eventID;
		
        /// <summary>
        /// The list starts empty, so the countdown loops do nothing when no requests are set.
        /// </summary>
        public List<EventSpawner.Additional.TimeRequests.TimeableRequest> timeableRequests = new List<EventSpawner.Additional.TimeRequests.TimeableRequest>();

		public SpawnTrigger spawnTrigger;
		public int minSpawnTime;
		public int maxSpawnTime;
		public int currentTimer;
		
		public bool useLimitedLoot;

		public SpawnDistance spawnDistance;
		public Vector2 Tile;

		public RaycastType raycastType;
		/// <summary>
		/// Only read when raycastType is Sphere; boxHalfExtents is read only for Box, and its 0.5
		/// defaults give a 1×1×1 box.
		/// </summary>
		public float sphereRadius = 1f;
		public Vector3 boxHalfExtents = new Vector3(0.5f, 0.5f, 0.5f);

		public void OnOneHourBeforeSpawn()
        {
            foreach(var request in timeableRequests)
            {
                request.OnOneHourBeforeSpawn();
            }
        }
        public void OnThreeHoursBeforeSpawn()
        {
            foreach (var request in timeableRequests)
            {
                request.OnThreeHoursBeforeSpawn();
            }
        }
        public void OnSixHoursBeforeSpawn()
        {
            foreach (var request in timeableRequests)
            {
                request.OnSixHoursBeforeSpawn();
            }
        }
	}
}
