using Evlemex.OpenCoop.PlayerControl;
using Mirror;
using UnityEngine;

namespace Evlemex.OpenCoop.MirrorAsset
{
    /// <summary>
    /// A connection's room player. On the owning client it is the room manager's LocalPlayer: it
    /// asks the server for authority over objects the player takes control of, and starts the
    /// local controllers once the first person player is attached.
    /// </summary>
    public class PyramidNetworkRoomPlayer : NetworkRoomPlayer
    {
        public GameObject ControllersParent { get; set; }

        public CharacterController CharacterController { get; set; }

        private PyramidNetworkRoomManager RoomManager => NetworkManager.singleton as PyramidNetworkRoomManager;

        public override void OnStartAuthority()
        {
            base.OnStartAuthority();

            if (RoomManager != null)
            {
                RoomManager.LocalPlayer = this;
            }
        }

        public override void OnStopAuthority()
        {
            base.OnStopAuthority();

            if (RoomManager != null && RoomManager.LocalPlayer == this)
            {
                RoomManager.LocalPlayer = null;
            }
        }

        /// <summary>
        /// Turns on the first person controllers attached to this player.
        /// </summary>
        public void StartPlayer()
        {
            if (ControllersParent != null)
            {
                ControllersParent.SetActive(true);
            }

            if (CharacterController != null)
            {
                CharacterController.enabled = true;
            }
        }

        public void GiveAuthority(IPlayerControlObject playerControlObject)
        {
            CmdGiveAuthority(playerControlObject.networkIdentity_IPlayerControlObject);
        }

        public void RemoveAuthority(NetworkIdentity networkIdentity)
        {
            CmdRemoveAuthority(networkIdentity);
        }

        /// <summary>
        /// Authority goes to this player's connection unless another connection holds it.
        /// </summary>
        [Command]
        private void CmdGiveAuthority(NetworkIdentity networkIdentity)
        {
            bool granted = networkIdentity != null
                           && (networkIdentity.connectionToClient == null || networkIdentity.connectionToClient == connectionToClient);

            if (granted && networkIdentity.connectionToClient == null)
            {
                granted = networkIdentity.AssignClientAuthority(connectionToClient);
            }

            TargetAuthorityResponse(connectionToClient, networkIdentity, granted);
        }

        [Command]
        private void CmdRemoveAuthority(NetworkIdentity networkIdentity)
        {
            if (networkIdentity != null && networkIdentity.connectionToClient == connectionToClient)
            {
                networkIdentity.RemoveClientAuthority();
            }
        }

        [TargetRpc]
        private void TargetAuthorityResponse(NetworkConnection target, NetworkIdentity networkIdentity, bool granted)
        {
            if (networkIdentity == null)
            {
                return;
            }

            foreach (IPlayerControlObject playerControlObject in networkIdentity.GetComponents<IPlayerControlObject>())
            {
                playerControlObject.OnHostResponse(granted);
            }
        }
    }
}
