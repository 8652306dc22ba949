using Evlemex.OpenCoop.MirrorAsset;

namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired on a client when a room player enters the pre-game room.
    /// </summary>
    public class PlayerConnectedToPreGameSignal
    {
        public EvlemexNetworkRoomPlayer EvlemexNetworkRoomPlayer { get; }

        public PlayerConnectedToPreGameSignal(EvlemexNetworkRoomPlayer evlemexNetworkRoomPlayer)
        {
            EvlemexNetworkRoomPlayer = evlemexNetworkRoomPlayer;
        }
    }
}
