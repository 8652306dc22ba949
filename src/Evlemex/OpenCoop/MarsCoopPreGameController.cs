/*
 * Runs the co-op pre-game lobby screen in one of two modes, chosen by
 * playFabLobbySystemSettings.OnlyMirror. In Mirror mode, players arrive and leave through signals
 * keyed by their room player objects. In PlayFab mode, players come from PlayFabMultiplayer lobby
 * events keyed by entity id. Initialize subscribes the handlers for the chosen mode and either
 * shows the view or creates or loads a lobby. Dispose reads the same flag to unsubscribe, despawn
 * each pooled player entry and hide the view. The seed is written to
 * FreeplayStartConditions.SEED_NUMBER and pushed into the lobby properties, and other members
 * apply it when their OnLobbyUpdated sees the SEED key change.
 */
using System.Collections.Generic;
using Mirror;
using Evlemex.OccupyMars.MarsCoop;
using static Evlemex.OccupyMars.Utils.Keys.Keys;
using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OpenCoop.Keys;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.Signal;
using Evlemex.OpenCoop.Views;
using Evlemex.Signal;
using Evlemex.States;
using Freeplay.Data;
using UnityEngine;
using PlayFab.Multiplayer;
using PlayFab.Party;
using UnityEngine.SceneManagement;
using Zenject;


 

namespace Evlemex.OpenCoop
{
    public class MarsCoopPreGameController : MonoBehaviour, IPreGameController, MarsCoopIPreGameListener, IPreGameListener
    {
        private MarsCoopIPreGameView preGameView;

        private ISignalSystemFacade signalSystemFacade;
        private IRoot rootFacade;
        private IPlayFabLobbySystemFacade playFabLobbySystemFacade;

        private IPlayFabLobbySystemSettings playFabLobbySystemSettings;
        private IPlayFabLoginSystemSettings playFabLoginSystemSettings;

        /// <summary>
        /// Maps each Mirror room player to its pooled lobby entry. It is filled only by
        /// OnPlayerConnectedToPreGame and emptied by disconnects and by Dispose.
        /// </summary>
        private readonly Dictionary<EvlemexNetworkRoomPlayer, PreGameMirrorLobbyPlayer> mirrorPlayersDictionary = new Dictionary<EvlemexNetworkRoomPlayer, PreGameMirrorLobbyPlayer>();
        /// <summary>
        /// Maps PlayFab entity id to its pooled lobby entry. Dictionary.Add throws
        /// ArgumentException if an id is added twice.
        /// </summary>
        private readonly Dictionary<string, PreGameLobbyPlayer> playFabPlayersDictionary = new Dictionary<string, PreGameLobbyPlayer>();

        private PreGameMirrorLobbyPlayerPool< PreGameMirrorLobbyPlayer> preGameMirrorPlayerPool;
        private PreGameLobbyPlayerPool< PreGameLobbyPlayer> preGamePlayFabPlayerPool;

        private EvlemexNetworkRoomManager evlemexNetworkRoomManager;

        /// <summary>
        /// Set by GetLobbyOwner only when the member it checks is the owner. UpdateNetworkId reads
        /// the owner's NETWORK_ID through this key.
        /// </summary>
        private PFEntityKey lobbyOwner;

        /// <summary>
        /// Keeps SendWelcomeMessageSignal to a single firing, on the first OnLobbyUpdated.
        /// </summary>
        private bool hasJoinedToChat;

        /// <summary>
        /// Zenject method injection that only stores the dependencies; it has to run before
        /// Initialize, which reads the settings and the view.
        /// </summary>
        [Inject]
        public void Inject(MarsCoopIPreGameView preGameView, ISignalSystemFacade signalSystemFacade, IRoot rootFacade, PreGameMirrorLobbyPlayerPool<PreGameMirrorLobbyPlayer> preGamePlayerPool, PreGameLobbyPlayerPool<PreGameLobbyPlayer> preGameLobbyPlayerPool, EvlemexNetworkRoomManager evlemexNetworkRoomManager, IPlayFabLobbySystemFacade playFabLobbySystemFacade, IPlayFabLoginSystemSettings playFabLoginSystemSettings, IPlayFabLobbySystemSettings playFabLobbySystemSettings)
        {
            this.preGameView = preGameView;
            this.signalSystemFacade = signalSystemFacade;
            this.rootFacade = rootFacade;
            this.preGameMirrorPlayerPool = preGamePlayerPool;
            this.preGamePlayFabPlayerPool = preGameLobbyPlayerPool;
            this.evlemexNetworkRoomManager = evlemexNetworkRoomManager;
            this.playFabLobbySystemFacade = playFabLobbySystemFacade;
            this.playFabLobbySystemSettings = playFabLobbySystemSettings;
            this.playFabLoginSystemSettings = playFabLoginSystemSettings;
        }

        public void Initialize()
        {
            // Dispose and UnsubscribeSignals branch on the same flag, so it must not change
            // between Initialize and Dispose or the wrong handlers are removed.
            if (playFabLobbySystemSettings.OnlyMirror)
            {
                SubscribeMirrorSignals();
                this.HandleMirror();
            }
            else
            {
                SubscribePlayFabSignals();
                this.HandlePlayFab();
            }
        }

        /// <summary>
        /// Mirror mode has no friends panel and shows the Mirror network address in place of a
        /// lobby id.
        /// </summary>
        private void HandleMirror()
        {
            this.preGameView.HideFriendsPanel();
            this.preGameView.SetLobbyAddress(evlemexNetworkRoomManager.networkAddress);
            this.preGameView.Show();
        }

        /// <summary>
        /// With no current lobby this client creates one, and the view is shown later in
        /// OnLobbyCreateAndJoinCompleted. With an existing lobby the player list is built at once.
        /// </summary>
        private void HandlePlayFab()
        {
            if (this.playFabLobbySystemFacade.GetCurrentLobby() == null)
            {
                this.playFabLobbySystemFacade.CreateLobby();
            }
            else
            {
                InitializePlayers(this.playFabLobbySystemFacade.GetCurrentLobby());
            }
        }

        private void SubscribeMirrorSignals()
        {
            // Two handlers listen to the same connect signal: one spawns the entry, the other
            // enables host controls and removes itself after the first local server player.
            this.signalSystemFacade.SubscribeSignal<AllPlayersReadySignal>(this.OnAllPlayersReady);
            this.signalSystemFacade.SubscribeSignal<PlayerConnectedToPreGameSignal>(this.OnPlayerConnectedToPreGame);
            this.signalSystemFacade.SubscribeSignal<PlayerConnectedToPreGameSignal>(this.OnPlayerConnectedToPreGameHost);
            this.signalSystemFacade.SubscribeSignal<PlayerDisconnectedFromPreGameSignal>(this.OnPlayerDisconnectedFromPreGame);
            this.signalSystemFacade.SubscribeSignal<PlayerReadyStatusChangedSignal>(this.OnPlayerReadyStatusChanged);
            this.signalSystemFacade.SubscribeSignal<DisconnectedFromPreGameSignal>(this.OnDisconnectedFromPreGame);
        }

        /// <summary>
        /// OnRequestServer is not subscribed here but in OnLobbyCreateAndJoinCompleted.
        /// UnsubscribeSignals still removes it in PlayFab mode.
        /// </summary>
        private void SubscribePlayFabSignals()
        {
            this.signalSystemFacade.SubscribeSignal<AllPlayersReadySignal>(this.OnAllPlayersReady);
            
            PlayFabMultiplayer.OnLobbyMemberAdded += this.OnLobbyMemberAdded;
            PlayFabMultiplayer.OnLobbyMemberRemoved += this.OnLobbyMemberRemoved;
            PlayFabMultiplayer.OnLobbyCreateAndJoinCompleted += this.OnLobbyCreateAndJoinCompleted;
            PlayFabMultiplayer.OnLobbyUpdated += this.OnLobbyUpdated;
            PlayFabMultiplayer.OnMatchmakingTicketStatusChanged += this.OnMatchmakingTicketStatusChangedCallback;

            this.signalSystemFacade.SubscribeSignal<SendNetworkIdSignal>(this.OnSendNetworkId);
        }

        public void Dispose()
        {
            UnsubscribeSignals();

            if(playFabLobbySystemSettings.OnlyMirror == false)
            {
                foreach (PreGameLobbyPlayer p in this.playFabPlayersDictionary.Values)
                {
                    // Removes the click listener that GetLocalPlayer may have added before the
                    // entry goes back to the pool.
                    p.RemoveListenerOnClickPlayerStatusChange(this.OnLocalPlayerStatusChanged);
                    preGamePlayFabPlayerPool.Despawn(p);
                }

                this.playFabPlayersDictionary.Clear();
            }
            else
            {
                foreach (PreGameMirrorLobbyPlayer p in this.mirrorPlayersDictionary.Values)
                {
                    preGameMirrorPlayerPool.Despawn(p);
                }

                this.mirrorPlayersDictionary.Clear();
            }

            this.preGameView.Hide();
        }

        private void UnsubscribeSignals()
        {
            this.signalSystemFacade.UnsubscribeSignal<AllPlayersReadySignal>(this.OnAllPlayersReady);

            if(playFabLobbySystemSettings.OnlyMirror)
            {
                this.signalSystemFacade.UnsubscribeSignal<PlayerConnectedToPreGameSignal>(this.OnPlayerConnectedToPreGame);
                this.signalSystemFacade.UnsubscribeSignal<PlayerConnectedToPreGameSignal>(this.OnPlayerConnectedToPreGameHost);
                this.signalSystemFacade.UnsubscribeSignal<PlayerDisconnectedFromPreGameSignal>(this.OnPlayerDisconnectedFromPreGame);
                this.signalSystemFacade.UnsubscribeSignal<PlayerReadyStatusChangedSignal>(this.OnPlayerReadyStatusChanged);
                this.signalSystemFacade.UnsubscribeSignal<DisconnectedFromPreGameSignal>(this.OnDisconnectedFromPreGame);
            }
            else
            {
                this.signalSystemFacade.UnsubscribeSignal<PlayFabLogin_RequestServerSignal>(this.OnRequestServer);

                PlayFabMultiplayer.OnLobbyMemberAdded -= this.OnLobbyMemberAdded;
                PlayFabMultiplayer.OnLobbyMemberRemoved -= this.OnLobbyMemberRemoved;
                PlayFabMultiplayer.OnLobbyCreateAndJoinCompleted -= this.OnLobbyCreateAndJoinCompleted;
                PlayFabMultiplayer.OnLobbyUpdated -= this.OnLobbyUpdated;
                PlayFabMultiplayer.OnMatchmakingTicketStatusChanged -= this.OnMatchmakingTicketStatusChangedCallback;

                this.signalSystemFacade.UnsubscribeSignal<SendNetworkIdSignal>(this.OnSendNetworkId);
            }
        }

        /// <summary>
        /// Builds the list for a lobby that already exists. Each entry is added before
        /// GetLobbyOwner, GetLocalPlayer and UpdateReadyStatus index the dictionary by that id.
        /// Once the loop has checked every member, lobbyOwner has been found, so UpdateNetworkId
        /// can read the owner's network id.
        /// </summary>
        private void InitializePlayers(Lobby lobby)
        {
            this.preGameView.SetLobbyAddress(lobby.Id);

            foreach (PFEntityKey member in lobby.GetMembers())
            {
                this.playFabPlayersDictionary.Add(member.Id, this.preGamePlayFabPlayerPool.Spawn(member));

                this.GetLobbyOwner(lobby, member);
                this.GetLocalPlayer(member);
                this.UpdateReadyStatus(member, lobby);
            }

            this.UpdateNetworkId(lobby);
            this.UpdateSeed(lobby);

            this.preGameView.Show();
        }

        #region Lobby
        /// <summary>
        /// Spawns an entry for the new member and lets the facade recount the players.
        /// </summary>
        private void OnLobbyMemberAdded(Lobby lobby, PFEntityKey member)
        {
            Debug.Log("[PreGameController] Player joined lobby: " + member.Id);

            this.playFabPlayersDictionary.Add(member.Id, this.preGamePlayFabPlayerPool.Spawn(member));

            this.playFabLobbySystemFacade.UpdatePlayersCount();
        }

        /// <summary>
        /// Ignores ids with no entry. Ownership is rechecked for the local player because the
        /// member who left may have been the owner.
        /// </summary>
        private void OnLobbyMemberRemoved(Lobby lobby, PFEntityKey member, LobbyMemberRemovedReason reason)
        {
            Debug.Log("[PreGameController] Player left lobby: " + member.Id);

            PreGameLobbyPlayer playerToRemove;
            if (this.playFabPlayersDictionary.TryGetValue(member.Id, out playerToRemove))
            {
                this.preGamePlayFabPlayerPool.Despawn(playerToRemove);

                this.GetLobbyOwner(lobby, this.playFabLoginSystemSettings.PFEntityKey);

                this.playFabPlayersDictionary.Remove(member.Id);
            }
        }

        /// <summary>
        /// The client that created the lobby gets the host controls, a visible start button and an
        /// editable seed field. From here on it also answers server requests by writing the address
        /// and port to the lobby.
        /// </summary>
        private void OnLobbyCreateAndJoinCompleted(Lobby lobby, int result)
        {
            this.signalSystemFacade.SubscribeSignal<PlayFabLogin_RequestServerSignal>(this.OnRequestServer);

            this.preGameView.SetStartButton(true);
            this.preGameView.SetLobbyAddress(lobby.Id);
            this.preGameView.SetInputFieldReadOnly(false);
            // The indexer in GetLocalPlayer throws KeyNotFoundException unless the local id
            // already has an entry in the dictionary.
            this.GetLocalPlayer(this.playFabLoginSystemSettings.PFEntityKey);
            this.GetLobbyOwner(lobby, this.playFabLoginSystemSettings.PFEntityKey);
            this.preGameView.Show();
        }

        /// <summary>
        /// Only the member whose id matches the authenticated entity id is marked as local and has
        /// the ready-toggle click wired to OnLocalPlayerStatusChanged.
        /// </summary>
        private void GetLocalPlayer(PFEntityKey member)
        {
            if (member.Id.Equals(this.playFabLoginSystemSettings.PlayFabAuthenticationContext.EntityId))
            {
                this.playFabPlayersDictionary[member.Id].UpdateLocalPlayer();
                this.playFabPlayersDictionary[member.Id].AddListenerOnClickPlayerStatusChange(this.OnLocalPlayerStatusChanged);
            }
        }

        /// <summary>
        /// Flips the local entry's ready status, then publishes ready status, PlayFab id and
        /// current network id as member properties. Other clients read them in OnLobbyUpdated
        /// through UpdateReadyStatus. For example, false becomes true and is sent as "True", which
        /// bool.Parse accepts.
        /// </summary>
        private void OnLocalPlayerStatusChanged()
        {
            this.playFabPlayersDictionary[this.playFabLoginSystemSettings.PlayFabAuthenticationContext.EntityId].SetStatus(!this.playFabPlayersDictionary[this.playFabLoginSystemSettings.PlayFabAuthenticationContext.EntityId].ReadyStatus);

            Dictionary<string, string> memberData = new Dictionary<string, string>
            {
                { Keys.Keys.Lobby.READY_STATUS, this.playFabPlayersDictionary[this.playFabLoginSystemSettings.PlayFabAuthenticationContext.EntityId].ReadyStatus.ToString() },
                { Keys.Keys.PlayFab.PLAYFAB_ID, this.playFabLoginSystemSettings.PlayFabAuthenticationContext.PlayFabId },
                { Keys.Keys.PlayFab.NETWORK_ID, PlayFabMultiplayerManager.Get().NetworkId }
            };

            this.playFabLobbySystemFacade.UpdateMemberProperties(memberData);
        }

        /// <summary>
        /// Publishes only NETWORK_ID, and only if the local id has an entry. It runs when
        /// SendNetworkIdSignal arrives.
        /// </summary>
        private void OnLocalPlayerNetworkChanged()
        {
            foreach (string id in this.playFabPlayersDictionary.Keys)
            {
                if (id.Equals(this.playFabLoginSystemSettings.PlayFabAuthenticationContext.EntityId))
                {
                    Dictionary<string, string> memberData = new Dictionary<string, string>
                    {
                        { Keys.Keys.PlayFab.NETWORK_ID, PlayFabMultiplayerManager.Get().NetworkId }
                    };

                    this.playFabLobbySystemFacade.UpdateMemberProperties(memberData);
                }
            }
        }

        /// <summary>
        /// The TryGetValue result is ignored, so callers must pass a member that already has an
        /// entry.
        /// </summary>
        private void RefreshPlayerStatus(PFEntityKey player, bool status)
        {
            this.playFabPlayersDictionary.TryGetValue(player.Id, out var currentPlayer);
            currentPlayer.SetStatus(status);
        }

        /// <summary>
        /// Refreshes the ready status of each member listed in memberUpdates and rechecks ownership
        /// when the owner changed. It sends the welcome message once and applies the seed only when
        /// the SEED lobby key is among the updated keys.
        /// </summary>
        private void OnLobbyUpdated(Lobby lobby, bool ownerUpdated, bool maxMembersUpdated, bool accessPolicyUpdated, bool membershipLockUpdated, IList<string> updatedSearchPropertyKeys, IList<string> updatedLobbyPropertyKeys, IList<LobbyMemberUpdateSummary> memberUpdates)
        {
            Debug.Log("[PreGameController] OnLobbyUpdated");

            foreach (LobbyMemberUpdateSummary playerMemberUpdateSummary in memberUpdates)
            {
                this.UpdateReadyStatus(playerMemberUpdateSummary.Member, lobby);
            }

            if (ownerUpdated)
            {
                this.GetLobbyOwner(lobby, this.playFabLoginSystemSettings.PFEntityKey);
            }

            if (!this.hasJoinedToChat)
            {
                this.signalSystemFacade.FireSignal<SendWelcomeMessageSignal>();
                this.hasJoinedToChat = true;
            }
            if (updatedLobbyPropertyKeys.Contains(CoopKeys.SEED))
            {
                this.OnSeedUpdated(lobby.GetLobbyProperties()[CoopKeys.SEED]);
            }
            // Runs on every lobby update, whatever changed.
            FreeplayStartConditions.STARTING_EQUIPMENT = 1;
        }

        /// <summary>
        /// A member with no READY_STATUS property counts as not ready. A present value goes through
        /// bool.Parse, which accepts "True" or "false" in any case and throws on other text.
        /// </summary>
        private void UpdateReadyStatus(PFEntityKey member, Lobby lobby)
        {
            string readyStatus;
            lobby.GetMemberProperties(member).TryGetValue(Keys.Keys.Lobby.READY_STATUS, out readyStatus);

            this.RefreshPlayerStatus(member, readyStatus != null && bool.Parse(readyStatus));
        }

        /// <summary>
        /// Joins the network the owner published, but only when this client has no network yet and
        /// the owner's NETWORK_ID exists. Otherwise it logs an error. lobbyOwner must already be
        /// set.
        /// </summary>
        private void UpdateNetworkId(Lobby lobby)
        {
            string networkId;
            lobby.GetMemberProperties(this.lobbyOwner).TryGetValue(Keys.Keys.PlayFab.NETWORK_ID, out networkId);

            if (PlayFabMultiplayerManager.Get().NetworkId != null)
            {
                Debug.LogError("Already connected to Network " + PlayFabMultiplayerManager.Get().NetworkId);
            }
            else if (networkId == null)
            {
                Debug.LogError("Trying connect to NULL");
            }
            else
            {
                PlayFabMultiplayerManager.Get().JoinNetwork(networkId);
            }
        }

        /// <summary>
        /// Returns nothing. If member is the owner, it marks that entry as owner and stores it in
        /// lobbyOwner, and if the owner is the logged-in player it also enables the host controls.
        /// Callers pass the local key after a change, so only the local player's own ownership is
        /// re-evaluated.
        /// </summary>
        private void GetLobbyOwner(Lobby lobby, PFEntityKey member)
        {
            lobby.TryGetOwner(out var owner);
            if (owner.Id.Equals(member.Id))
            {
                this.playFabPlayersDictionary[member.Id].UpdateOwner();

                this.lobbyOwner = member;

                if (this.lobbyOwner.Id.Equals(this.playFabLoginSystemSettings.PFEntityKey.Id))
                {
                    this.preGameView.SetStartButton(true);
                    this.preGameView.SetInputFieldReadOnly(false);
                }
            }
        }
        #endregion

        #region PreGame Callbacks
        /// <summary>
        /// Packs the requested address and port into lobby data, which OnServerRequested writes
        /// through UpdateLobbyData.
        /// </summary>
        private void OnRequestServer(PlayFabLogin_RequestServerSignal requestServerSignal)
        {
            Dictionary<string, string> serverLobbyData = new Dictionary<string, string>
            {
                { Keys.Keys.Lobby.ADDRESS, requestServerSignal.Address },
                { Keys.Keys.Lobby.PORT, requestServerSignal.Port.ToString() }
            };

            this.OnServerRequested(serverLobbyData);
        }

        private void OnServerRequested(IDictionary<string, string> lobbyProperties)
        {
            this.playFabLobbySystemFacade.UpdateLobbyData(lobbyProperties);
        }
        private void OnSendNetworkId(SendNetworkIdSignal sendNetworkIdSignal)
        {
            this.OnLocalPlayerNetworkChanged();
        }
        #endregion
        /// <summary>
        /// Add throws if the same room player is signalled twice.
        /// </summary>
        private void OnPlayerConnectedToPreGame(PlayerConnectedToPreGameSignal playerConnectedToPreGameSignal)
        {
            this.mirrorPlayersDictionary.Add(playerConnectedToPreGameSignal.EvlemexNetworkRoomPlayer, this.preGameMirrorPlayerPool.Spawn(playerConnectedToPreGameSignal.EvlemexNetworkRoomPlayer));
        }

        /// <summary>
        /// Only the room player that is both server and local enables the host controls. The
        /// handler then removes itself, so later connections skip this check.
        /// </summary>
        private void OnPlayerConnectedToPreGameHost (PlayerConnectedToPreGameSignal playerConnectedToPreGameSignal)
        {
            if (playerConnectedToPreGameSignal.EvlemexNetworkRoomPlayer.isServer && playerConnectedToPreGameSignal.EvlemexNetworkRoomPlayer.isLocalPlayer)
            {
                this.signalSystemFacade.UnsubscribeSignal<PlayerConnectedToPreGameSignal>(this.OnPlayerConnectedToPreGameHost);

                this.preGameView.SetStartButton(true);
                this.preGameView.SetInputFieldReadOnly(false);
            }
        }

        /// <summary>
        /// Unknown players are ignored. After removal, Mirror mode posts a chat line naming the
        /// player by netId; for netId 3 it reads "The player 3 has left the game".
        /// </summary>
        private void OnPlayerDisconnectedFromPreGame(PlayerDisconnectedFromPreGameSignal playerDisconnectedFromPreGameSignal)
        {
            if (this.mirrorPlayersDictionary.TryGetValue(playerDisconnectedFromPreGameSignal.EvlemexNetworkRoomPlayer, out var playerToRemove))
            {
                this.preGameMirrorPlayerPool.Despawn(playerToRemove);

                this.mirrorPlayersDictionary.Remove(playerDisconnectedFromPreGameSignal.EvlemexNetworkRoomPlayer);

                if (!playFabLobbySystemSettings.OnlyMirror)
                {
                    return;
                }

                string msg = "The player " + playerDisconnectedFromPreGameSignal.EvlemexNetworkRoomPlayer.netId + " has left the game";
                this.signalSystemFacade.FireSignal(new LobbyMessageReceivedSignal(msg, playerDisconnectedFromPreGameSignal.EvlemexNetworkRoomPlayer));

            }
        }

        /// <summary>
        /// Forwards the new status to the pool, which updates the matching entry.
        /// </summary>
        private void OnPlayerReadyStatusChanged(PlayerReadyStatusChangedSignal playerReadyStatusChangedSignal)
        {
            if (this.mirrorPlayersDictionary.TryGetValue(playerReadyStatusChangedSignal.EvlemexNetworkRoomPlayer, out var currentPlayer))
            {
                this.preGameMirrorPlayerPool.OnReadyStatusChanged(playerReadyStatusChangedSignal.ReadyStatus, currentPlayer);
            }
        }

        private void OnMatchmakingTicketStatusChangedCallback(MatchmakingTicket ticket)
        {
            Debug.Log("[PreGameController] TicketStatusChanged " + ticket.Status.ToString());

            // On a match, the room manager's ServerChangeScene is called with no scene argument.
            if (ticket.Status == MatchmakingTicketStatus.Matched)
            {
                this.evlemexNetworkRoomManager.ServerChangeScene();
            }
        }

        /// <summary>
        /// Completes the current state first, then loads the offline scene. The async operation is
        /// stored in Mirror's static NetworkManager.loadingSceneAsync.
        /// </summary>
        private void OnDisconnectedFromPreGame()
        {
            rootFacade.CompleteCurrentState();

            NetworkManager.loadingSceneAsync = SceneManager.LoadSceneAsync(evlemexNetworkRoomManager.offlineScene, LoadSceneMode.Single);
        }

        #region PreGame UI
        /// <summary>
        /// The start button can be pressed only while the signal reports that every player is
        /// ready.
        /// </summary>
        private void OnAllPlayersReady(AllPlayersReadySignal allPlayersReadySignal)
        {
            this.preGameView.SetStartButtonInteractable(allPlayersReadySignal.AllPlayersReady);
        }

        public void OnStartGameButton()
        {
            // Runs first so that the lobby has a seed before the game starts.
            CheckSeed();

            if (this.playFabLobbySystemSettings.OnlyMirror)
            {
                // In Mirror mode the host switches every client to the gameplay scene itself; in
                // PlayFab mode the facade starts the game.
                this.evlemexNetworkRoomManager.ServerChangeScene(this.evlemexNetworkRoomManager.GameplayScene);
            }
            else
            {
                this.playFabLobbySystemFacade.StartOnlineGame();
            }
        }

        public void OnBackButton()
        {
            // Mirror stops the host. PlayFab leaves the lobby and loads the offline scene
            // directly.
            if (this.playFabLobbySystemSettings.OnlyMirror)
            {
                this.evlemexNetworkRoomManager.StopHost();
            }
            else
            {
                this.playFabLobbySystemFacade.LeaveLobby();
                SceneManager.LoadSceneAsync(evlemexNetworkRoomManager.offlineScene, LoadSceneMode.Single);
            }
        }

        public void OnFriendsButton()
        {
            this.signalSystemFacade.FireSignal<ShowFriendsViewSignal>();
        }

        public void OnSeedValueChanged()
        {
            // The view clears the text whenever it contains a non-digit.
            preGameView.CheckIfInputNumberIsvalid();
        }
        /// <summary>
        /// The view turns the text into an absolute integer or an empty string, and SetSeedLobby
        /// ignores the empty case.
        /// </summary>
        public void OnSeedValueEndEdit()
        {
            var seed = preGameView.OnInputNumberSeedEdited();
            SetSeedLobby(seed);
        }
        /// <summary>
        /// int.Parse throws on non-integer text. The global seed is set first, then shown in the
        /// input field.
        /// </summary>
        private void OnSeedUpdated(string seedString)
        {
            FreeplayStartConditions.SEED_NUMBER = int.Parse(seedString);
            preGameView.SetSeedInputText(seedString);
        }
        /// <summary>
        /// Lets a joining client pick up a seed that was set before it arrived.
        /// </summary>
        private void UpdateSeed(Lobby lobby)
        {
            if (lobby.GetLobbyProperties().ContainsKey(CoopKeys.SEED))
            {
                OnSeedUpdated(lobby.GetLobbyProperties()[CoopKeys.SEED]);
            }
        }
        /// <summary>
        /// Does nothing without a lobby (Mirror mode) or when a seed already exists. Otherwise it
        /// picks a seed in [0, 90000000), since the int overload of Random.Range excludes its upper
        /// bound. A roll of 4821 is stored as "4821" and published.
        /// </summary>
        private void CheckSeed()
        {
            var currentLobby = playFabLobbySystemFacade.GetCurrentLobby();
            if(currentLobby == null || currentLobby.GetLobbyProperties().ContainsKey(CoopKeys.SEED))
            {
                return;
            }

            var randomSeed = Random.Range(0, 90000000);
            SetSeedLobby(randomSeed.ToString());
            FreeplayStartConditions.STARTING_EQUIPMENT = 1;
        }
        /// <summary>
        /// Empty text is ignored. SEED_NUMBER is set even when there is no lobby, and the lobby is
        /// updated only when one exists.
        /// </summary>
        private void SetSeedLobby(string seed)
        {
            if (seed.Equals(""))
            {
                return;
            }
            FreeplayStartConditions.SEED_NUMBER = int.Parse(seed);
            var lobby = playFabLobbySystemFacade.GetCurrentLobby();
            if (lobby == null)
            {
                return;
            }
            // Sets or adds SEED in the property dictionary, then sends the whole set through
            // UpdateLobbyData.
            var lobbyPropertys = lobby.GetLobbyProperties();
            if (lobbyPropertys.ContainsKey(CoopKeys.SEED))
            {
                lobbyPropertys[CoopKeys.SEED] = seed;
            }
            else
            {
                lobbyPropertys.TryAdd(CoopKeys.SEED, seed);
            }

            playFabLobbySystemFacade.UpdateLobbyData(lobbyPropertys);
        }

        /// <summary>
        /// Unity calls this on quit. It leaves the lobby in either mode.
        /// </summary>
        private void OnApplicationQuit()
        {
            playFabLobbySystemFacade.LeaveLobby();
        }

        #endregion
    }
}
