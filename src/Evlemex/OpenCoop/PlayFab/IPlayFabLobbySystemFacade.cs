/*
 * Lobby operations for the co-op menus: create, join by connection string, search, post member and
 * lobby data, start the game and leave. Most calls only start a PlayFab request, and the answer
 * comes back later through PlayFabMultiplayer events.
 */
using System.Collections.Generic;
using PlayFab.Multiplayer;

namespace Evlemex.OpenCoop.PlayFab
{
    public interface IPlayFabLobbySystemFacade
    {
        Lobby GetCurrentLobby();

        void CreateLobby();

        void JoinLobby(string connectionString);

        void FindLobbies();

        void UpdatePlayersCount();

        void UpdateMemberProperties(Dictionary<string, string> memberProperties);

        void UpdateLobbyData(IDictionary<string, string> lobbyProperties);

        void StartOnlineGame();

        void LeaveLobby();
    }
}
