using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.States;
using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// Creating a game opens the pre-game as its creator: with Mirror alone the room is hosted at
    /// once (the room players then come into the pre-game); with PlayFab the pre-game makes the
    /// lobby, and the game is hosted when it starts.
    /// </summary>
    public class CreateGameController : MonoBehaviour, ICreateGameController
    {
        private IRoot rootFacade;
        private IPlayFabLobbySystemSettings playFabLobbySystemSettings;
        private EvlemexNetworkRoomManager evlemexNetworkRoomManager;

        [Inject]
        public void Inject(IRoot rootFacade, IPlayFabLobbySystemSettings playFabLobbySystemSettings, EvlemexNetworkRoomManager evlemexNetworkRoomManager)
        {
            this.rootFacade = rootFacade;
            this.playFabLobbySystemSettings = playFabLobbySystemSettings;
            this.evlemexNetworkRoomManager = evlemexNetworkRoomManager;
        }

        public void Initialize()
        {
            rootFacade.CreateNewState<PreGameStateFactory>();

            if (playFabLobbySystemSettings.OnlyMirror && !evlemexNetworkRoomManager.isNetworkActive)
            {
                evlemexNetworkRoomManager.StartHost();
            }
        }

        public void Dispose()
        {
        }
    }
}
