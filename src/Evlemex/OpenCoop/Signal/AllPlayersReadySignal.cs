namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired on the server when the room's players become all ready, or stop being so.
    /// </summary>
    public class AllPlayersReadySignal
    {
        public bool AllPlayersReady { get; }

        public AllPlayersReadySignal(bool allPlayersReady)
        {
            AllPlayersReady = allPlayersReady;
        }
    }
}
