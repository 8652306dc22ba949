using Evlemex.OpenCoop.MirrorAsset;

namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// A message for the lobby chat, with the player it is about.
    /// </summary>
    public class LobbyMessageReceivedSignal
    {
        public string Message { get; }

        public EvlemexNetworkRoomPlayer EvlemexNetworkRoomPlayer { get; }

        public LobbyMessageReceivedSignal(string message, EvlemexNetworkRoomPlayer evlemexNetworkRoomPlayer)
        {
            Message = message;
            EvlemexNetworkRoomPlayer = evlemexNetworkRoomPlayer;
        }
    }
}
