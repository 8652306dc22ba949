namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Asks the pre-game to publish the local player's network id in the lobby.
    /// </summary>
    public class SendNetworkIdSignal
    {
    }
}
