/*
 * Tracks one PlayFab lobby for the local entity, whose key comes from the login settings. Creating
 * and joining go out to PlayFabMultiplayer, and the current lobby is set only in the completion
 * handlers subscribed in the constructor. It is cleared on leave or when the local member is
 * removed. Owner-only steps (players count, starting the game) check ownership against that lobby,
 * so they do nothing before a create or join completes. Dispose must run to unhook the static
 * event handlers.
 */
using System;
using System.Collections.Generic;
using Evlemex.OpenCoop.MirrorAsset;
using PlayFab.Multiplayer;
using PlayFab.Party;
using UnityEngine;

namespace Evlemex.OpenCoop.PlayFab
{
    /// <summary>
    /// The logged-in player's PlayFab lobby: keeps the lobby created or joined, posts member and
    /// lobby data to it, and starts the game from it as host.
    /// </summary>
    public class PlayFabLobbySystemFacade : IPlayFabLobbySystemFacade, IDisposable
    {
        /// <summary>
        /// Source of the local PlayFab entity key used for every lobby call.
        /// </summary>
        private readonly IPlayFabLoginSystemSettings playFabLoginSystemSettings;
        /// <summary>
        /// Supplies the member limit for new lobbies and hosts the game once it starts.
        /// </summary>
        private readonly EvlemexNetworkRoomManager evlemexNetworkRoomManager;

        /// <summary>
        /// Set only by the create and join completion handlers, and cleared on leave or local
        /// removal. Null means no lobby, which the ?. calls and IsOwner turn into no-ops.
        /// </summary>
        private Lobby currentLobby;

        public PlayFabLobbySystemFacade(IPlayFabLoginSystemSettings playFabLoginSystemSettings, EvlemexNetworkRoomManager evlemexNetworkRoomManager)
        {
            this.playFabLoginSystemSettings = playFabLoginSystemSettings;
            this.evlemexNetworkRoomManager = evlemexNetworkRoomManager;

            // PlayFabMultiplayer's events are static, so these handlers stay attached until
            // Dispose removes them.
            PlayFabMultiplayer.OnLobbyCreateAndJoinCompleted += OnLobbyCreateAndJoinCompleted;
            PlayFabMultiplayer.OnLobbyJoinCompleted += OnLobbyJoinCompleted;
            PlayFabMultiplayer.OnLobbyMemberRemoved += OnLobbyMemberRemoved;
        }

        /// <summary>
        /// Read on each use, so a key set by a later login is picked up.
        /// </summary>
        private PFEntityKey LocalUser => playFabLoginSystemSettings.PFEntityKey;

        public Lobby GetCurrentLobby()
        {
            return currentLobby;
        }

        public void CreateLobby()
        {
            // The lobby takes as many members as the room manager accepts connections; for
            // example, maxConnections 4 gives MaxMemberCount 4.
            LobbyCreateConfiguration createConfiguration = new LobbyCreateConfiguration
            {
                MaxMemberCount = (uint)evlemexNetworkRoomManager.maxConnections
            };
            // The creator is the only member at this point, so the searchable count starts at "1";
            // UpdatePlayersCount rewrites it later.
            createConfiguration.SearchProperties[Keys.Keys.Lobby.PLAYERS_COUNT] = "1";

            // Nothing is stored here; currentLobby is set in OnLobbyCreateAndJoinCompleted once
            // PlayFab answers.
            PlayFabMultiplayer.CreateAndJoinLobby(LocalUser, createConfiguration, new LobbyJoinConfiguration());
        }

        /// <summary>
        /// Joins the lobby another player made; OnLobbyJoinCompleted takes it as the current lobby.
        /// </summary>
        public void JoinLobby(string connectionString)
        {
            PlayFabMultiplayer.JoinLobby(LocalUser, connectionString, new LobbyJoinConfiguration());
        }

        /// <summary>
        /// Asks for the open lobbies; they arrive with PlayFabMultiplayer.OnLobbyFindLobbiesCompleted.
        /// </summary>
        public void FindLobbies()
        {
            PlayFabMultiplayer.FindLobbies(LocalUser, new LobbySearchConfiguration());
        }

        /// <summary>
        /// The owner publishes the member count in the lobby's search data, where searches read it.
        /// </summary>
        public void UpdatePlayersCount()
        {
            // Only the owner changes the search data; before a lobby is held IsOwner is false, so
            // the call does nothing.
            if (!IsOwner())
            {
                return;
            }

            // The count is the size of the lobby's current member list, as text; three members
            // post "3".
            currentLobby.PostUpdate(LocalUser, new LobbyDataUpdate
            {
                SearchProperties = new Dictionary<string, string>
                {
                    { Keys.Keys.Lobby.PLAYERS_COUNT, currentLobby.GetMembers().Count.ToString() }
                }
            });
        }

        public void UpdateMemberProperties(Dictionary<string, string> memberProperties)
        {
            // Skipped silently when no lobby is held.
            currentLobby?.PostUpdate(LocalUser, new LobbyMemberDataUpdate { MemberProperties = memberProperties });
        }

        public void UpdateLobbyData(IDictionary<string, string> lobbyProperties)
        {
            // Also skipped when no lobby is held.
            currentLobby?.PostUpdate(LocalUser, new LobbyDataUpdate { LobbyProperties = lobbyProperties });
        }

        /// <summary>
        /// The lobby owner makes the game's network, publishes its id for the members and starts
        /// the game as host.
        /// </summary>
        public void StartOnlineGame()
        {
            // For any member but the owner, the error is logged and nothing starts.
            if (!IsOwner())
            {
                Debug.LogError("[PlayFabLobbySystem] Only the lobby owner starts the game");
                return;
            }

            // A network is created only when none exists yet, so a second start reuses the same
            // network.
            if (PlayFabMultiplayerManager.Get().NetworkId == null)
            {
                PlayFabMultiplayerManager.Get().CreateAndJoinNetwork();
            }

            // Publishes the network id as the owner's member property, so the other members can
            // read it from the lobby.
            UpdateMemberProperties(new Dictionary<string, string>
            {
                { Keys.Keys.PlayFab.NETWORK_ID, PlayFabMultiplayerManager.Get().NetworkId }
            });

            // The room manager starts hosting right after the id is posted.
            evlemexNetworkRoomManager.StartHost();
        }

        public void LeaveLobby()
        {
            if (currentLobby == null)
            {
                return;
            }

            // The field is cleared before Leave so that nothing reached during or after leaving
            // still sees this lobby as current.
            Lobby lobby = currentLobby;
            currentLobby = null;
            lobby.Leave(LocalUser);
        }

        public void Dispose()
        {
            PlayFabMultiplayer.OnLobbyCreateAndJoinCompleted -= OnLobbyCreateAndJoinCompleted;
            PlayFabMultiplayer.OnLobbyJoinCompleted -= OnLobbyJoinCompleted;
            PlayFabMultiplayer.OnLobbyMemberRemoved -= OnLobbyMemberRemoved;
        }

        private bool IsOwner()
        {
            // Ownership compares entity ids, not key objects. A lobby whose owner cannot be read
            // counts as not owned.
            return currentLobby != null && currentLobby.TryGetOwner(out PFEntityKey owner) && owner.Id == LocalUser.Id;
        }

        private void OnLobbyCreateAndJoinCompleted(Lobby lobby, int result)
        {
            // A failed create leaves currentLobby as it was and only logs the error code.
            if (result == LobbyError.Success)
            {
                currentLobby = lobby;
            }
            else
            {
                Debug.LogError("[PlayFabLobbySystem] Creating a lobby failed: " + result);
            }
        }

        private void OnLobbyJoinCompleted(Lobby lobby, PFEntityKey newMember, int result)
        {
            // Only a successful join by the local user is taken; joins reported for any other
            // entity are ignored.
            if (result == LobbyError.Success && newMember.Id == LocalUser.Id)
            {
                currentLobby = lobby;
            }
        }

        private void OnLobbyMemberRemoved(Lobby lobby, PFEntityKey member, LobbyMemberRemovedReason reason)
        {
            // Only the local member's removal from the held lobby clears it; other members leaving
            // keep it.
            if (lobby == currentLobby && member.Id == LocalUser.Id)
            {
                currentLobby = null;
            }
        }
    }
}
