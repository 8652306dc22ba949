using PlayFab;
using PlayFab.Multiplayer;

namespace Evlemex.OpenCoop.PlayFab
{
    public class PlayFabLoginSystemSettings : IPlayFabLoginSystemSettings
    {
        public PlayFabAuthenticationContext PlayFabAuthenticationContext { get; set; }

        public PFEntityKey PFEntityKey { get; set; }
    }
}
