namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired when the local client has left the pre-game room.
    /// </summary>
    public class DisconnectedFromPreGameSignal
    {
    }
}
