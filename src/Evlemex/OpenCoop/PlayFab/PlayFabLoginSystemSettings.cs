using PlayFab;
using PlayFab.Multiplayer;

namespace Evlemex.OpenCoop.PlayFab
{
    public class PlayFabLoginSystemSettings : IPlayFabLoginSystemSettings
    {
        // Kept for the run, as the client's login is: a later co-op scene's settings hand out the same entity.
        private static PlayFabAuthenticationContext playFabAuthenticationContext;
        private static PFEntityKey pfEntityKey;

        public PlayFabAuthenticationContext PlayFabAuthenticationContext { get => playFabAuthenticationContext; set => playFabAuthenticationContext = value; }

        public PFEntityKey PFEntityKey { get => pfEntityKey; set => pfEntityKey = value; }
    }
}
