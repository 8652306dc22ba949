// Stand-in for PlayFab Party's network manager (PlayFab.Party): networks are held in memory in this process -- one made here can be joined here by its id; no voice or data is carried.
using System;
using System.Collections.Generic;

namespace PlayFab.Party
{
    public class PlayFabMultiplayerManager
    {
        private static readonly HashSet<string> networks = new HashSet<string>();
        private static PlayFabMultiplayerManager instance;

        // The id of the network this player is in, or null.
        public string NetworkId { get; private set; }

        private PlayFabMultiplayerManager()
        {
        }

        public static PlayFabMultiplayerManager Get()
        {
            return instance ?? (instance = new PlayFabMultiplayerManager());
        }

        public void CreateAndJoinNetwork()
        {
            string id = Guid.NewGuid().ToString();
            networks.Add(id);
            NetworkId = id;
        }

        // Joins only a network made in this process; any other id leaves NetworkId unset.
        public void JoinNetwork(string networkId)
        {
            if (networkId != null && networks.Contains(networkId))
            {
                NetworkId = networkId;
            }
        }
    }
}
