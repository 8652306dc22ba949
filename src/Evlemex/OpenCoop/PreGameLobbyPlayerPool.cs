using PlayFab.Multiplayer;
using Zenject;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// The pre-game's rows for PlayFab lobby members; a spawned row is set up for its member.
    /// </summary>
    public class PreGameLobbyPlayerPool<TPlayer> : MonoMemoryPool<PFEntityKey, TPlayer> where TPlayer : PreGameLobbyPlayer
    {
        protected override void Reinitialize(PFEntityKey member, TPlayer item)
        {
            item.Setup(member);
        }
    }
}
