/*
 * Coordinates networked outpost registration and loot pickups. Outposts register with the server
 * by absolute position, and only the first registrant's index is kept. Each marker list records
 * outposts that have already spawned items or specific loot. Positions count as the same when they
 * lie within distanceMargin. Static queues collect requests made before this behaviour is active,
 * and OnStartClient replays them as server commands.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using Mirror;

namespace Evlemex.OccupyMars.MarsCoop {
	public class MarsCoopOutpostManager : NetworkBehaviour {
		/// <summary>
		/// Local registration requests that wait for the server's reply. ManagePendingOutpost
		/// matches a reply to an entry by position.
		/// </summary>
		private List<PendingOutpostInfo> pendingOutposts = new List<PendingOutpostInfo>();
		private List<OutpostInfo> spawnedOutposts = new List<OutpostInfo>();

		private List<Vector3> outpostsWithSpawnedItems = new List<Vector3>();
		/// <summary>
		/// Static so that static callers can record markers before any instance exists. It is also
		/// read by the server command, which skips loot for outposts listed here.
		/// </summary>
		private static List<Vector3> outpostsWithSpawnedSpecificLoot = new List<Vector3>();
		
		private static List<Vector3> spawnPositions = new List<Vector3>();
		private static List<LootToSpawn> lootsToSpawn = new List<LootToSpawn>();
		private static List<SpecificLootSpawnInfo> specificLootToSpawn = new List<SpecificLootSpawnInfo>();

		[SerializeField]
		private float distanceMargin = 0.1f;

		[SerializeField]
		private GameObject lootPickup;

		/// <summary>
		/// Set by OnOutpostStartedSpawningSpecificLootStatic and stamped into every entry queued
		/// afterwards. The start call must therefore come before an outpost's
		/// RequestSpecificLootSpawnStatic calls.
		/// </summary>
		private static Vector3 currentSpawningOutpostPos;

		private void Awake() {
			// Only the first instance becomes the coop manager's OutpostManager.
			if (MarsCoopManager.Instance != null && MarsCoopManager.Instance.OutpostManager == null) {
				MarsCoopManager.Instance.OutpostManager = this;
			}
		}

		public override void OnStartClient() {
			// Replays queued markers first, so the server skips loot for outposts already marked
			// before any queued spawn request reaches it.
			foreach (Vector3 outpostPos in outpostsWithSpawnedSpecificLoot) {
				OnOutpostSpawnedSpecificLootCMD(outpostPos);
			}

			SpawnPendingLoot();
			
			foreach (PendingOutpostInfo pendingOutpost in pendingOutposts) {
				RequestOutpostRegistrationCMD(pendingOutpost.outpostInfo.index, pendingOutpost.outpostInfo.absPosition);
			}
		}

		/// <summary>
		/// Sends queued plain loot, then queued specific loot grouped by outpost. For entries
		/// A(o1), B(o1), C(o2), it requests A, then B with no marker, then marks o1 because C's
		/// outpost differs, and then requests C.
		/// </summary>
		private void SpawnPendingLoot() {
			foreach (LootToSpawn lootToSpawn in lootsToSpawn) {
				RequestItemSpawnCMD(lootToSpawn.itemName, lootToSpawn.spawnPosition);
			}
			lootsToSpawn.Clear();

			if (specificLootToSpawn.Count == 0) {
				return;
			}
			
			SpecificLootSpawnInfo firstItem = specificLootToSpawn[0];
			Vector3 currentOutpostPos = firstItem.outpostPos;
			Vector3 outpostPos;
			
			RequestSpecificLootSpawnCMD(firstItem.spawnPos, firstItem.outpostPos);
			specificLootToSpawn.RemoveAt(0);
			
			foreach (SpecificLootSpawnInfo itemToSpawn in specificLootToSpawn) {
				outpostPos = currentOutpostPos;
				currentOutpostPos = itemToSpawn.outpostPos;
				
				// A change of outpost beyond the margin closes the previous group by sending a
				// marker for that outpost.
				if (Vector3.Distance(currentOutpostPos, outpostPos) > distanceMargin) {
					OnOutpostSpawnedSpecificLootCMD(outpostPos);
				}
				
				RequestSpecificLootSpawnCMD(itemToSpawn.spawnPos, itemToSpawn.outpostPos);
			}
			specificLootToSpawn.Clear();
		}

		/// <summary>
		/// Only queues the request; SpawnPendingLoot sends it once the client starts.
		/// </summary>
		public static void RequestItemSpawnStatic(string itemName, Vector3 spawnPos) {
			spawnPositions.Add(spawnPos);
			lootsToSpawn.Add(new LootToSpawn(itemName, spawnPos));
		}

		public static void RequestSpecificLootSpawnStatic(string itemName, Vector3 spawnPos) {
			specificLootToSpawn.Add(new SpecificLootSpawnInfo(spawnPos, currentSpawningOutpostPos, itemName));
		}

		/// <summary>
		/// Sends at once when active, otherwise queues for OnStartClient.
		/// </summary>
		public void RequestItemSpawnClient(string itemName, Vector3 spawnPos) {
			if (isActiveAndEnabled) {
				RequestItemSpawnCMD(itemName, spawnPos);
			}
			else {
				lootsToSpawn.Add(new LootToSpawn(itemName, spawnPos));
				spawnPositions.Add(spawnPos);
			}
		}

		[Command(requiresAuthority = false)]
		private void RequestItemSpawnCMD(string itemName, Vector3 spawnPos) {
			// Runs on the server and looks the item up in the server's database. An unknown item
			// or one without a world object spawns nothing.
			MarsCoopServerManager.Instance.Database.FindItemByName(itemName, out ItemData itemData);

			if (itemData == null || itemData.WorldObject == null) {
				return;
			}

			GameObject newPickup = Instantiate(lootPickup, spawnPos, Quaternion.identity);
			newPickup.GetComponent<NetworkPickup>().PickupPrefab = itemData.WorldObject.GetComponent<ItemPickup>();
			// Spawning comes before the RPC, so clients can resolve the GameObject argument.
			NetworkServer.Spawn(newPickup);
			SyncLootPickupRPC(newPickup, itemName);
		}

		[Command(requiresAuthority = false)]
		private void RequestSpecificLootSpawnCMD(Vector3 spawnPos, Vector3 outpostPos) {
			// Outposts already in the marker list get no further loot.
			foreach (Vector3 outpostWithSpawnedLoot in outpostsWithSpawnedSpecificLoot) {
				if (Vector3.Distance(outpostWithSpawnedLoot, outpostPos) < distanceMargin) {
					return;
				}
			}
			
			GameObject newPickup = Instantiate(lootPickup, spawnPos, Quaternion.identity);
			MarsCoopServerManager.Instance.Database.FindItemByName("Potato", out ItemData itemData);
			newPickup.GetComponent<NetworkPickup>().PickupPrefab = itemData.WorldObject.GetComponent<ItemPickup>();
			NetworkServer.Spawn(newPickup);
			SyncLootPickupRPC(newPickup, "Potato");
		}

		public int GetIdForSpawnedOutpost(Vector3 outpostAbsPos) {
			for (int i = 0; i < spawnedOutposts.Count; i++) {
				if (Vector3.Distance(spawnedOutposts[i].absPosition, outpostAbsPos) < distanceMargin) {
					return spawnedOutposts[i].index;
				}
			}

			// Returns -1 when no registered outpost lies within the margin.
			return -1;
		}

		public void RequestOutpostRegistration(MMOutPostRandomizer outpostRandomizer, int potentialIndex) {
			OutpostInfo outpostInfo = new OutpostInfo(potentialIndex, StandardCords.GetAbsolutePosition(outpostRandomizer.transform.position, false));
			PendingOutpostInfo pendingOutpostInfo = new PendingOutpostInfo(outpostRandomizer, outpostInfo);
			
			// The entry is always kept. If inactive, the command is sent later by OnStartClient.
			pendingOutposts.Add(pendingOutpostInfo);
			
			if (isActiveAndEnabled) {
				RequestOutpostRegistrationCMD(potentialIndex, outpostInfo.absPosition);
			}
		}
		
		[Command(requiresAuthority = false)]
		private void RequestOutpostRegistrationCMD(int index, Vector3 absOutpostPos) {
			// The first registration at a position wins. Later requests get a failure reply
			// carrying the existing index, so every client builds that outpost with the same
			// index.
			foreach (OutpostInfo spawnedOutpost in spawnedOutposts) {
				if (Vector3.Distance(spawnedOutpost.absPosition, absOutpostPos) < distanceMargin) {
					OutpostRegistrationFailureRPC(spawnedOutpost.index, absOutpostPos);
					return;
				}
			}
			
			OutpostInfo newOutpostInfo = new OutpostInfo(index, absOutpostPos);
			spawnedOutposts.Add(newOutpostInfo);
			OutpostRegistrationSuccessRPC(index, absOutpostPos);
		}
		
		[ClientRpc]
		public void OutpostRegistrationSuccessRPC(int registratedIndex, Vector3 absOutpostPos) {
			spawnedOutposts.Add(new OutpostInfo(registratedIndex, absOutpostPos));
			ManagePendingOutpost(registratedIndex, absOutpostPos);
		}
		
		[ClientRpc]
		public void OutpostRegistrationFailureRPC(int existingIndex, Vector3 absOutpostPos) {
			ManagePendingOutpost(existingIndex, absOutpostPos);
		}

		/// <summary>
		/// Only a client holding a pending entry at this position instantiates the outpost. The
		/// entry is removed and the loop returns at once, so enumeration does not continue after
		/// the list changes.
		/// </summary>
		private void ManagePendingOutpost(int index, Vector3 absOutpostPos) {
			foreach (PendingOutpostInfo pendingOutpost in pendingOutposts) {
				if (Vector3.Distance(pendingOutpost.outpostInfo.absPosition, absOutpostPos) < distanceMargin) {
					pendingOutposts.Remove(pendingOutpost);
					pendingOutpost.outpostRandomizer.InstantiateOutpost(index, true);
					return;
				}
			}
		}
		
		[Command(requiresAuthority = false)]
		private void OnOutpostSpawnedItemsCMD(Vector3 outpostPos) {
			// Recorded on the server and again on every client by the RPC. Repeated entries leave
			// CanOutpostSpawnItems' answer unchanged.
			outpostsWithSpawnedItems.Add(outpostPos);
			OnOutpostSpawnedItemsRPC(outpostPos);
		}

		public void OnOutpostSpawnedItems(Vector3 outpostPos) {
			OnOutpostSpawnedItemsCMD(outpostPos);
		}

		[ClientRpc]
		private void OnOutpostSpawnedItemsRPC(Vector3 outpostPos) {
			outpostsWithSpawnedItems.Add(outpostPos);
		}

		public static void OnOutpostStartedSpawningSpecificLootStatic(Vector3 outpostPos) {
			currentSpawningOutpostPos = outpostPos;
		}

		/// <summary>
		/// Sends at once when active, otherwise queues for OnStartClient.
		/// </summary>
		public void OnOutpostSpawnedSpecificLoot(Vector3 outpostPos) {
			if (isActiveAndEnabled) {
				OnOutpostSpawnedSpecificLootCMD(outpostPos);
			}
			else {
				outpostsWithSpawnedSpecificLoot.Add(outpostPos);
			}
		}
		
		public static void OnOutpostSpawnedSpecificLootStatic(Vector3 outpostPos) {
			outpostsWithSpawnedSpecificLoot.Add(outpostPos);
		}
		
		[Command(requiresAuthority = false)]
		private void OnOutpostSpawnedSpecificLootCMD(Vector3 outpostPos) {
			outpostsWithSpawnedSpecificLoot.Add(outpostPos);
			OnOutpostSpawnedSpecificLootRPC(outpostPos);
		}
		
		[ClientRpc]
		private void OnOutpostSpawnedSpecificLootRPC(Vector3 outpostPos) {
			// Skips positions already marked, such as on a host where the command has just added
			// them.
			if (CanOutpostSpawnSpecificLootStatic(outpostPos)) {
				outpostsWithSpawnedSpecificLoot.Add(outpostPos);
			}
		}

		/// <summary>
		/// True only when no marked outpost lies within distanceMargin. For example, with a margin
		/// of 0.1, a position 0.05 away counts as already spawned.
		/// </summary>
		public bool CanOutpostSpawnItems(Vector3 outpostPos) {
			for (int i = 0; i < outpostsWithSpawnedItems.Count; i++) {
				if (Vector3.Distance(outpostPos, outpostsWithSpawnedItems[i]) < distanceMargin) {
					return false;
				}
			}

			return true;
		}

		public bool CanOutpostSpawnSpecificLootStatic(Vector3 outpostPos) {
			for (int i = 0; i < outpostsWithSpawnedSpecificLoot.Count; i++) {
				if (Vector3.Distance(outpostPos, outpostsWithSpawnedSpecificLoot[i]) < distanceMargin) {
					return false;
				}
			}

			return true;
		}

		[ClientRpc]
		public void SyncLootPickupRPC(GameObject lootGO, string lootName) {
			// Each client resolves the prefab from its own inventory database by name, because the
			// server only sets PickupPrefab on its own copy.
			MonoSingleton<InventoryController>.Instance.Database.FindItemByName(lootName, out ItemData itemData);
			NetworkPickup networkPickup = lootGO.GetComponent<NetworkPickup>();

			networkPickup.PickupPrefab = itemData.WorldObject.GetComponent<ItemPickup>();
			networkPickup.InitializeLocalPickup(false);
		}
		
		[System.Serializable]
		public class SpecificLootSpawnInfo {
			public string itemName;
			public Vector3 spawnPos;
			public Vector3 outpostPos;
			
			public SpecificLootSpawnInfo(Vector3 spawnPos, Vector3 outpostPos, string itemName) {
				this.spawnPos = spawnPos;
				this.outpostPos = outpostPos;
				this.itemName = itemName;
			}
		}
		
		[System.Serializable]
		public class LootToSpawn {
			public string itemName;
			public Vector3 spawnPosition;
			
			public LootToSpawn(string itemName, Vector3 spawnPosition) {
				this.itemName = itemName;
				this.spawnPosition = spawnPosition;
			}
		}

		[System.Serializable]
		public class PendingOutpostInfo {
			public MMOutPostRandomizer outpostRandomizer;
			public OutpostInfo outpostInfo;

			public PendingOutpostInfo(MMOutPostRandomizer outpostRandomizer, OutpostInfo outpostInfo) {
				this.outpostRandomizer = outpostRandomizer;
				this.outpostInfo = outpostInfo;
			}
		}

		[System.Serializable]
		public class OutpostInfo {
			public int index;
			public Vector3 absPosition;

			public OutpostInfo(int index, Vector3 absPosition) {
				this.index = index;
				this.absPosition = absPosition;
			}
		}
	}
}
