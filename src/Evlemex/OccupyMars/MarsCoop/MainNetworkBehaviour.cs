/*
 * Base for networked objects whose control passes between players through authority. A local
 * interaction, either OnInteract or OutsideAuthorityRequest from a child listener, asks the local
 * room player for authority and calls SimulateStart. The host's answer arrives in OnHostResponse,
 * which calls SimulateStop and, on success, sends a Command whose ClientRpc tells every client who
 * now holds the object. A release goes through the room player's RemoveAuthority, and
 * OnStopAuthority relays it to all clients the same way. Child INotifiedWhenPlayerControlsObject
 * components are collected in Awake and told of each grant or release, with separate calls for the
 * acting client and for everyone else.
 */
using System.Collections.Generic;
using Devdog.General;
using Devdog.General.ThirdParty.UniLinq;
using Mirror;
using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OpenCoop.PlayerControl;
using Evlemex.OpenCoop.PlayerReflection;
using UnityEngine;
using Zenject;

namespace Evlemex.OccupyMars.MarsCoop
{
    /// <summary>
    /// Class that is a base class for all scripts that should work across the network
    /// </summary>
    public abstract class MainNetworkBehaviour : NetworkBehaviour, IPlayerControlObject
    {
        /// <summary>
        /// Set on a client when an RPC reports that another player gained authority, and cleared
        /// when any stop-authority RPC arrives.
        /// </summary>
        public bool SomeoneElseHasAuthority { get; private set; }

        /// <summary>
        /// Should be used in OnDestroy, as important last messages for other clients.
        /// </summary>
        public override void OnStopAuthority()
        {
            // Sends the local player's netId as the previous owner, so that each client's RPC can
            // compare it with its own local player.
            CmdNotifyOthersOnStopAuthority(NetworkClient.localPlayer.netId);
        }
        /// <summary>
        /// Notify server that you stopped authority, server sends it to other players.
        /// </summary>
        [Command(requiresAuthority = false)]
        protected virtual void CmdNotifyOthersOnStopAuthority(uint previousOwner)
        {
            // The server only relays the id to all clients. The command is declared without an
            // authority requirement, so the server accepts it from a client that has already lost
            // ownership.
            RpcNotifyOthersOnStopAuthority(previousOwner);
        }
        [ClientRpc]
        protected virtual void RpcNotifyOthersOnStopAuthority(uint previousOwner)
        {
            // Cleared on every client, including the one that released.
            SomeoneElseHasAuthority = false;
            
            //if you are the one who gives up authority
            if (NetworkClient.localPlayer.netId == previousOwner)
            {
                // The releasing client gets the self callbacks and every other client gets the
                // others callbacks.
                foreach (INotifiedWhenPlayerControlsObject notified in notifiedList)
                {
                    notified.OnAuthorityRemovedRespondSelf();
                }
            }
            //if other player gave up authority
            else
            {
                foreach (INotifiedWhenPlayerControlsObject notified in notifiedList)
                {
                    notified.OnAuthorityRemovedRespondOthers();
                }
            }
        }
        
        /// <summary>
        /// Filled in Awake with every INotifiedWhenPlayerControlsObject under this object, inactive
        /// ones included.
        /// </summary>
        protected List<INotifiedWhenPlayerControlsObject> notifiedList;

        /// <summary>
        /// Set by GiveAuthorityToSelf and records whether the current request came through
        /// OutsideAuthorityRequest.
        /// </summary>
        protected bool requestedAuthorityFromOutside = false;
        /// <summary>
        /// The listener behind the latest outside request. OnHostResponseFalse reports refusals to
        /// it, and OutsideRemoveAuthorityRequest accepts a release only from it.
        /// </summary>
        protected INotifiedWhenPlayerControlsObject whoRequestsAuthority = null;
        
        protected virtual void Awake()
        {
            // Passing true includes disabled children, so they are wired and notified as well.
            notifiedList = GetComponentsInChildren<INotifiedWhenPlayerControlsObject>(true).ToList();
            // A scene lookup; Inject_IPlayerControlObject replaces it when a non-null manager is
            // injected.
            roomManager_IPlayerControlObject = FindObjectOfType<PyramidNetworkRoomManager>();

            foreach (INotifiedWhenPlayerControlsObject notified in notifiedList)
            {
                // Gives each listener a reference back to this object.
                notified.MainNetworkBehaviour = this; 
            }
        }
        
        public void OutsideRemoveAuthorityRequest(INotifiedWhenPlayerControlsObject whoRequests)
        {
            // Only the recorded requester may release. If listener A made the request, a call from
            // listener B does nothing and A stays recorded.
            if (whoRequests == whoRequestsAuthority)
            {
                RemoveAuthorityFromSelf(true);
                whoRequestsAuthority = null;
            }
        }

        public void OutsideAuthorityRequest(INotifiedWhenPlayerControlsObject whoRequests)
        {
            whoRequestsAuthority = whoRequests;
            
            // Passes true so the requester stored just above is kept rather than cleared.
            GiveAuthorityToSelf(true);
        }
        
        #region IPlayerControlObject
        protected virtual void GiveAuthorityToSelf(bool requestedFromOutside = false)
        {
            if (!requestedFromOutside)
            {
                // A direct request drops any earlier outside requester, so a later refusal is not
                // reported to that requester.
                whoRequestsAuthority = null;
            }
            this.requestedAuthorityFromOutside = requestedFromOutside;
            
            OnInteract();
        }

        /// <summary>
        /// Remove authority on local client, authority is received from server
        /// </summary>
        protected virtual void RemoveAuthorityFromSelf(bool requestedFromOutside = false)
        {
            // A release is attempted only while this client owns the object; otherwise the method
            // logs and returns.
            if (isOwned == false)
            {
                MarsCoopLog.LogError(this, "Tried to remove authority while not having authority");
                return;
            }
            
            // The release goes through the local room player with this object's NetworkIdentity.
            roomManager_IPlayerControlObject.LocalPlayer.RemoveAuthority(GetComponent<NetworkIdentity>());
            
        }
        #endregion
        
        #region IPlayerControlObject
        /// <summary>
        /// Mirrors isOwned, which is true while this client holds authority.
        /// </summary>
        public bool YouHaveAuthority => isOwned;
        public NetworkIdentity networkIdentity_IPlayerControlObject => GetIdentity_IPlayerControlObject();
        [Inject]
        public void Inject_IPlayerControlObject(IPlayerReflectionSystemFacade playerReflectionSystemFacade, PyramidNetworkRoomManager roomManager)
        {
            // Stored as the concrete PlayerReflectionSystemFacade; the as cast yields null for any
            // other implementation.
            this.playerReflectionSystemFacade = playerReflectionSystemFacade as PlayerReflectionSystemFacade;

            // A null injected manager leaves the one found in Awake in place.
            if (roomManager != null)
            {
                roomManager_IPlayerControlObject = roomManager;
            }
            
        }
        public NetworkIdentity GetIdentity_IPlayerControlObject()
        {
            return netIdentity;
        }
        #endregion
        
        private PyramidNetworkRoomManager roomManager_IPlayerControlObject;
        private PlayerReflectionSystemFacade playerReflectionSystemFacade;

        /// <summary>
        /// Subclass hooks: SimulateStart runs right after authority is requested, and SimulateStop
        /// runs when the host answers.
        /// </summary>
        public virtual void SimulateStart()
        {
        }
        public virtual void SimulateStop()
        {
        }
        
        /// <summary>
        /// Only an outside requester is told of a refusal; a request made directly through
        /// OnInteract has no one to notify.
        /// </summary>
        public virtual void OnHostResponseFalse()
        {
            if (whoRequestsAuthority != null)
            {
                whoRequestsAuthority.OnAuthorityRequestNotGranted();
            }
        }
        
        public void OnHostResponse(bool succes)
        {
            SimulateStop(); // if some object waited for responseVariable it must stop so that it cannot respond many times

            // On success the command carries this client's local player netId, so every client can
            // tell whether it is the new owner.
            if (succes)
            {
                RespondInteractToAll(roomManager_IPlayerControlObject.LocalPlayer.netId);
            }
            else
            {
                OnHostResponseFalse();
            }
        }

        /// <summary>
        /// Releases through the room player without the isOwned check that RemoveAuthorityFromSelf
        /// applies.
        /// </summary>
        public void InteractStop()
        {
            roomManager_IPlayerControlObject.LocalPlayer.RemoveAuthority(netIdentity);
        }
        
        /// <summary>
        /// Declared with the default authority requirement and sent only from OnHostResponse after
        /// a successful answer.
        /// </summary>
        [Command]
        public void RespondInteractToAll(uint networkId)
        {
            OnReviceRespondInteractToAll(networkId);
        }

        [ClientRpc]
        public void OnReviceRespondInteractToAll(uint networkId) // will be executed on all clients because of clientRpc
        {
            // The global hook runs on every client before the split into self and others.
            ManageInteractRespondGlobal();
            
            // If netId 7 is announced, the client whose local player is 7 takes the self branch
            // and all other clients take the others branch.
            if (roomManager_IPlayerControlObject.LocalPlayer.netId == networkId)
            {
                ManageInteractRespondSelf();
            }
            else
            {
                ManageInteractRespondAnotherPlayers(networkId);
            }
        }
        
        public virtual void ManageInteractRespondGlobal()
        {
        }
        
        public virtual void ManageInteractRespondSelf()
        {
            foreach (INotifiedWhenPlayerControlsObject notified in notifiedList)
            {
                notified.OnAuthorityGrantedRespondSelf();
            }
        }

        public virtual void ManageInteractRespondAnotherPlayers(uint networkId)
        {
            // Set only here; the stop-authority RPC clears it.
            SomeoneElseHasAuthority = true;
            foreach (INotifiedWhenPlayerControlsObject notified in notifiedList)
            {
                notified.OnAuthorityGrantedRespondOthers(networkId);
            }
        }
        
        public void OnInteract()
        {
            roomManager_IPlayerControlObject.LocalPlayer.GiveAuthority(this); // request authority from server
            
            // Runs at once, before the host's answer reaches OnHostResponse.
            SimulateStart();
        }
    }
}
