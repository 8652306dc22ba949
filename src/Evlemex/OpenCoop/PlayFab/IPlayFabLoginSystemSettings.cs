using PlayFab;
using PlayFab.Multiplayer;

namespace Evlemex.OpenCoop.PlayFab
{
    /// <summary>
    /// What a login leaves behind: the entity's authentication context and its key.
    /// </summary>
    public interface IPlayFabLoginSystemSettings
    {
        PlayFabAuthenticationContext PlayFabAuthenticationContext { get; set; }

        PFEntityKey PFEntityKey { get; set; }
    }
}
