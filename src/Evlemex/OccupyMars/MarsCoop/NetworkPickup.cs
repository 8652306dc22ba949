/*
 * Pairs a Mirror network object with a client-local ItemPickup that players drag. The local pickup
 * is either spawned from the prefab when the client starts or adopted from a dropped pickup. Its
 * drag events ask for authority, record the holder in a synced id and, on release, tell every
 * client where to snap it back to the ground. Clients other than the holder hide their copy while
 * it is held. Destroying the local pickup asks the server to destroy the network object, and
 * stopping the client tears the local copy down.
 */
using Mirror;
using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OpenCoop.PlayerControl;
using Evlemex.OpenCoop.PlayerReflection;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkPickup : NetworkBehaviour, IPlayerControlObject
    {
        /// <summary>
        /// When true, OnStartClient builds the local pickup from the prefab; otherwise a caller
        /// must run InitializeLocalPickup or InitializeFromDropped.
        /// </summary>
        [SerializeField] private bool initializeOnStart;
        [SerializeField] private ItemPickup pickupPrefab;

        public ItemPickup PickupPrefab 
        { 
            get => pickupPrefab;
            set => pickupPrefab = value;
        }

        /// <summary>
        /// The client-local item this object drives; null until one of the two initializers runs,
        /// and always null in batch mode.
        /// </summary>
        private ItemPickup pickup;
        private bool initialized = false;

        private PyramidNetworkRoomManager roomManager;
        PlayerReflectionSystemFacade playerReflectionSystemFacade;

        /// <summary>
        /// Net id of the player holding the pickup, or -1 when nobody does; only server-side
        /// commands write it, and the hook reacts on clients.
        /// </summary>
        [SyncVar(hook = nameof(OnHoldingPlayerUpdated))]
        private int draggingPlayerId = -1;

        public override void OnStartClient()
        {
            if (initializeOnStart) InitializeLocalPickup();
        }

        public void InitializeLocalPickup(bool snapToGround = true)
        {
            // Headless batch-mode builds skip creating the visual pickup.
            if (Application.isBatchMode)
            {
                return;
            }
            pickup = Instantiate(pickupPrefab);
            pickup.transform.position = transform.position;
            pickup.transform.rotation = transform.rotation;
            // Listeners are attached before the pickup can be dragged, so drag and destroy events
            // always reach this object.
            pickup.DragStart.AddListener(onDragStart);
            pickup.DragStop.AddListener(onDragStop);
            pickup.OnDestroyed.AddListener(OnPickupDestroyed);
            // Keeps the copy in this object's scene, so unloading that scene also removes it.
            SceneManager.MoveGameObjectToScene(pickup.gameObject, gameObject.scene);
            pickup.ApplySnapPhysicsSettings();
            // Runs after the position copy so the world-shift offset applies on top of the
            // networked position.
            AdjustWorldShifting();
            initialized = true;

            gameObject.name = "@ NetworkPickup | " + pickup.ItemName;
        }

        /// <summary>
        /// Adopts an existing pickup instead of instantiating one: the local player's id requests
        /// authority and keeps it held, -1 snaps it to the ground, and any other id leaves it
        /// untouched.
        /// </summary>
        public void InitializeFromDropped(ItemPickup droppedPickup, int holdingPlayerId = -1)
        {
            pickup = droppedPickup;
            pickup.DragStart.AddListener(onDragStart);
            pickup.DragStop.AddListener(onDragStop);
            pickup.OnDestroyed.AddListener(OnPickupDestroyed);
            initialized = true;

            if (holdingPlayerId == NetworkClient.localPlayer.netId)
            {
                roomManager.LocalPlayer.GiveAuthority(this);
                return;
            }

            if (holdingPlayerId == -1)
            {
                MarsCoopLog.Log(this, "Snap dropped pickup");
                pickup.ApplySnapPhysicsSettings();
                pickup.SnapToGroundOnPosition(pickup.transform.position);
                return;
            }
        }

        [Command]
        public void CmdUpdateHoldingPlayer(int id)
        {
            draggingPlayerId = id;
        }

        /// <summary>
        /// Release (-1) is ignored here because OnDragStopRpc re-shows and snaps the copy. Example:
        /// the holder becomes 5 while the local netId is 3, so this client disables its copy.
        /// </summary>
        private void OnHoldingPlayerUpdated(int oldValue, int newValue)
        {
            if (newValue == -1) return;
            if (newValue != NetworkClient.localPlayer.netId)
            {
                pickup.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clears the hands state if this client held the pickup, then asks the server to destroy
        /// the network object.
        /// </summary>
        private void OnPickupDestroyed()
        {
            MarsCoopLog.Log(this, "On pickup destroyed");

            if (draggingPlayerId == NetworkClient.localPlayer.netId)
            {
                MarsCoopManager.Instance.NetworkPlayer.ObjectsInHands.UpdateHoldItem(null, null);
            }
            DestroyCmd();
        }

        /// <summary>
        /// requiresAuthority is false so any client, not just the owner, can trigger destruction.
        /// </summary>
        [Command(requiresAuthority = false)]
        private void DestroyCmd()
        {
            NetworkServer.Destroy(gameObject);
        }

        /// <summary>
        /// OnInteract requests authority first, then the hands state records the item name and this
        /// identity.
        /// </summary>
        public void onDragStart()
        {
            MarsCoopLog.Log(this, "Drag start");
            OnInteract();
            MarsCoopManager.Instance.NetworkPlayer.ObjectsInHands.UpdateHoldItem(pickup.ItemToAdd.Name, netIdentity);
        }
        public void onDragStop()
        {
            MarsCoopLog.Log(this, "Drag stop");
            MarsCoopManager.Instance.NetworkPlayer.ObjectsInHands.UpdateHoldItem(null, null);
            // The hands state is cleared even when the pickup is already gone; only the position
            // report needs it.
            if (pickup == null) return;
            OnDragStopCmd(pickup.transform.position);
        }

        /// <summary>
        /// The server relays the final position to every client, then clears the holder; the hook
        /// ignores -1, so the RPC alone restores the copies.
        /// </summary>
        [Command]
        private void OnDragStopCmd(Vector3 worldPosition)
        {
            OnDragStopRpc(worldPosition);
            draggingPlayerId = -1;
        }

        [ClientRpc]
        private void OnDragStopRpc(Vector3 worldPosition)
        {
            // The holder hands authority back; every other client re-shows its hidden copy and
            // snaps it where the holder dropped it.
            if (isOwned)
            {
                roomManager.LocalPlayer.RemoveAuthority(netIdentity);
            }
            else
            {
                pickup.gameObject.SetActive(true);
                pickup.ApplySnapPhysicsSettings();
                pickup.SnapToGroundOnPosition(worldPosition);
            }
        }

        /// <summary>
        /// Subtracts the current world-shift offset. Example: currentX 2, currentY -1, shift 1000
        /// moves the pickup by (-2000, 0, 1000).
        /// </summary>
        public void AdjustWorldShifting()
        {
            if (pickup != null)
                pickup.transform.position -= new Vector3(StandardCords.currentX, 0f, StandardCords.currentY) * StandardCords.shift;//Шифтинг при создании
        }

        public override void OnStopClient()
        {
            if (pickup != null)
            {
                // Unhooks OnPickupDestroyed first, so any OnDestroyed event raised during this
                // teardown does not reach DestroyCmd.
                pickup.OnDestroyed.RemoveListener(OnPickupDestroyed);
                Destroy(pickup.gameObject);
            }

            // The owner tells the hands system that its held item is gone.
            if (isOwned)
            {
                MarsCoopManager.Instance.NetworkPlayer.ObjectsInHands.OnHoldItemDestroyed(netIdentity);
            }
        }

        void OnDestroy()
        {
            // Clears the hands state if the local player was the holder, then unsubscribes all
            // three pickup listeners.
            if (draggingPlayerId == NetworkClient.localPlayer.netId)
            {
                MarsCoopManager.Instance.NetworkPlayer.ObjectsInHands.UpdateHoldItem(null, null);
            }

            pickup.DragStart.RemoveListener(onDragStart);
            pickup.DragStop.RemoveListener(onDragStop);
            pickup.OnDestroyed.RemoveListener(OnPickupDestroyed);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawCube(transform.position, new Vector3(0.5f, 0.5f, 0.5f));
        }

        [Inject]
        public void Inject_IPlayerControlObject(IPlayerReflectionSystemFacade playerReflectionSystemFacade, PyramidNetworkRoomManager roomManager)
        {
            // The as cast leaves the field null if the injected facade is a different
            // implementation.
            this.playerReflectionSystemFacade = playerReflectionSystemFacade as PlayerReflectionSystemFacade;
            this.roomManager = roomManager;
        }

        public NetworkIdentity GetIdentity_IPlayerControlObject()
        {
            return netIdentity;
        }

        public NetworkIdentity networkIdentity_IPlayerControlObject => GetIdentity_IPlayerControlObject();

        public void SimulateStart()
        {
            
        }

        public void SimulateStop()
        {
            
        }

        public void OnHostResponseFalse()
        {
            Debug.LogError("[NetworkPickup] " + gameObject.name + " AUTHORITY RESPONSE FALSE");
        }

        /// <summary>
        /// On success, announces the local player's net id as the new holder through
        /// RespondInteractToAll.
        /// </summary>
        public void OnHostResponse(bool succes)
        {
            SimulateStop();
            if (succes)
            {
                Debug.LogError("[NetworkPickup] " + gameObject.name + " AUTHORITY RESPONSE TRUE");
                RespondInteractToAll(roomManager.LocalPlayer.netId);
            }
            else OnHostResponseFalse();
        }

        [Command]
        public void RespondInteractToAll(uint networkId)
        {
            // The RPC is sent before the id is stored, and the SyncVar change then runs the hook
            // on clients.
            OnReviceRespondInteractToAll(networkId);
            draggingPlayerId = (int)networkId;
        }

        [ClientRpc]
        public void OnReviceRespondInteractToAll(uint networkId)
        {
            // Runs on every client; it falls back to a scene search when injection did not set
            // roomManager, then branches on whether the local player is the new holder.
            ManageInteractRespondGlobal();
            if (roomManager == null)
            {
                Debug.LogError("roomManager_IPlayerControlObject null");
                roomManager = FindObjectOfType<PyramidNetworkRoomManager>();
            }
            if (roomManager.LocalPlayer.netId == networkId)
            {
                ManageInteractRespondSelf();
            }
            else
            {
                ManageInteractRespondAnotherPlayers(networkId);
            }
        }

        public void ManageInteractRespondGlobal()
        {
            
        }

        public void ManageInteractRespondSelf()
        {
            
        }

        public void ManageInteractRespondAnotherPlayers(uint networkId)
        {
            
        }

        public void OnInteract()
        {
            // Same scene-search fallback as the RPC; the authority request then goes to the local
            // player for this object.
            if (roomManager == null)
            {
                Debug.LogError("roomManager_IPlayerControlObject null");
                roomManager = FindObjectOfType<PyramidNetworkRoomManager>();
            }
            if (roomManager.LocalPlayer == null)
            {
                Debug.LogError("roomManager_IPlayerControlObject.LocalPlayer null");
            }
            roomManager.LocalPlayer.GiveAuthority(this);
            SimulateStart();
        }
    }
}
