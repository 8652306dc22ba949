/*
 * Payload pairing a room player with a ready flag. Both are set once in the constructor and cannot
 * change afterwards.
 */
using Evlemex.OpenCoop.MirrorAsset;

namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired when a room player's ready flag changes.
    /// </summary>
    public class PlayerReadyStatusChangedSignal
    {
        public EvlemexNetworkRoomPlayer EvlemexNetworkRoomPlayer { get; }

        public bool ReadyStatus { get; }

        public PlayerReadyStatusChangedSignal(EvlemexNetworkRoomPlayer evlemexNetworkRoomPlayer, bool readyStatus)
        {
            EvlemexNetworkRoomPlayer = evlemexNetworkRoomPlayer;
            ReadyStatus = readyStatus;
        }
    }
}
