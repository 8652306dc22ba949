/*
 * Turns items the local player drops into pickups that every client shares. Once this object's
 * client gains authority, it listens for drops. Each drop queues the local ItemPickup, records its
 * property values and whether it came from the selected hotbar slot, and asks the server to spawn
 * a NetworkPickup at the drop position. The server then sends an RPC to all clients. The owner
 * pairs that RPC with the oldest queued local pickup. Every other client rebuilds the item from
 * its name, stack size and property values before initializing the network pickup.
 */
using Mirror;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Evlemex.OpenCoop.MirrorAsset;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    // Mirror networked wrapper around ItemDropHandler.
    public class NetworkItemDropper : NetworkBehaviour
    {
        /// <summary>
        /// When unassigned, the server command spawns nothing and sends no RPC.
        /// </summary>
        [SerializeField] private NetworkPickup networkPickupPrefab;

        private EvlemexNetworkRoomManager evlemexNetworkRoomManager;

        // Items dropped locally, waiting to be set up as network pickups.
        Queue<ItemPickup> pickupsToInitialize = new Queue<ItemPickup>();

        private void Awake()
        {
            // Looked up once so the RPC can pass it to every spawned network pickup.
            evlemexNetworkRoomManager =
                FindObjectOfType<EvlemexNetworkRoomManager>();
        }

        // Called on the owning client when it gains authority.
        public override void OnStartAuthority()
        {
            // Only the owning client subscribes, so each drop is sent once, by that player's own
            // object.
            InventoryController.Instance.ItemDropHandler.OnItemDropped += OnItemDropped;
        }

        // Called on the owning client when it loses authority.
        public override void OnStopAuthority()
        {
            InventoryController.Instance.ItemDropHandler.OnItemDropped -= OnItemDropped;
        }

        /// <summary>
        /// Removing a handler that was never added does nothing for a C# event, so this runs
        /// without effect on copies that never subscribed.
        /// </summary>
        private void OnDestroy()
        {
            // Guard against the case where OnStopAuthority did not run.
            InventoryController.Instance.ItemDropHandler.OnItemDropped -= OnItemDropped;
        }

        // Called on the owning client when the local player drops an item.
        [Client]
        private void OnItemDropped(GameObject item)
        {
            MarsCoopLog.Log(this, "On Item Dropped", MarsCoopLog.LogColor.Cyan);

            // The id of the player holding the object if this is an item the player was holding (-1 if not).
            int holdingPlayerId = -1;

            ItemPickup pickup = item.GetComponent<ItemPickup>();

            // Dropped objects without an ItemPickup are ignored, and nothing is queued or sent.
            if (pickup == null)
            {
                return;
            }

            Slot currentSlot = InventoryController.Instance.hotbar.GetSelectedSlot();

            // Check if the currently selected slot in the hotbar was the one from which the item was dropped.
            if (currentSlot != null && currentSlot.CurrentItem != null && pickup.ItemToAdd == currentSlot.CurrentItem)
            {
                // The netId is cast to int so that -1 can mean "not held"; a player with netId 5
                // sends 5.
                holdingPlayerId = (int)NetworkClient.localPlayer.netId;
                MarsCoopManager.Instance.NetworkPlayer.ObjectsInHands.UpdateHoldItem(pickup.ItemToAdd.Name, netIdentity);
            }

            List<NetworkValue> networkValues = new List<NetworkValue>();
            // The property values are converted to NetworkValue so they can be serialized into the
            // command.
            foreach(ItemProperty.Value v in pickup.ItemToAdd.CurrentPropertyValues)
            {
                networkValues.Add(new NetworkValue(v));
            }

            // This is queued before the command so the matching RPC can dequeue it later. The
            // pairing assumes RPCs return in the same order as the commands were sent.
            pickupsToInitialize.Enqueue(pickup);

            // Request the server to create a network version of the dropped item.
            // Pass the item's dropped position so the server does not recompute it independently.
            CmdSpawnNetworkPickable(item.transform.position, pickup.ItemToAdd.Name, pickup.ItemToAdd.CurrentInStack, networkValues, holdingPlayerId);
        }

        [Command]
        private void CmdSpawnNetworkPickable(Vector3 worldPos, string itemName, int stackSize, List<NetworkValue> itemNetworkValues, int holdingPlayerId)
        {
            if (networkPickupPrefab == null)
            {
                return;
            }

            NetworkPickup networkPickup = Instantiate(networkPickupPrefab);
            // The position is set before Spawn so clients receive it in the spawn message.
            networkPickup.transform.position = worldPos;
            NetworkServer.Spawn(networkPickup.gameObject);
            // The RPC is called on this behaviour, so on each client isOwned shows whether that
            // client made the drop.
            NetworkPickableSpawnedRpc(networkPickup, itemName, stackSize, itemNetworkValues, worldPos, holdingPlayerId);
        }

        [ClientRpc]
        private void NetworkPickableSpawnedRpc(NetworkPickup networkPickup, string itemName, int stackSize, List<NetworkValue> itemNetworkValues, Vector3 worldPos, int holdingPlayerId)
        {
            // Inject references into the network pickup on all clients.
            networkPickup.Inject_IPlayerControlObject(null, evlemexNetworkRoomManager);

            ItemPickup pickup;

            // The owner already has the dropped object locally, so it reuses it instead of
            // creating a second one.
            if (base.isOwned)
            {
                pickup = pickupsToInitialize.Dequeue();
            }
            else
            {
                // If a remote client doesn't know the item name, it logs an error and returns, and
                // the network pickup stays uninitialized there.
                if (!InventoryController.Instance.Database.FindItemByName(itemName, out ItemData itemData))
                {
                    MarsCoopLog.LogError(this, $"Item {itemName} not found!");
                    return;
                }

                List<GameObject> outItems = new List<GameObject>();
                GameObject pickupGameObject = InventoryController.Instance.ItemDropHandler.dropItemInWorld(worldPos, itemData, stackSize, ref outItems);
                pickup = pickupGameObject.GetComponent<ItemPickup>();

                for (int i = 0; i < itemNetworkValues.Count; i++)
                {
                    MarsCoopLog.Log(this, $"property {i} {itemNetworkValues[i].ValueName} {itemNetworkValues[i].Type}", MarsCoopLog.LogColor.Cyan);
                }

                // Each received value is written into the property of the same name, so the
                // rebuilt item matches the owner's.
                foreach (var value in itemNetworkValues)
                {
                    var itemProperty = pickup.ItemToAdd.GetPropertyValue(value.ValueName);
                    NetworkValue.SetItemPropertyValueFromNetworkValue(value, itemProperty);
                }
            }

            // Both branches arrive here with a local pickup. A holdingPlayerId of -1 means the
            // item was not in the dropper's hands.
            networkPickup.InitializeFromDropped(pickup, holdingPlayerId);
        }
    }
}
