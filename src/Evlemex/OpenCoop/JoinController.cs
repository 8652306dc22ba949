using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.States;
using PlayFab.Multiplayer;
using TMPro;
using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// Joining takes the local player into a game another player made, at the address typed beside
    /// the Join button (the one the host's pre-game shows): with Mirror alone the room manager
    /// connects to it as a client; with PlayFab that lobby is joined and the pre-game opens once
    /// the join has completed (the lobby facade holds the lobby by then). A failed join goes back
    /// to the menu.
    /// </summary>
    public class JoinController : MonoBehaviour, IJoinController
    {
        [SerializeField] private TMP_InputField lobbyAddressInputField;

        private IRoot rootFacade;
        private IPlayFabLobbySystemSettings playFabLobbySystemSettings;
        private IPlayFabLobbySystemFacade playFabLobbySystemFacade;
        private IPlayFabLoginSystemSettings playFabLoginSystemSettings;
        private EvlemexNetworkRoomManager evlemexNetworkRoomManager;

        [Inject]
        public void Inject(IRoot rootFacade, IPlayFabLobbySystemSettings playFabLobbySystemSettings, IPlayFabLobbySystemFacade playFabLobbySystemFacade, IPlayFabLoginSystemSettings playFabLoginSystemSettings, EvlemexNetworkRoomManager evlemexNetworkRoomManager)
        {
            this.rootFacade = rootFacade;
            this.playFabLobbySystemSettings = playFabLobbySystemSettings;
            this.playFabLobbySystemFacade = playFabLobbySystemFacade;
            this.playFabLoginSystemSettings = playFabLoginSystemSettings;
            this.evlemexNetworkRoomManager = evlemexNetworkRoomManager;
        }

        public void Initialize()
        {
            if (playFabLobbySystemSettings.OnlyMirror)
            {
                rootFacade.CreateNewState<PreGameStateFactory>();
                evlemexNetworkRoomManager.networkAddress = lobbyAddressInputField.text;
                evlemexNetworkRoomManager.StartClient();
                return;
            }

            PlayFabMultiplayer.OnLobbyJoinCompleted += OnLobbyJoinCompleted;
            playFabLobbySystemFacade.JoinLobby(lobbyAddressInputField.text);
        }

        public void Dispose()
        {
            PlayFabMultiplayer.OnLobbyJoinCompleted -= OnLobbyJoinCompleted;
        }

        private void OnLobbyJoinCompleted(Lobby lobby, PFEntityKey newMember, int result)
        {
            if (newMember.Id != playFabLoginSystemSettings.PFEntityKey.Id)
            {
                return;
            }

            PlayFabMultiplayer.OnLobbyJoinCompleted -= OnLobbyJoinCompleted;

            if (result == LobbyError.Success)
            {
                rootFacade.CreateNewState<PreGameStateFactory>();
            }
            else
            {
                Debug.LogError("[JoinController] Joining lobby " + lobbyAddressInputField.text + " failed: " + result);
                rootFacade.CompleteCurrentState();
            }
        }
    }
}
