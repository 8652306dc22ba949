namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired when a server for the lobby is at hand, with its address and port.
    /// </summary>
    public class PlayFabLogin_RequestServerSignal
    {
        public string Address { get; }

        public int Port { get; }

        public PlayFabLogin_RequestServerSignal(string address, int port)
        {
            Address = address;
            Port = port;
        }
    }
}
