/*
 * Keeps rocks consistent across a Mirror co-op session: clients send commands that run on the
 * server, and the server either changes the rock itself or relays the change to every client
 * through ClientRpcs. Rock removal and stage changes are matched by position, not by network
 * identity: a reported position is compared within distanceMargin against registered rocks, and is
 * also logged so that rocks registering later through OnSpawnedRock get the same outcome.
 * Spawning, damage, hit points, child rocks and pickup amounts are server-driven, and rpcs pass
 * GameObject references that each client resolves to its own copy. The local player's netId, taken
 * from the injected room manager, tags requests so rpcs can tell which client sent them.
 */
using Mirror;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core;
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.MirrorAsset;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Ray = UnityEngine.Ray;

namespace Evlemex.OccupyMars.MarsCoop
{
    [Cheatable(true)]
    public class RockManagerCoop : NetworkBehaviour
    {
        /// <summary>
        /// Chooses what a reported rock position does: NEXTSTAGE moves the matching rock to its
        /// next stage, while any other value destroys it.
        /// </summary>
        [SerializeField]
        private CoopRockManagment coopRockManagment;
        /// <summary>
        /// Rocks registered through OnSpawnedRock; an entry is removed once a destroy or next-stage
        /// rpc matches its position.
        /// </summary>
        [SerializeField]
        private HashSet<BaseRockDestroyer> actualSpawnedRockControllers = new HashSet<BaseRockDestroyer>();
        /// <summary>
        /// Every position reported through the rpcs, kept so that a rock registering afterwards at
        /// the same spot is handled the same way; OnSpawnedRock removes an entry when it matches a
        /// rock.
        /// </summary>
        [SerializeField]
        private List<Vector3> destroyedRocksPositions = new List<Vector3>();
        /// <summary>
        /// Largest distance at which two positions count as the same rock, e.g. a rock at (10,0,0)
        /// matches a report of (10.03,0,0) because 0.03 &lt; 0.05.
        /// </summary>
        [SerializeField]
        private float distanceMargin = 0.05f;
        [SerializeField]
        private List<RockGameObject> rocksGameObjects = new List<RockGameObject>();

        private PyramidNetworkRoomManager pyramidNetworkRoomManager;

        [System.Serializable]
        public class RockGameObject
        {
            public RockType rockType;
            public GameObject rockPrefab;
        }

        /// <summary>
        /// Registers this instance with whichever coop manager singletons exist, so either one may
        /// be missing.
        /// </summary>
        private void Awake()
        {
            if(MarsCoopManager.Instance != null)
            {
                MarsCoopManager.Instance.RockManagerCoop = this;
            }
            if(MarsCoopServerManager.Instance != null)
            {
                MarsCoopServerManager.Instance.RockManagerCoop = this;
            }
        }

        /// <summary>
        /// Zenject supplies the room manager; its LocalPlayer.netId is the id this class sends with
        /// its requests.
        /// </summary>
        [Inject]
        private void Inject(PyramidNetworkRoomManager pyramidNetworkRoomManager)
        {
            this.pyramidNetworkRoomManager = pyramidNetworkRoomManager;
        }


        /// <summary>
        /// requiresAuthority = false lets any client call this on the server, which then relays the
        /// position to all clients.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void AddDestroyedRockPosCommand(Vector3 rockPos, uint connId)
        {
            OnDestroyedRockRPC(rockPos, connId);
        }

        [Command(requiresAuthority = false)]
        public void NextStageRockCommand(Vector3 rockPos, uint connId)
        {
            OnNextStageRockRPC(rockPos, connId);
        }

        /// <summary>
        /// Client entry point when a rock is broken locally; the configured mode decides which
        /// command reports the position.
        /// </summary>
        public void OnDestroyedRockSelf(BaseRockDestroyer baseRockDestroyer ,Vector3 rockPos)
        {

            if (coopRockManagment == CoopRockManagment.NEXTSTAGE)
            {

                NextStageRockCommand(rockPos, pyramidNetworkRoomManager.LocalPlayer.netId);
            }
            else
            {

                AddDestroyedRockPosCommand(rockPos, pyramidNetworkRoomManager.LocalPlayer.netId);
            }
        }

        /// <summary>
        /// Runs on every machine.
        /// </summary>
        /// <param name="rockPos"></param>
        [ClientRpc]
        public void OnDestroyedRockRPC(Vector3 rockPos, uint connectionId)
        {
            // Matching uses the rock's starting position when it has one, otherwise its current
            // transform position, so a rock that has moved can still be found where it began.
            Vector3 s;
            foreach (var actualSpawnedController in actualSpawnedRockControllers)
            {
                s = actualSpawnedController.StartingPosition.HasValue ? actualSpawnedController.StartingPosition.Value.position : actualSpawnedController.transform.position;

                if (Vector3.Distance(rockPos, s) < distanceMargin)
                {
                    Destroy(actualSpawnedController.gameObject);
                    // Removing from the set while enumerating it is only allowed because the loop
                    // breaks straight away; continuing would throw an InvalidOperationException.
                    actualSpawnedRockControllers.Remove(actualSpawnedController);
                    break;
                }

            }

            // The position is logged whether or not a rock matched, so a rock that registers later
            // within the margin is destroyed in OnSpawnedRock.
            destroyedRocksPositions.Add(rockPos);
        }


        [ClientRpc]
        public void OnNextStageRockRPC(Vector3 rockPos, uint connectionId)
        {
            // The client that reported the stage change returns here, so on that machine neither
            // the advance nor the position record happens.
            if (connectionId == pyramidNetworkRoomManager.LocalPlayer.netId)
            {
                return;
            }

            Vector3 s;
            foreach (var actualSpawnedController in actualSpawnedRockControllers)
            {
                s = actualSpawnedController.StartingPosition.HasValue ? actualSpawnedController.StartingPosition.Value.position : actualSpawnedController.transform.position;

                if (Vector3.Distance(rockPos, s) < distanceMargin )
                {
                    actualSpawnedController.MoveToNextStage();
                    actualSpawnedRockControllers.Remove(actualSpawnedController);
                    break;
                }

            }

            destroyedRocksPositions.Add(rockPos);
        }

        public void OnSpawnedRock(BaseRockDestroyer rockDestroyer)
        {
            // Uses the same position choice as the rpcs, so reported and registered positions are
            // compared on the same basis.
            Vector3 spawnedPos = rockDestroyer.StartingPosition.HasValue ? rockDestroyer.StartingPosition.Value.position : rockDestroyer.transform.position;

            if (coopRockManagment == CoopRockManagment.NEXTSTAGE)
            {
                // Each logged position is used up by at most one rock: RemoveAt plus break means
                // that two rocks at one spot need two reports.
                for (int i = 0; i < destroyedRocksPositions.Count; i++)
                {
                    if (Vector3.Distance(spawnedPos, destroyedRocksPositions[i]) < distanceMargin)
                    {
                        destroyedRocksPositions.RemoveAt(i);

                        rockDestroyer.MoveToNextStage();
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < destroyedRocksPositions.Count; i++)
                {
                    if (Vector3.Distance(spawnedPos, destroyedRocksPositions[i]) < distanceMargin)
                    {
                        destroyedRocksPositions.RemoveAt(i);

                        Destroy(rockDestroyer.gameObject);
                        break;
                    }
                }
            }
            // The rock is registered after the check, so the destroy and next-stage rpcs can find
            // it later.
            actualSpawnedRockControllers.Add(rockDestroyer);
        }


        [Client]
        public void RequestRockSpawnClient(RockType rockTypeToSpawn, Vector3 spawnPos, Quaternion spawnRot, Vector3 scale, int resourcesInt)
        {
            // Sending a command needs an active client connection; otherwise the request is
            // dropped with a warning.
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void Pyramid.OccupyMars.MarsCoop.RockManagerCoop::RequestRockSpawnClient(Pyramid.OccupyMars.MarsCoop.RockType,UnityEngine.Vector3,UnityEngine.Quaternion,UnityEngine.Vector3,System.Int32)' called when client was not active");
                return;
            }
            Debug.Log("RockManagerCoop spawnedRockControllersCount: " + actualSpawnedRockControllers.Count);
            // The rock type travels as an int and the player's identity is sent along so the
            // server can give that player authority over the new rock.
            RequestRockSpawnCMD((int)rockTypeToSpawn, spawnPos, spawnRot, scale, resourcesInt, pyramidNetworkRoomManager.LocalPlayer.netIdentity);
        }

        [Command(requiresAuthority = false)]
        private void RequestRockSpawnCMD(int rockTypeInt, Vector3 spawnPos, Quaternion spawnRot, Vector3 scale, int resourcesInt, NetworkIdentity playerNetId)
        {
            // If no prefab is listed for the type, nothing is spawned and no rpc is sent.
            GameObject g = GetRockToSpawn((RockType)rockTypeInt);
            if(g != null)
            {
                GameObject gGO = GameObject.Instantiate(g, spawnPos, spawnRot);
                gGO.transform.localScale = scale;
                
                // The object is spawned before the rpc below, because Mirror sends a GameObject
                // argument as its network identity and clients must already know it.
                NetworkServer.Spawn(gGO);
                var rockController = gGO.GetComponent<RockDestroyerController>();
                rockController.resources = (RockResources)resourcesInt;
                rockController.FakeInit();

                var netId = gGO.GetComponent<NetworkIdentity>();
                // Any existing owner is cleared before the requesting player's connection is made
                // the owner.
                netId.RemoveClientAuthority();
                netId.AssignClientAuthority(playerNetId.connectionToClient);

                // Call rpc to register new rock in other machines as well
                SpawnedRockInitRPC(gGO, resourcesInt);
            }
        }

        private GameObject GetRockToSpawn(RockType rockType)
        {
            // Returns the first entry whose type matches, so a duplicate type later in the list is
            // never used.
            for (int y = 0; y < rocksGameObjects.Count; y++)
            {
                if (rocksGameObjects[y].rockType == rockType)
                {
                    return rocksGameObjects[y].rockPrefab;
                }
            }

            return null;
        }

        [ClientRpc]
        private void SpawnedRockInitRPC(GameObject rockGO, int resourcesInt)
        {
            RockDestroyerController rockController = rockGO.GetComponent<RockDestroyerController>();
            rockController.resources = (RockResources)resourcesInt;
            rockController.FakeInit();
            rockController.OnServerSpawned();
        }


        [Command(requiresAuthority = false)]
        public void ApplyDmgCMD(GameObject rockGO, float damageAmount)
        {
            var rockController = rockGO.GetComponent<BaseRockDestroyer>();

            // Damage is applied on the server only, and the resulting HP is broadcast so every
            // client overwrites its value.
            rockController.applyDamage(damageAmount, UltimateSurvival.EntityEventHandler.DamageType.Intentional, null);

            SyncRockHpRPC(rockGO, rockController.HP);
        }

        [Command(requiresAuthority = false)]
        public void ApplyDmgToRockChildCMD(GameObject parentRockGO, int childIndex, float damageAmount, int damageType, uint playerNetId)
        {
			if (parentRockGO == null)
			{
				return;
			}
			var rockController = parentRockGO.GetComponent<RockDestroyerController>();
            // Stops on a missing controller, a missing child or a child that is already at 0 HP,
            // so damage to an already broken child neither awards nor syncs again.
            if(rockController == null || rockController.SmallRocks[childIndex] == null || rockController.SmallRocks[childIndex].HP <= 0f)
            {
				return;
            }

            // Predicts the result of this hit before applying it, e.g. HP 5 and damage 7 gives -2,
            // so the award rpc is sent once, for the hit that breaks the child.
            if(rockController.SmallRocks[childIndex].HP - damageAmount <= 0f)
            {
                AwardForDrillingRockChildRPC(parentRockGO, childIndex, damageType, playerNetId);
            }
            rockController.SmallRocks[childIndex].applyDamage(damageAmount, (UltimateSurvival.EntityEventHandler.DamageType)damageType, null);

            SyncRockChildHpRPC(parentRockGO, childIndex, rockController.SmallRocks[childIndex].HP);
        }

        [ClientRpc]
        public void SyncRockHpRPC(GameObject rockGO, float hpAmount)
        {
            var rockController = rockGO.GetComponent<BaseRockDestroyer>();

            rockController.HP = hpAmount;
        }

        [ClientRpc]
        public void SyncRockChildHpRPC(GameObject parentRockGO, int childIndex, float HP)
        {
			if (parentRockGO == null)
			{
				return;
			}

			var rockController = parentRockGO.GetComponent<RockDestroyerController>();
            // A child that has already been removed on this client is skipped instead of being
            // given HP.
            if(rockController.SmallRocks[childIndex] != null)
            {
                rockController.SmallRocks[childIndex].HP = HP;
            }
        }

        [ClientRpc]
        public void DetachRockChildRPC(GameObject parentRockGO, int childIndex)
        {
			if (parentRockGO == null)
			{
				return;
			}

			var rockController = parentRockGO.GetComponent<RockDestroyerController>();

            rockController.DetachChildRockAtIndex(childIndex);
        }

        [Command(requiresAuthority = false)]
        public void GiveAuthorityToPlayer(NetworkIdentity player, NetworkIdentity rock, NetworkConnectionToClient sender = null)
        {
            // Mirror fills in sender with the calling connection, so a client can only claim
            // authority for its own player, and only over an object that has a BaseRockDestroyer.
            if (player.connectionToClient != sender || rock.GetComponent<BaseRockDestroyer>() == null)
            {
                return;
            }
            rock.RemoveClientAuthority();
            rock.AssignClientAuthority(player.connectionToClient);
        }

        /// <summary>
        /// Plain wrapper around the rpc; it must run on the server for the rpc to reach the
        /// clients.
        /// </summary>
        public void DisableRockChild(GameObject parentRockGO, int childIndex)
        {
            DisableRockChildRPC(parentRockGO, childIndex);
        }

        [ClientRpc]
        public void DisableRockChildRPC(GameObject parentRockGO, int childIndex)
        {
			if (parentRockGO == null)
			{
				return;
			}

			RockDestroyerController rockController = parentRockGO.GetComponent<RockDestroyerController>();

            rockController.DestroyRockChildAtIndex(childIndex);
        }
        public void SyncMineableResourcesAmount(RockPickup rockPickup, int amount)
        {
            // Sets the amount on this machine first, then sends it to every client.
            rockPickup.ItemToAdd.CurrentInStack = amount;

            SyncMineableResourcesAmountRPC(rockPickup.gameObject, amount);
        }

        [ClientRpc]
        public void SyncMineableResourcesAmountRPC(GameObject resourceGO, int amount)
        {
            RockPickup rockPickup = resourceGO.GetComponent<RockPickup>();

            rockPickup.ItemToAdd.CurrentInStack = amount;
        }

        [ClientRpc]
        public void SplitRockRpc(GameObject parentRockGO, int rockAIndex, int rockBIndex)
        {
            RockDestroyerController rockController = parentRockGO.GetComponent<RockDestroyerController>();

            // Clients split the parent rock at the same two child indexes the server sent.
            rockController.SplitRockWithIndexes(rockAIndex, rockBIndex);
        }

        [ClientRpc]
        public void OnMinedRockRpc(GameObject parentRockGO, int childIndex)
        {
            RockDestroyerController rockController = parentRockGO.GetComponent<RockDestroyerController>();

            rockController.OnMinedRockAtIndex(childIndex);
        }

		[ClientRpc]
		private void AwardForDrillingRockChildRPC(GameObject parentRockGO, int childIndex, int damageType, uint playerNetId)
		{
            // Every client gets this rpc, but only the one whose local player has the damaging
            // player's netId runs the award.
            if(MarsCoopManager.Instance.LocalPlayer.NetworkPlayer.netId == playerNetId)
            {
				RockDestroyerController rockController = parentRockGO.GetComponent<RockDestroyerController>();

				rockController.AwardForDrilling(childIndex, damageType);
			}
		}
    }
}
