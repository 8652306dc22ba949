using Evlemex.OpenCoop.MirrorAsset;

namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired on a client when a room player leaves the pre-game room.
    /// </summary>
    public class PlayerDisconnectedFromPreGameSignal
    {
        public EvlemexNetworkRoomPlayer EvlemexNetworkRoomPlayer { get; }

        public PlayerDisconnectedFromPreGameSignal(EvlemexNetworkRoomPlayer evlemexNetworkRoomPlayer)
        {
            EvlemexNetworkRoomPlayer = evlemexNetworkRoomPlayer;
        }
    }
}
