namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired once the logged-in player's entity key is known, so lobby invitations can be received.
    /// </summary>
    public class LobbyInvitesSignal
    {
    }
}
