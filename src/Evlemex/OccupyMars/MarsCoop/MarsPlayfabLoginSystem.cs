/*
 * Implements the PlayFab login flows. It uses Steam login when the services report they are
 * initialised, and otherwise custom-ID login with an ID created on the device and kept in
 * PlayerPrefs. Every login request shares the same success and failure callbacks. Success
 * initialises PlayFab multiplayer, then asynchronously fetches an entity token, stores it as the
 * authentication context and entity key in the shared settings object, and fires
 * LobbyInvitesSignal. Failure fires a negative login result signal.
 */
using System;
using System.Security.Cryptography;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.Services;
using Evlemex.OpenCoop.Signal;
using Pyramid.Signal;
using UnityEngine;
using PlayFab;
using PlayFab.AuthenticationModels;
using PlayFab.ClientModels;
using PlayFab.Multiplayer;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class MarsPlayfabLoginSystem : IPlayFabLoginSystem
    {
        private readonly ISignalSystemFacade signalSystemFacade;
        private readonly IPlayFabLoginSystemSettings playFabLoginSystemSettings;
        private readonly IServices services;

        public MarsPlayfabLoginSystem(ISignalSystemFacade signalSystemFacade, IServices services,
            IPlayFabLoginSystemSettings playFabLoginSystemSettings)
        {
            this.signalSystemFacade = signalSystemFacade;
            this.services = services;
            this.playFabLoginSystemSettings = playFabLoginSystemSettings;
        }
        
        public void PlayFabLoginWithSteam()
        {
            // If the services are not initialised, nothing is sent and no result signal is fired.
            if (services.IsInitialized())
            {
                PlayFabClientAPI.LoginWithSteam(CreateSteamID(), OnLoginSuccess, OnLoginFailure);
            }
        }

        public void PlayFabAutoLogin()
        {
            // An existing session is not logged in again. Only the entity token and key are
            // refreshed, and no login result signal is fired on this path.
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                Debug.LogError("[Playfab] Already logged in!");
                CreateEntity();
                return;
            }

            if (services.IsInitialized())
            {
                PlayFabClientAPI.LoginWithSteam(CreateSteamID(), OnLoginSuccess, OnLoginFailure);
            }
            else
            {
                PlayFabClientAPI.LoginWithCustomID(CreateCustomID(), OnLoginSuccess, OnLoginFailure);
            }
        }

        public void PlayFabLoginWithNewCustomID()
        {
            // Passing true replaces the stored device ID, so this request is for a fresh account.
            PlayFabClientAPI.LoginWithCustomID(CreateCustomID(true), OnLoginSuccess, OnLoginFailure);
        }

        public void PlayFabLoginWithExistCustomID(string specificID)
        {
            Debug.Log("TRY ID");
            // CreateAccount is true, so an ID that PlayFab does not know creates a new account
            // instead of failing.
            PlayFabClientAPI.LoginWithCustomID(
                new LoginWithCustomIDRequest
                {
                    TitleId = PlayFabSettings.TitleId,
                    CreateAccount = true,
                    CustomId = specificID,
                },
                OnLoginSuccess,
                OnLoginFailure);
        }

        private LoginWithCustomIDRequest CreateCustomID(bool newID = false)
        {
            return new LoginWithCustomIDRequest
            {
                TitleId = PlayFabSettings.TitleId,
                CreateAccount = true,
                CustomId = GetUniqueID(newID),
            };
        }

        private LoginWithSteamRequest CreateSteamID()
        {
            return new LoginWithSteamRequest
            {
                TitleId = PlayFabSettings.TitleId,
                CreateAccount = true,
                SteamTicket = services.GetAuthTicket()
            };
        }

        private void OnLoginSuccess(LoginResult result)
        {
            // The login result signal is fired before the entity token request completes, so
            // PFEntityKey is only ready once LobbyInvitesSignal arrives.
            PlayFabMultiplayer.Initialize();
            PlayFabMultiplayer.OnError += ErrorCallback;
            CreateEntity();
            signalSystemFacade.FireSignal(new PlayFabLogin_ResultSignal(true));
            Debug.LogWarning("[PlayFabLoginSystem] Login success! Your ID" + result.PlayFabId);
        }

        private void CreateEntity()
        {
            // This runs asynchronously. The context is written only in the success callback, and a
            // failure only goes to the error log.
            PlayFabAuthenticationAPI.GetEntityToken(new GetEntityTokenRequest(), entityResult =>
            {
                playFabLoginSystemSettings.PlayFabAuthenticationContext = new PlayFabAuthenticationContext
                {
                    EntityId = entityResult.Entity.Id,
                    EntityType = entityResult.Entity.Type,
                    EntityToken = entityResult.EntityToken,
                    PlayFabId = entityResult.Entity.Id,
                };

                PlayFabMultiplayer.SetEntityToken(playFabLoginSystemSettings.PlayFabAuthenticationContext);
                CreatePFEntity();
            }, ErrorCallback);
        }

        private void OnLoginFailure(PlayFabError error)
        {
            Debug.LogError("[PlayFabLoginSystem] Login failed! See more at... " + error.GenerateErrorReport());
            signalSystemFacade.FireSignal(new PlayFabLogin_ResultSignal(false));
        }

        private void CreatePFEntity()
        {
            // Reads the context stored just before, so it must run after the token callback has
            // filled it in.
            playFabLoginSystemSettings.PFEntityKey = new PFEntityKey(playFabLoginSystemSettings.PlayFabAuthenticationContext);
            signalSystemFacade.FireSignal<LobbyInvitesSignal>();
        }

        private void ErrorCallback(PlayFabError errorCallback)
        {
            Debug.Log("[PlayFabLoginSystem] Something went wrong...See more at:" + errorCallback);
        }

        private void ErrorCallback(PlayFabMultiplayerErrorArgs args)
        {
            Debug.Log("[PlayFabLoginSystem] Something went wrong...Seem more at:" + args.Code.ToString() + " :: " +
                      args.Message);
        }

        public string GetUniqueID(bool generateNewIDState = false)
        {
            string guid_Id;

            //Generate a new GUID if one doesnt exist
            if ((PlayerPrefs.HasKey("guid") == false) || generateNewIDState == true)
            {
                // The ID is saved under the guid key, so later launches log into the same account
                // unless a new ID is forced.
                guid_Id = GenerateGUID();
                PlayerPrefs.SetString("guid", guid_Id);
            }
            else
            {
                guid_Id = PlayerPrefs.GetString("guid");
            }

            return guid_Id;
        }

        public string GenerateGUID()
        {
            using var random = RandomNumberGenerator.Create();
            //Get the total seconds since 1970
            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            // Seconds elapsed since epochStart, rounded to an int by Convert and written in hex as
            // the first part.
            double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;

            // The result has five dash-separated hex parts: the timestamp, then four random values
            // each below 1,000,000,000, so each takes at most eight hex digits. For example, a
            // random 255 is written as FF.
            string guid = String.Format("{0:X}", Convert.ToInt32(timestamp)) + "-" +
                          String.Format("{0:X}", NextSecureInt(random, 1000000000)) + "-" +
                          String.Format("{0:X}", NextSecureInt(random, 1000000000)) + "-" +
                          String.Format("{0:X}", NextSecureInt(random, 1000000000)) + "-" +
                          String.Format("{0:X}", NextSecureInt(random, 1000000000));

            Debug.Log("[PlayFabLoginSystem] New custom ID generated");

            return guid;
        }

        private static int NextSecureInt(RandomNumberGenerator random, int maxExclusive)
        {
            var bytes = new byte[4];
            random.GetBytes(bytes);
            // Four random bytes are read as an unsigned int and reduced modulo maxExclusive to the
            // range 0 to maxExclusive minus one. For example, 1,500,000,000 with a bound of
            // 1,000,000,000 gives 500,000,000.
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxExclusive);
        }

        public bool IsLoggedIn()
        {
            return PlayFabClientAPI.IsClientLoggedIn();
        }
    }
}
