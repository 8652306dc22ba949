// Stand-in for PlayFab's client and authentication APIs (PlayFab, PlayFab.ClientModels, PlayFab.AuthenticationModels): an in-process sign-in service -- a custom id or Steam ticket logs in to a player id and entity key made from it, answered on the player loop.
using System;
using System.Collections.Generic;
using PlayFab.AuthenticationModels;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    /// <summary>
    /// These members are numbered by default from zero, unlike PlayFab's enum, whose codes carry
    /// fixed numeric values, so casting a code to int gives numbers other than PlayFab's.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown,
        InvalidParams,
        AccountNotFound,
        InvalidSteamTicket,
        NotAuthenticated,
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + ErrorMessage;
        }

        public override string ToString()
        {
            return GenerateErrorReport();
        }
    }

    public sealed class PlayFabAuthenticationContext
    {
        public string PlayFabId { get; set; }
        public string EntityId { get; set; }
        public string EntityType { get; set; }
        public string EntityToken { get; set; }
    }

    // The signed-in player of this process and the accounts made here.
    internal static class PlayFabSession
    {
        internal const string EntityType = "title_player_account";

        /// <summary>
        /// Accounts exist only in this dictionary for the life of the process, so a login key made
        /// in one run is unknown in the next, and without CreateAccount it fails with
        /// AccountNotFound; PlayFab keeps accounts on its servers.
        /// </summary>
        private static readonly Dictionary<string, string> playerIdsByLogin = new Dictionary<string, string>();
        private static int sessionCount;

        internal static string PlayFabId;
        internal static string EntityId;
        internal static string EntityToken;

        internal static bool LoggedIn
        {
            get { return PlayFabId != null; }
        }

        internal static void Login(string api, string loginKey, bool createAccount, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabCallbacks.Post(() =>
            {
                bool newlyCreated = false;
                if (!playerIdsByLogin.TryGetValue(loginKey, out string playFabId))
                {
                    if (!createAccount)
                    {
                        Fail(errorCallback, api, PlayFabErrorCode.AccountNotFound, "User not found");
                        return;
                    }
                    playFabId = PlayFabCallbacks.MakeId(loginKey);
                    playerIdsByLogin.Add(loginKey, playFabId);
                    newlyCreated = true;
                }

                sessionCount++;
                PlayFabId = playFabId;
                EntityId = PlayFabCallbacks.MakeId(EntityType + "/" + playFabId);
                EntityToken = PlayFabCallbacks.MakeId("entity-token/" + EntityId + "/" + sessionCount);

                LoginResult result = new LoginResult
                {
                    PlayFabId = playFabId,
                    NewlyCreated = newlyCreated,
                    SessionTicket = playFabId + "-" + PlayFabCallbacks.MakeId("session/" + playFabId + "/" + sessionCount),
                    EntityToken = new EntityTokenResponse
                    {
                        Entity = new ClientModels.EntityKey { Id = EntityId, Type = EntityType },
                        EntityToken = EntityToken,
                    },
                };
                resultCallback?.Invoke(result);
            });
        }

        internal static void Fail(Action<PlayFabError> errorCallback, string api, PlayFabErrorCode code, string message)
        {
            PlayFabError error = new PlayFabError { ApiEndpoint = api, Error = code, ErrorMessage = message };
            if (errorCallback != null)
            {
                errorCallback(error);
            }
            else
            {
                UnityEngine.Debug.LogError(error.GenerateErrorReport());
            }
        }
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return PlayFabSession.LoggedIn;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            const string api = "/Client/LoginWithCustomID";
            // Neither PlayFabSettings.TitleId nor request.TitleId is checked here, while the
            // PlayFab SDK reports an error when no title id is set.
            if (string.IsNullOrEmpty(request.CustomId))
            {
                PlayFabCallbacks.Post(() => PlayFabSession.Fail(errorCallback, api, PlayFabErrorCode.InvalidParams, "CustomId is required"));
                return;
            }
            PlayFabSession.Login(api, "custom:" + request.CustomId, request.CreateAccount == true, resultCallback, errorCallback);
        }

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            const string api = "/Client/LoginWithSteam";
            if (string.IsNullOrEmpty(request.SteamTicket))
            {
                PlayFabCallbacks.Post(() => PlayFabSession.Fail(errorCallback, api, PlayFabErrorCode.InvalidSteamTicket, "Steam ticket is required"));
                return;
            }
            // The ticket is not checked with Steam: any non-empty string logs in, and within this
            // process the same string gives the same account, whereas PlayFab validates the ticket
            // with Steam.
            PlayFabSession.Login(api, "steam:" + request.SteamTicket, request.CreateAccount == true, resultCallback, errorCallback);
        }
    }

    public static class PlayFabAuthenticationAPI
    {
        // Answers the signed-in player's entity key and token.
        public static void GetEntityToken(GetEntityTokenRequest request, Action<GetEntityTokenResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabCallbacks.Post(() =>
            {
                if (!PlayFabSession.LoggedIn)
                {
                    PlayFabSession.Fail(errorCallback, "/Authentication/GetEntityToken", PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    return;
                }
                resultCallback?.Invoke(new GetEntityTokenResponse
                {
                    Entity = new AuthenticationModels.EntityKey { Id = PlayFabSession.EntityId, Type = PlayFabSession.EntityType },
                    EntityToken = PlayFabSession.EntityToken,
                });
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string TitleId;
        public bool? CreateAccount;
        public string CustomId;
    }

    public class LoginWithSteamRequest
    {
        public string TitleId;
        public bool? CreateAccount;
        public string SteamTicket;
    }

    public class EntityKey
    {
        public string Id;
        public string Type;
    }

    public class EntityTokenResponse
    {
        public EntityKey Entity;
        public string EntityToken;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public string SessionTicket;
        public EntityTokenResponse EntityToken;
    }
}

namespace PlayFab.AuthenticationModels
{
    public class GetEntityTokenRequest
    {
    }

    public class EntityKey
    {
        public string Id;
        public string Type;
    }

    public class GetEntityTokenResponse
    {
        public EntityKey Entity;
        public string EntityToken;
    }
}

// Imported by the game but not used: no purchase or economy call exists here, so nothing is ever paid.
namespace PlayFab.EconomyModels
{
}

namespace PlayFab.SharedModels
{
}

namespace PlayFab.MultiplayerModels
{
}
