namespace Evlemex.OpenCoop.Keys
{
    /// <summary>
    /// Names of the data the co-op keeps in PlayFab lobbies.
    /// </summary>
    public class Keys
    {
        public class Lobby
        {
            public const string READY_STATUS = "ReadyStatus";
            public const string ADDRESS = "Address";
            public const string PORT = "Port";
            public const string PLAYERS_COUNT = "number_key1";
        }

        public class PlayFab
        {
            public const string PLAYFAB_ID = "PlayFabId";
            public const string NETWORK_ID = "NetworkId";
        }
    }
}
