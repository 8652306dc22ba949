using Evlemex.OpenCoop.Signal;
using Mirror;

namespace Evlemex.OpenCoop.MirrorAsset
{
    /// <summary>
    /// The co-op room player: tells the pre-game when it comes into the room on this client, when
    /// it goes (its object stops on this client) and when its ready flag changes.
    /// </summary>
    public class EvlemexNetworkRoomPlayer : PyramidNetworkRoomPlayer
    {
        private bool reported;

        private static ISignalSystemFacade SignalSystemFacade => (NetworkManager.singleton as EvlemexNetworkRoomManager)?.SignalSystemFacade;

        public override void OnClientEnterRoom()
        {
            base.OnClientEnterRoom();

            // The room manager calls every room player when any one enters; each reports itself once.
            if (reported)
            {
                return;
            }

            reported = true;
            SignalSystemFacade?.FireSignal(new PlayerConnectedToPreGameSignal(this));
        }

        public override void OnStopClient()
        {
            base.OnStopClient();

            if (!reported)
            {
                return;
            }

            reported = false;
            SignalSystemFacade?.FireSignal(new PlayerDisconnectedFromPreGameSignal(this));
        }

        public override void ReadyStateChanged(bool oldReadyState, bool newReadyState)
        {
            base.ReadyStateChanged(oldReadyState, newReadyState);

            SignalSystemFacade?.FireSignal(new PlayerReadyStatusChangedSignal(this, newReadyState));
        }
    }
}
