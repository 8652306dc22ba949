/*
 * Scene-persistent singleton that holds the item database, the active RockManagerCoop and a
 * name-to-prefab table for rock resource pickups. Its presence is what marks the process as a
 * co-op server.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class MarsCoopServerManager : MonoBehaviour
    {
        [Serializable]
        public struct RockResource
        {
            public string resourceName;
            public GameObject rockResourcePrefab;
        }

        private static MarsCoopServerManager instance;
        public static MarsCoopServerManager Instance => instance;

        private RockManagerCoop rockManagerCoop;

        [SerializeField] private ItemDatabase database;
        
        public List<RockResource> rockResources = new();

        public RockManagerCoop RockManagerCoop
        {
            get => rockManagerCoop;
            set => rockManagerCoop = value;
        }

        public ItemDatabase Database => database;

        /// <summary>
        /// Unity objects compare equal to null once destroyed, so this is false both before any
        /// manager has awoken and after the manager is destroyed.
        /// </summary>
        public static bool IsCoopServer => instance != null;

        private void Awake()
        {
            DontDestroyOnLoad(this);
            // If another manager wakes later, it replaces this instance, so the last one wins.
            instance = this;
        }

        public GameObject GetResourcePickupGameObject(string resourceName)
        {
            Debug.Log("MarsCoopServerManager GetResourcePickupGameObject");
            GameObject resourceGameObject = null;
            // A linear search by exact, case-sensitive name that returns the first match, or null
            // when none matches. For entries Iron and Ice, asking for Ice returns the second
            // prefab.
            for (int i = 0; i < rockResources.Count; i++)
            {
                if (rockResources[i].resourceName.Equals(resourceName))
                {
                    resourceGameObject = rockResources[i].rockResourcePrefab;
                    break;
                }
            }

            return resourceGameObject;
        }
    }
}
