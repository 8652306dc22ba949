/*
 * Runs when the search state is created: Initialize picks the Mirror-only path or the PlayFab path
 * from the lobby settings. On the PlayFab path it subscribes to the find-lobbies event and asks
 * for lobbies. On the local user's result it switches its subscription to the join event and joins
 * the first lobby. The join result either opens the pre-game state or completes the current state.
 * Each handler detaches itself once it has handled the local user's event, and Dispose detaches
 * both.
 */
using System.Collections.Generic;
using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.States;
using PlayFab.Multiplayer;
using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// Searching joins a game without an address: with PlayFab the open lobbies are found and the
    /// first one is joined as Join does, the pre-game opening once the join has completed; with
    /// Mirror alone the room manager connects as a client to its own address. Nothing found, or a
    /// failed join, goes back to the menu.
    /// </summary>
    public class SearchController : MonoBehaviour, ISearchController
    {
        private IRoot rootFacade;
        private IPlayFabLobbySystemSettings playFabLobbySystemSettings;
        private IPlayFabLobbySystemFacade playFabLobbySystemFacade;
        private IPlayFabLoginSystemSettings playFabLoginSystemSettings;
        private EvlemexNetworkRoomManager evlemexNetworkRoomManager;

        /// <summary>
        /// A MonoBehaviour has no constructor Zenject can call, so the dependencies arrive through
        /// this injected method before Initialize.
        /// </summary>
        [Inject]
        public void Inject(IRoot rootFacade, IPlayFabLobbySystemSettings playFabLobbySystemSettings, IPlayFabLobbySystemFacade playFabLobbySystemFacade, IPlayFabLoginSystemSettings playFabLoginSystemSettings, EvlemexNetworkRoomManager evlemexNetworkRoomManager)
        {
            this.rootFacade = rootFacade;
            this.playFabLobbySystemSettings = playFabLobbySystemSettings;
            this.playFabLobbySystemFacade = playFabLobbySystemFacade;
            this.playFabLoginSystemSettings = playFabLoginSystemSettings;
            this.evlemexNetworkRoomManager = evlemexNetworkRoomManager;
        }

        private PFEntityKey LocalUser => playFabLoginSystemSettings.PFEntityKey;

        public void Initialize()
        {
            // Mirror-only: the pre-game state is created first, then the room manager connects as
            // a client, with no lobby search.
            if (playFabLobbySystemSettings.OnlyMirror)
            {
                rootFacade.CreateNewState<PreGameStateFactory>();
                evlemexNetworkRoomManager.StartClient();
                return;
            }

            // Subscribing before FindLobbies ensures the result cannot arrive unheard.
            PlayFabMultiplayer.OnLobbyFindLobbiesCompleted += OnLobbyFindLobbiesCompleted;
            playFabLobbySystemFacade.FindLobbies();
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so Dispose is valid on any path.
        /// </summary>
        public void Dispose()
        {
            PlayFabMultiplayer.OnLobbyFindLobbiesCompleted -= OnLobbyFindLobbiesCompleted;
            PlayFabMultiplayer.OnLobbyJoinCompleted -= OnLobbyJoinCompleted;
        }

        private void OnLobbyFindLobbiesCompleted(IList<LobbySearchResult> searchResults, PFEntityKey searchingEntity, int result)
        {
            // Searches by other entities are ignored and leave the handler attached.
            if (searchingEntity.Id != LocalUser.Id)
            {
                return;
            }

            PlayFabMultiplayer.OnLobbyFindLobbiesCompleted -= OnLobbyFindLobbiesCompleted;

            // An error or an empty result ends the search state; the root facade decides which
            // state follows.
            if (result != LobbyError.Success || searchResults.Count == 0)
            {
                Debug.LogError("[SearchController] No lobby found: " + result);
                rootFacade.CompleteCurrentState();
                return;
            }

            PlayFabMultiplayer.OnLobbyJoinCompleted += OnLobbyJoinCompleted;
            // The first result is taken as it comes, with no filtering by member count.
            playFabLobbySystemFacade.JoinLobby(searchResults[0].ConnectionString);
        }

        private void OnLobbyJoinCompleted(Lobby lobby, PFEntityKey newMember, int result)
        {
            // Joins by other entities are ignored and leave the handler attached.
            if (newMember.Id != LocalUser.Id)
            {
                return;
            }

            PlayFabMultiplayer.OnLobbyJoinCompleted -= OnLobbyJoinCompleted;

            if (result == LobbyError.Success)
            {
                rootFacade.CreateNewState<PreGameStateFactory>();
            }
            else
            {
                Debug.LogError("[SearchController] Joining the lobby found failed: " + result);
                rootFacade.CompleteCurrentState();
            }
        }
    }
}
