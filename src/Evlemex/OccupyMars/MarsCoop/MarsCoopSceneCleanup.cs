/*
 * Keeps its object across scene loads and, when MarsCoopManager raises CleanupRequest, disposes
 * the five co-op menu controllers assigned in the inspector. It then destroys a configured list of
 * objects and finally its own object. It starts listening in Start and stops when disabled, so the
 * request is only handled while the component is enabled.
 */
using System;
using System.Collections.Generic;
using Evlemex.OpenCoop;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class MarsCoopSceneCleanup : SerializedMonoBehaviour
    {
        [SerializeField] private List<GameObject> objectsToDestroy;

        // controllers
        [Space]
        [OdinSerialize]
        private IInvitationController invitationController;

        [OdinSerialize]
        private IJoinController joinController;

        [OdinSerialize]
        private IMainMenuController mainMenuController;

        [OdinSerialize]
        private ICreateGameController createGameController;

        [OdinSerialize]
        private ISearchController searchController;

        private void Awake()
        {
            DontDestroyOnLoad(this);
        }

        private void Start()
        {
            MarsCoopManager.CleanupRequest += Cleanup;
        }

        public void Cleanup()
        {
            // A throw from any Dispose is logged and skips the remaining disposals, but the object
            // destruction below still runs.
            try
            {
                CleanupInternal();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            foreach (var obj in objectsToDestroy)
            {
                // Entries that were already destroyed compare equal to null in Unity and are
                // skipped.
                if (obj == null)
                {
                    continue;
                }

                Destroy(obj);
            }

            // Destroying this object disables it, which runs OnDisable and removes the
            // CleanupRequest subscription.
            Destroy(gameObject);
        }

        private void CleanupInternal()
        {
            Debug.LogError("CLEANUP");
            invitationController.Dispose();

            joinController.Dispose();

            mainMenuController.Dispose();

            createGameController.Dispose();

            searchController.Dispose();
        }
        private void OnDisable() {
            MarsCoopManager.CleanupRequest -= Cleanup;
        }
    }
}
