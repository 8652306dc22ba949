using Evlemex.OpenCoop.Signal;
using UnityEngine.SceneManagement;
using Zenject;

namespace Evlemex.OpenCoop.MirrorAsset
{
    /// <summary>
    /// The co-op room manager: reports the room's readiness and the local client's leaving to the
    /// pre-game through signals, and moves the room to the gameplay scene.
    /// </summary>
    public class EvlemexNetworkRoomManager : PyramidNetworkRoomManager
    {
        public ISignalSystemFacade SignalSystemFacade { get; private set; }

        [Inject]
        public void Inject(ISignalSystemFacade signalSystemFacade)
        {
            SignalSystemFacade = signalSystemFacade;
        }

        public void ServerChangeScene()
        {
            ServerChangeScene(GameplayScene);
        }

        /// <summary>
        /// The host starts the game from the pre-game, so readiness only changes what it may press.
        /// </summary>
        public override void OnRoomServerPlayersReady()
        {
            SignalSystemFacade?.FireSignal(new AllPlayersReadySignal(true));
        }

        public override void OnRoomServerPlayersNotReady()
        {
            SignalSystemFacade?.FireSignal(new AllPlayersReadySignal(false));
        }

        public override void OnRoomStopClient()
        {
            base.OnRoomStopClient();

            if (SceneManager.GetActiveScene().name == RoomScene)
            {
                SignalSystemFacade?.FireSignal<DisconnectedFromPreGameSignal>();
            }
        }
    }
}
