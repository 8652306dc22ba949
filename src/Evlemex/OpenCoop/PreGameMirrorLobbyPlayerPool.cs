using Evlemex.OpenCoop.MirrorAsset;
using Zenject;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// The pre-game's rows for Mirror room players; a spawned row is set up for its room player.
    /// </summary>
    public class PreGameMirrorLobbyPlayerPool<TPlayer> : MonoMemoryPool<EvlemexNetworkRoomPlayer, TPlayer> where TPlayer : PreGameMirrorLobbyPlayer
    {
        protected override void Reinitialize(EvlemexNetworkRoomPlayer roomPlayer, TPlayer item)
        {
            item.Setup(roomPlayer);
        }

        public void OnReadyStatusChanged(bool readyStatus, TPlayer item)
        {
            item.SetStatus(readyStatus);
        }
    }
}
