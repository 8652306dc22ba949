using Evlemex.OpenCoop.Signal;
using Mirror;

namespace Evlemex.OpenCoop.MirrorAsset
{
    /// <summary>
    /// The co-op room player: tells the pre-game when it enters or leaves the room and when its
    /// ready flag changes.
    /// </summary>
    public class EvlemexNetworkRoomPlayer : PyramidNetworkRoomPlayer
    {
        private bool inRoom;

        private static ISignalSystemFacade SignalSystemFacade => (NetworkManager.singleton as EvlemexNetworkRoomManager)?.SignalSystemFacade;

        public override void OnClientEnterRoom()
        {
            base.OnClientEnterRoom();

            // The room manager calls every room player when any one enters; each reports itself once.
            if (inRoom)
            {
                return;
            }

            inRoom = true;
            SignalSystemFacade?.FireSignal(new PlayerConnectedToPreGameSignal(this));
        }

        public override void OnClientExitRoom()
        {
            base.OnClientExitRoom();

            if (!inRoom)
            {
                return;
            }

            inRoom = false;
            SignalSystemFacade?.FireSignal(new PlayerDisconnectedFromPreGameSignal(this));
        }

        public override void OnStopClient()
        {
            base.OnStopClient();
            OnClientExitRoom();
        }

        public override void ReadyStateChanged(bool oldReadyState, bool newReadyState)
        {
            base.ReadyStateChanged(oldReadyState, newReadyState);

            SignalSystemFacade?.FireSignal(new PlayerReadyStatusChangedSignal(this, newReadyState));
        }
    }
}
