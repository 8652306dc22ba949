// Stand-in for PlayFab Multiplayer's lobbies and matchmaking (PlayFab.Multiplayer): held in memory in this process -- lobbies and tickets made here can be found, joined and left here; every event is raised on the player loop.
using System;
using System.Collections.Generic;

namespace PlayFab.Multiplayer
{
    public class PFEntityKey
    {
        public string Id { get; }
        public string Type { get; }

        public PFEntityKey(string id, string type)
        {
            Id = id;
            Type = type;
        }

        public PFEntityKey(PlayFabAuthenticationContext context) : this(context.EntityId, context.EntityType)
        {
        }
    }

    public class PlayFabMultiplayerErrorArgs
    {
        public int Code { get; }
        public string Message { get; }

        public PlayFabMultiplayerErrorArgs(int code, string message)
        {
            Code = code;
            Message = message;
        }
    }

    // Result codes passed to the completion events: Success, or a negative error.
    public static class LobbyError
    {
        public const int Success = 0;
        public const int NotInitialized = -1;
        public const int NotFound = -2;
        public const int LobbyFull = -3;
        public const int AlreadyMember = -4;
        public const int NotMember = -5;
        public const int InvalidFilter = -6;
        public const int NotOwner = -7;
    }

    public enum LobbyMemberRemovedReason
    {
        LocalUserLeftLobby,
        LocalUserForciblyRemoved,
        RemoteUserLeftLobby,
    }

    public class LobbyCreateConfiguration
    {
        public uint MaxMemberCount = 8;
        public IDictionary<string, string> SearchProperties = new Dictionary<string, string>();
        public IDictionary<string, string> LobbyProperties = new Dictionary<string, string>();
    }

    public class LobbyJoinConfiguration
    {
        public IDictionary<string, string> MemberProperties = new Dictionary<string, string>();
    }

    public class LobbySearchConfiguration
    {
        // Clauses "key eq 'value'" or "key ne 'value'" on search properties, joined by " and ".
        public string FilterString;
        public uint ClientSearchResultCount;
    }

    public class LobbySearchResult
    {
        public string LobbyId;
        public string ConnectionString;
        public PFEntityKey OwnerEntity;
        public uint MaxMemberCount;
        public uint CurrentMemberCount;
        public IDictionary<string, string> SearchProperties;
    }

    public class LobbyDataUpdate
    {
        public PFEntityKey NewOwner;
        public IDictionary<string, string> SearchProperties;
        public IDictionary<string, string> LobbyProperties;
    }

    public class LobbyMemberDataUpdate
    {
        public IDictionary<string, string> MemberProperties;
    }

    public class LobbyMemberUpdateSummary
    {
        public PFEntityKey Member;
        public IList<string> UpdatedMemberPropertyKeys;
    }

    public class Lobby
    {
        private readonly List<PFEntityKey> members = new List<PFEntityKey>();
        private readonly Dictionary<string, Dictionary<string, string>> memberProperties = new Dictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, string> lobbyProperties = new Dictionary<string, string>();
        private readonly Dictionary<string, string> searchProperties = new Dictionary<string, string>();
        private PFEntityKey owner;

        public string Id { get; }
        public string ConnectionString { get; }
        public uint MaxMemberCount { get; }

        internal Lobby(string id, uint maxMemberCount)
        {
            Id = id;
            // Connection strings here are the lobby ids themselves, which is why JoinLobby finds a
            // lobby by looking its connection string up in the id table; the PlayFab service hands
            // out a connection string of its own, distinct from the lobby id.
            ConnectionString = id;
            MaxMemberCount = maxMemberCount;
        }

        internal int MemberCount
        {
            get { return members.Count; }
        }

        internal PFEntityKey Owner
        {
            get { return owner; }
        }

        public IList<PFEntityKey> GetMembers()
        {
            return new List<PFEntityKey>(members);
        }

        // Copies: changing them changes nothing until sent with PostUpdate.
        public IDictionary<string, string> GetMemberProperties(PFEntityKey member)
        {
            return memberProperties.TryGetValue(member.Id, out Dictionary<string, string> properties)
                ? new Dictionary<string, string>(properties)
                : new Dictionary<string, string>();
        }

        public IDictionary<string, string> GetLobbyProperties()
        {
            return new Dictionary<string, string>(lobbyProperties);
        }

        public IDictionary<string, string> GetSearchProperties()
        {
            return new Dictionary<string, string>(searchProperties);
        }

        public bool TryGetOwner(out PFEntityKey owner)
        {
            owner = this.owner;
            return owner != null;
        }

        public void PostUpdate(PFEntityKey localUser, LobbyDataUpdate lobbyUpdate)
        {
            if (!IsMember(localUser))
            {
                PlayFabMultiplayer.RaiseError(LobbyError.NotMember, "Not a member of lobby " + Id);
                return;
            }
            if (localUser.Id != owner.Id)
            {
                PlayFabMultiplayer.RaiseError(LobbyError.NotOwner, "Only the owner may update lobby " + Id);
                return;
            }
            bool ownerUpdated = false;
            if (lobbyUpdate.NewOwner != null && IsMember(lobbyUpdate.NewOwner) && lobbyUpdate.NewOwner.Id != owner.Id)
            {
                owner = Find(lobbyUpdate.NewOwner.Id);
                ownerUpdated = true;
            }
            IList<string> searchKeys = Apply(searchProperties, lobbyUpdate.SearchProperties);
            IList<string> lobbyKeys = Apply(lobbyProperties, lobbyUpdate.LobbyProperties);
            PlayFabMultiplayer.RaiseLobbyUpdated(this, ownerUpdated, searchKeys, lobbyKeys, new List<LobbyMemberUpdateSummary>());
        }

        public void PostUpdate(PFEntityKey localUser, LobbyMemberDataUpdate memberUpdate)
        {
            if (!IsMember(localUser))
            {
                PlayFabMultiplayer.RaiseError(LobbyError.NotMember, "Not a member of lobby " + Id);
                return;
            }
            IList<string> keys = Apply(memberProperties[localUser.Id], memberUpdate.MemberProperties);
            List<LobbyMemberUpdateSummary> summaries = new List<LobbyMemberUpdateSummary>
            {
                new LobbyMemberUpdateSummary { Member = Find(localUser.Id), UpdatedMemberPropertyKeys = keys },
            };
            PlayFabMultiplayer.RaiseLobbyUpdated(this, false, new List<string>(), new List<string>(), summaries);
        }

        // The owner's place passes to the longest-standing member left; an empty lobby is closed.
        public void Leave(PFEntityKey localUser)
        {
            PFEntityKey member = localUser == null ? null : Find(localUser.Id);
            if (member == null)
            {
                PlayFabMultiplayer.RaiseError(LobbyError.NotMember, "Not a member of lobby " + Id);
                return;
            }
            members.Remove(member);
            memberProperties.Remove(member.Id);
            bool ownerUpdated = false;
            if (owner.Id == member.Id)
            {
                // This stub has no owner migration policy, so ownership always passes on as shown
                // or, in an empty lobby, is dropped; the real LobbyCreateConfiguration lets the
                // creator choose how ownership migrates.
                owner = members.Count > 0 ? members[0] : null;
                ownerUpdated = owner != null;
            }
            if (members.Count == 0)
            {
                PlayFabMultiplayer.CloseLobby(this);
            }
            PlayFabMultiplayer.RaiseMemberRemoved(this, member);
            if (ownerUpdated)
            {
                PlayFabMultiplayer.RaiseLobbyUpdated(this, true, new List<string>(), new List<string>(), new List<LobbyMemberUpdateSummary>());
            }
        }

        internal bool IsMember(PFEntityKey member)
        {
            return member != null && Find(member.Id) != null;
        }

        internal void AddMember(PFEntityKey member, IDictionary<string, string> properties)
        {
            members.Add(member);
            memberProperties[member.Id] = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            if (owner == null)
            {
                owner = member;
            }
        }

        internal void SetProperties(IDictionary<string, string> search, IDictionary<string, string> lobby)
        {
            Apply(searchProperties, search);
            Apply(lobbyProperties, lobby);
        }

        private PFEntityKey Find(string id)
        {
            return members.Find(m => m.Id == id);
        }

        // A null value removes the key. Answers the keys that changed.
        private static IList<string> Apply(Dictionary<string, string> target, IDictionary<string, string> changes)
        {
            List<string> changed = new List<string>();
            if (changes == null)
            {
                return changed;
            }
            foreach (KeyValuePair<string, string> change in changes)
            {
                target.TryGetValue(change.Key, out string old);
                if (old == change.Value)
                {
                    continue;
                }
                if (change.Value == null)
                {
                    target.Remove(change.Key);
                }
                else
                {
                    target[change.Key] = change.Value;
                }
                changed.Add(change.Key);
            }
            return changed;
        }
    }

    public enum MatchmakingTicketStatus
    {
        Creating,
        Joining,
        WaitingForPlayers,
        WaitingForMatch,
        Matched,
        Canceled,
        Failed,
    }

    public class MatchUser
    {
        public PFEntityKey LocalUser { get; }
        public string AttributesJson { get; }

        public MatchUser(PFEntityKey localUser, string attributesJson)
        {
            LocalUser = localUser;
            AttributesJson = attributesJson;
        }
    }

    // A ticket waits for every member it names; once all have joined it is matched. Status reads
    // what the last delivered status event said.
    public class MatchmakingTicket
    {
        private readonly List<PFEntityKey> expected;
        private readonly List<PFEntityKey> joined = new List<PFEntityKey>();
        private MatchmakingTicketStatus state = MatchmakingTicketStatus.Creating;

        public string TicketId { get; }
        public string QueueName { get; }
        public MatchmakingTicketStatus Status { get; private set; }

        internal MatchmakingTicket(string ticketId, string queueName, IList<PFEntityKey> membersToMatchWith)
        {
            TicketId = ticketId;
            QueueName = queueName;
            expected = membersToMatchWith == null ? new List<PFEntityKey>() : new List<PFEntityKey>(membersToMatchWith);
            Status = MatchmakingTicketStatus.Creating;
        }

        public IList<PFEntityKey> GetMembers()
        {
            return new List<PFEntityKey>(joined);
        }

        public void Cancel()
        {
            if (state == MatchmakingTicketStatus.Matched || state == MatchmakingTicketStatus.Canceled)
            {
                return;
            }
            SetState(MatchmakingTicketStatus.Canceled);
            PlayFabMultiplayer.CloseTicket(this);
        }

        internal void Join(PFEntityKey member)
        {
            if (!joined.Exists(m => m.Id == member.Id))
            {
                joined.Add(member);
            }
            // A ticket is matched once every member named at creation has joined, with no other
            // ticket, queue rule or MatchUser attributes consulted; the real matchmaking service
            // instead pairs tickets by the rules of the named queue.
            if (expected.TrueForAll(e => joined.Exists(m => m.Id == e.Id)))
            {
                SetState(MatchmakingTicketStatus.Matched);
                PlayFabMultiplayer.CloseTicket(this);
            }
            else if (state != MatchmakingTicketStatus.WaitingForPlayers)
            {
                SetState(MatchmakingTicketStatus.WaitingForPlayers);
            }
        }

        private void SetState(MatchmakingTicketStatus status)
        {
            state = status;
            PlayFabMultiplayer.RaiseTicketStatusChanged(this, status, () => Status = status);
        }
    }

    public static class PlayFabMultiplayer
    {
        public delegate void OnErrorEventHandler(PlayFabMultiplayerErrorArgs args);
        public delegate void OnLobbyCreateAndJoinCompletedHandler(Lobby lobby, int result);
        public delegate void OnLobbyJoinCompletedHandler(Lobby lobby, PFEntityKey newMember, int result);
        public delegate void OnLobbyFindLobbiesCompletedHandler(IList<LobbySearchResult> searchResults, PFEntityKey searchingEntity, int result);
        public delegate void OnLobbyMemberAddedHandler(Lobby lobby, PFEntityKey member);
        public delegate void OnLobbyMemberRemovedHandler(Lobby lobby, PFEntityKey member, LobbyMemberRemovedReason reason);
        public delegate void OnLobbyUpdatedHandler(Lobby lobby, bool ownerUpdated, bool maxMembersUpdated, bool accessPolicyUpdated, bool membershipLockUpdated, IList<string> updatedSearchPropertyKeys, IList<string> updatedLobbyPropertyKeys, IList<LobbyMemberUpdateSummary> memberUpdates);
        public delegate void OnMatchmakingTicketStatusChangedHandler(MatchmakingTicket ticket);
        public delegate void OnMatchmakingTicketCompletedHandler(MatchmakingTicket ticket, int result);

        public static event OnErrorEventHandler OnError;
        public static event OnLobbyCreateAndJoinCompletedHandler OnLobbyCreateAndJoinCompleted;
        public static event OnLobbyJoinCompletedHandler OnLobbyJoinCompleted;
        public static event OnLobbyFindLobbiesCompletedHandler OnLobbyFindLobbiesCompleted;
        public static event OnLobbyMemberAddedHandler OnLobbyMemberAdded;
        public static event OnLobbyMemberRemovedHandler OnLobbyMemberRemoved;
        public static event OnLobbyUpdatedHandler OnLobbyUpdated;
        public static event OnMatchmakingTicketStatusChangedHandler OnMatchmakingTicketStatusChanged;
        public static event OnMatchmakingTicketCompletedHandler OnMatchmakingTicketCompleted;

        private static readonly Dictionary<string, Lobby> lobbies = new Dictionary<string, Lobby>();
        private static readonly Dictionary<string, MatchmakingTicket> tickets = new Dictionary<string, MatchmakingTicket>();
        private static bool initialized;
        private static PlayFabAuthenticationContext entityToken;

        public static void Initialize()
        {
            initialized = true;
        }

        public static void SetEntityToken(PlayFabAuthenticationContext authContext)
        {
            entityToken = authContext;
        }

        public static void CreateAndJoinLobby(PFEntityKey creator, LobbyCreateConfiguration createConfiguration, LobbyJoinConfiguration joinConfiguration)
        {
            if (!Ready())
            {
                PlayFabCallbacks.Post(() => OnLobbyCreateAndJoinCompleted?.Invoke(null, LobbyError.NotInitialized));
                return;
            }
            Lobby lobby = new Lobby(Guid.NewGuid().ToString(), createConfiguration.MaxMemberCount);
            lobby.SetProperties(createConfiguration.SearchProperties, createConfiguration.LobbyProperties);
            lobby.AddMember(creator, joinConfiguration?.MemberProperties);
            lobbies.Add(lobby.Id, lobby);
            PlayFabCallbacks.Post(() => OnLobbyMemberAdded?.Invoke(lobby, creator));
            PlayFabCallbacks.Post(() => OnLobbyCreateAndJoinCompleted?.Invoke(lobby, LobbyError.Success));
        }

        public static void JoinLobby(PFEntityKey newMember, string connectionString, LobbyJoinConfiguration joinConfiguration)
        {
            lobbies.TryGetValue(connectionString ?? string.Empty, out Lobby lobby);
            int result = !Ready() ? LobbyError.NotInitialized
                : lobby == null ? LobbyError.NotFound
                : lobby.IsMember(newMember) ? LobbyError.AlreadyMember
                : lobby.MemberCount >= lobby.MaxMemberCount ? LobbyError.LobbyFull
                : LobbyError.Success;
            if (result != LobbyError.Success)
            {
                PlayFabCallbacks.Post(() => OnLobbyJoinCompleted?.Invoke(lobby, newMember, result));
                return;
            }
            lobby.AddMember(newMember, joinConfiguration?.MemberProperties);
            // As on creating: the member is added before the join completes.
            PlayFabCallbacks.Post(() => OnLobbyMemberAdded?.Invoke(lobby, newMember));
            PlayFabCallbacks.Post(() => OnLobbyJoinCompleted?.Invoke(lobby, newMember, LobbyError.Success));
        }

        // Answers the open lobbies of this process that have room and match the filter.
        public static void FindLobbies(PFEntityKey searchingEntity, LobbySearchConfiguration searchConfiguration)
        {
            List<LobbySearchResult> results = new List<LobbySearchResult>();
            int result = Ready() ? LobbyError.Success : LobbyError.NotInitialized;
            foreach (Lobby lobby in lobbies.Values)
            {
                if (result != LobbyError.Success)
                {
                    break;
                }
                if (lobby.MemberCount >= lobby.MaxMemberCount)
                {
                    continue;
                }
                IDictionary<string, string> search = lobby.GetSearchProperties();
                bool? matches = Matches(searchConfiguration?.FilterString, search);
                if (matches == null)
                {
                    result = LobbyError.InvalidFilter;
                    results.Clear();
                    break;
                }
                if (matches == true)
                {
                    results.Add(new LobbySearchResult
                    {
                        LobbyId = lobby.Id,
                        ConnectionString = lobby.ConnectionString,
                        OwnerEntity = lobby.Owner,
                        MaxMemberCount = lobby.MaxMemberCount,
                        CurrentMemberCount = (uint)lobby.MemberCount,
                        SearchProperties = search,
                    });
                }
            }
            uint limit = searchConfiguration == null ? 0u : searchConfiguration.ClientSearchResultCount;
            if (limit > 0 && results.Count > limit)
            {
                results.RemoveRange((int)limit, results.Count - (int)limit);
            }
            PlayFabCallbacks.Post(() => OnLobbyFindLobbiesCompleted?.Invoke(results, searchingEntity, result));
        }

        private static bool Ready()
        {
            return initialized && entityToken != null;
        }

        // null when the filter is not understood.
        private static bool? Matches(string filter, IDictionary<string, string> properties)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            foreach (string clause in filter.Split(new[] { " and " }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = clause.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                // Only eq and ne are understood here, so a clause such as "key lt 'value'" makes
                // the whole search fail with InvalidFilter; the service's lobby filters also
                // accept ordering comparisons such as lt and gt.
                if (parts.Length != 3 || (parts[1] != "eq" && parts[1] != "ne"))
                {
                    return null;
                }
                string value = parts[2].Trim('\'');
                properties.TryGetValue(parts[0], out string actual);
                if ((actual == value) != (parts[1] == "eq"))
                {
                    return false;
                }
            }
            return true;
        }

        internal static void CloseLobby(Lobby lobby)
        {
            lobbies.Remove(lobby.Id);
        }

        internal static void CloseTicket(MatchmakingTicket ticket)
        {
            tickets.Remove(ticket.TicketId);
        }

        internal static void RaiseError(int code, string message)
        {
            PlayFabCallbacks.Post(() => OnError?.Invoke(new PlayFabMultiplayerErrorArgs(code, message)));
        }

        internal static void RaiseMemberRemoved(Lobby lobby, PFEntityKey member)
        {
            // Every removal is reported as LocalUserLeftLobby, even to handlers watching another
            // member leave; the real SDK reports RemoteUserLeftLobby when the member who left is
            // not a local user.
            PlayFabCallbacks.Post(() => OnLobbyMemberRemoved?.Invoke(lobby, member, LobbyMemberRemovedReason.LocalUserLeftLobby));
        }

        internal static void RaiseLobbyUpdated(Lobby lobby, bool ownerUpdated, IList<string> searchKeys, IList<string> lobbyKeys, IList<LobbyMemberUpdateSummary> memberUpdates)
        {
            // The max-members, access-policy and membership-lock flags are always passed as false,
            // since this stub has none of those settings to change; the real event sets them when
            // the service reports such a change.
            PlayFabCallbacks.Post(() => OnLobbyUpdated?.Invoke(lobby, ownerUpdated, false, false, false, searchKeys, lobbyKeys, memberUpdates));
        }

        internal static void RaiseTicketStatusChanged(MatchmakingTicket ticket, MatchmakingTicketStatus status, Action deliver)
        {
            PlayFabCallbacks.Post(() =>
            {
                deliver();
                OnMatchmakingTicketStatusChanged?.Invoke(ticket);
            });
            if (status == MatchmakingTicketStatus.Matched || status == MatchmakingTicketStatus.Canceled)
            {
                int result = status == MatchmakingTicketStatus.Matched ? LobbyError.Success : LobbyError.NotFound;
                PlayFabCallbacks.Post(() => OnMatchmakingTicketCompleted?.Invoke(ticket, result));
            }
        }
    }
}
