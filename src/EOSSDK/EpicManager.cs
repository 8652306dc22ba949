/*
 * Connects the game to Epic Online Services through the IShop interface. InitShop initializes the
 * SDK, creates the platform and starts an asynchronous Auth login. If that login completes with a
 * failure, it tries a second credential type. A successful login swaps the account's auth token
 * for a Connect product user id, and later achievement unlocks are sent for that id. UpdateShop
 * has to be called regularly because SDK callbacks are delivered during PlatformInterface.Tick,
 * and DisableShop releases the platform and shuts the SDK down. The password, nickname and locale
 * are read from command-line arguments of the form key=value.
 */
using System;
using System.Linq;
using _01_TelsaRen.Scripts.SDK;
using Epic.OnlineServices;
using Epic.OnlineServices.Auth;
using UnityEngine;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Leaderboards;
using Epic.OnlineServices.Stats;
using Epic.OnlineServices.UserInfo;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace EOSSDK
{
    public class EpicManager : IShop
    {
        /// <summary>
        /// Keys looked up by GetArgumentFromCmd, which matches any argument that contains the key
        /// anywhere in its text.
        /// </summary>
        private const string passwordIndex = "AUTH_PASSWORD";
        private const string nickNameIndex = "epicusername";
        private const string languageIndex = "epiclocale";
        
        public string m_ProductName = "Occupy Mars";                     // name of the product that is being made
    
        public string m_ProductVersion = "1.0";                             // The product version is used for metric gathering.  It is a string in the format "Major.Minor.Patch" for tracking version related changes.
    
        public string m_ProductId = "YOUR_PRODUCT_ID";                              // ID for the game assigned by EOS. It can be found on the Epic Dev Web Dev Site
    
        public string m_SandboxId = "YOUR_SANDBOX_ID";             // ID of the current sandbox where testing is done.  It can be found on the Epic Dev Web Dev Site.
    
        public string m_DeploymentId = "YOUR_DEPLOYMENT_ID";          // ID of the current deployment.  It can be found on the Epic Dev Web Dev Site.
    
        public string m_ClientId = "YOUR_CLIENT_ID";            // ID for this client used for authentication.  It can be found on the Epic Dev Web Dev Site.
    
        public string m_ClientSecret = "YOUR_CLIENT_SECRET";        // Secret key for this client used for authentication.  It can be found on the Epic Dev Web Dev Site.

        public string m_LoginCredentialId;


        public string m_LoginCredentialToken;


        /// <summary>
        /// Credential type for the first login attempt; its token comes from the command line
        /// rather than m_LoginCredentialToken.
        /// </summary>
        public LoginCredentialType m_LoginCredentialType = LoginCredentialType.ExchangeCode;


        /// <summary>
        /// Fallback credential type, used only after the first attempt reports a final failure; it
        /// uses m_LoginCredentialToken.
        /// </summary>
        public LoginCredentialType m_LoginCredentialTypePlanB = LoginCredentialType.AccountPortal;
        /// <summary>
        /// Filled only by a successful first login attempt; the fallback path leaves it unchanged.
        /// </summary>
        public IdToken? IdToken;
        /// <summary>
        /// Static, so every instance shares one platform; DisableShop sets it back to null.
        /// </summary>
        static PlatformInterface s_PlatformInterface;
        private AchievementsInterface achievementsInterface;
        private StatsInterface statsInterface;
        private UserInfoInterface _userInfoInterface;
        /// <summary>
        /// UpdateShop adds frame time to m_PlatformTickTimer and ticks the SDK once it reaches this
        /// many seconds.
        /// </summary>
        private const float c_PlatformTickInterval = 0.1f;
        private float m_PlatformTickTimer = 0;
        /// <summary>
        /// Static flag written by the login callbacks; UnlockShopAchievement does nothing while it
        /// is false. It becomes true right after the Connect login starts, before a product user id
        /// exists.
        /// </summary>
        protected static bool isAuthLoginSucssed = false;
        private string language = "";
        protected bool m_bInitialized = false;
        public bool Initialized => m_bInitialized;

        /// <summary>
        /// Replaced when the Connect login or CreateUser succeeds; it is the user id that
        /// achievement and stat options use.
        /// </summary>
        static ProductUserId localProductUserId = new ProductUserId(); 
        static IngestData ingestData = new IngestData();
        /// <summary>
        /// Built once and then reused; AchievementIds stays null until either the Connect login
        /// callback or UnlockShopAchievement fills it in.
        /// </summary>
        private UnlockAchievementsOptions unlockAchievementsOptions;
        private IngestStatOptions ingestStatOptions;
        private Epic.OnlineServices.Connect.CopyIdTokenOptions copyIdToken;
        private EpicAccountId _epicAccountId;

        public EpicAccountId EpicAccountId => _epicAccountId;

        public void InitShop()
        {
            var initializeOptions = new InitializeOptions
            {
                ProductName = m_ProductName,
                ProductVersion = m_ProductVersion
            };
            // Initialize has to succeed before PlatformInterface.Create can be called; any other
            // result throws, so the platform is never created.
            var initializeResult = PlatformInterface.Initialize(ref initializeOptions);

            if (initializeResult != Result.Success)
            {
                throw new Exception("Failed to initialize platform: " + initializeResult);
            }

            // Set as soon as Initialize succeeds, so it is already true if Create fails on the
            // next step.
            m_bInitialized = true;

            var options = new Epic.OnlineServices.Platform.Options()
            {
                ProductId = m_ProductId,
                SandboxId = m_SandboxId,
                DeploymentId = m_DeploymentId,
                ClientCredentials = new ClientCredentials()
                {
                    ClientId = m_ClientId,
                    ClientSecret = m_ClientSecret
                }
            };

            s_PlatformInterface = Epic.OnlineServices.Platform.PlatformInterface.Create(ref options);
            if (s_PlatformInterface == null)
            {
                throw new Exception("Failed to create platform");
            }

            // Id comes from m_LoginCredentialId, and Token is the value of the AUTH_PASSWORD=...
            // argument, or empty when that argument is absent.
            Epic.OnlineServices.Auth.LoginOptions loginOptions = new Epic.OnlineServices.Auth.LoginOptions
            {
                Credentials = new Epic.OnlineServices.Auth.Credentials { Type = m_LoginCredentialType, Id = m_LoginCredentialId, Token = GetArgumentFromCmd(passwordIndex) }
            };
            // Login returns at once; this callback runs later, inside a Tick driven by UpdateShop.
            s_PlatformInterface.GetAuthInterface().Login(ref loginOptions, null, (ref Epic.OnlineServices.Auth.LoginCallbackInfo loginCallbackInfo) =>
            {

                if (loginCallbackInfo.ResultCode == Result.Success)
                {
                    Debug.LogError("Default Login succeeded epic id " + loginCallbackInfo.LocalUserId);
                    _epicAccountId = loginCallbackInfo.LocalUserId;
                    // _epicAccountId has to be assigned first, because GetEOSProductyUserID copies
                    // the auth token for that account.
                    GetEOSProductyUserID();
                    isAuthLoginSucssed = true;
                    IdToken = new IdToken();
                    Epic.OnlineServices.Auth.CopyIdTokenOptions copyIdTokenOptions = new Epic.OnlineServices.Auth.CopyIdTokenOptions
                    {
                        AccountId = loginCallbackInfo.LocalUserId,
                    };
                    // The out parameter overwrites the IdToken created just above with the copied
                    // token.
                    s_PlatformInterface.GetAuthInterface().CopyIdToken(ref copyIdTokenOptions, out IdToken);
                }
                else
                {
                    // Only results that the SDK treats as a finished operation start the fallback;
                    // interim results are ignored.
                    if (Common.IsOperationComplete(loginCallbackInfo.ResultCode))
                    {
                        Debug.LogError("Default Login failed: " + loginCallbackInfo.ResultCode + ". Trying to login with TypePlanB: " +
                                       m_LoginCredentialTypePlanB);

                        // Reassigns the captured loginOptions for the second attempt, using the
                        // fallback type and the token field.
                        loginOptions = new Epic.OnlineServices.Auth.LoginOptions
                        {
                            Credentials = new Epic.OnlineServices.Auth.Credentials { Type = m_LoginCredentialTypePlanB, Id = m_LoginCredentialId, Token = m_LoginCredentialToken }
                        };
                        s_PlatformInterface.GetAuthInterface().Login(ref loginOptions, null, (ref Epic.OnlineServices.Auth.LoginCallbackInfo loginCallbackInfoB) =>
                        {

                            if (loginCallbackInfoB.ResultCode == Result.Success)
                            {
                                Debug.LogError("PlanB Login succeeded: " + loginCallbackInfoB.LocalUserId);

                                _epicAccountId = loginCallbackInfoB.LocalUserId;
                                GetEOSProductyUserID();
                                isAuthLoginSucssed = true;
                            }
                            else
                            {
                                if (Common.IsOperationComplete(loginCallbackInfoB.ResultCode))
                                {
                                    Debug.LogError("PlanB Login failed: " + loginCallbackInfoB.ResultCode);
                                    // Only a final failure of the fallback clears the flag; a
                                    // fallback success sets it to true as in the first path.
                                    isAuthLoginSucssed = false;
                                }
                            }
                        });
                    }
                }
            });

            // These interfaces are fetched right after the login starts, so they exist even before
            // any login has completed.
            achievementsInterface = s_PlatformInterface.GetAchievementsInterface();
            statsInterface = s_PlatformInterface.GetStatsInterface();
        }

        /// <summary>
        /// Swaps the Epic account's auth token for a Connect login. If the token can't be copied,
        /// nothing happens and nothing is logged.
        /// </summary>
        private void GetEOSProductyUserID()
        {
            var connectInterface = s_PlatformInterface.GetConnectInterface();
            var copyUserAuthToken = new CopyUserAuthTokenOptions();
            if (s_PlatformInterface.GetAuthInterface()
                    .CopyUserAuthToken(ref copyUserAuthToken, _epicAccountId, out var token) == Result.Success &&
                token.HasValue)
            {
                var loginOptions = new Epic.OnlineServices.Connect.LoginOptions
                {
                    Credentials = new Epic.OnlineServices.Connect.Credentials
                    {
                        Token = token.Value.AccessToken,
                        Type = ExternalCredentialType.Epic
                    }
                };
                connectInterface.Login(ref loginOptions, null, (ref Epic.OnlineServices.Connect.LoginCallbackInfo data) =>
                {
                    if (data.ResultCode == Result.Success)
                    {
                        localProductUserId = data.LocalUserId;

                        // Also copies the native handle from the callback's user id onto the
                        // stored id.
                        localProductUserId.InnerHandle = data.LocalUserId.InnerHandle;
                        // Prebuilds single-entry options; UnlockShopAchievement later overwrites
                        // slot 0 with the requested achievement.
                        this.unlockAchievementsOptions = new UnlockAchievementsOptions
                        {
                            UserId = localProductUserId,
                            AchievementIds = new Utf8String[] { "sth" }
                        };
                        this.ingestStatOptions = new IngestStatOptions()
                        {
                            LocalUserId = localProductUserId,
                            TargetUserId = localProductUserId,
                            Stats = new[] { ingestData }
                        };
                    }
                    else if (data.ResultCode == Result.InvalidUser)
                    {
                        //acciont is not matched
                        //create new user
                        var createUserOptions = new Epic.OnlineServices.Connect.CreateUserOptions
                        {
                            ContinuanceToken = data.ContinuanceToken
                        };
                        Debug.LogError("Can't login, trying to create user on ContinuanceToken");
                        connectInterface.CreateUser(ref createUserOptions, null, this.CreateUser);
                    }
                    else
                    {
                        Debug.LogError("Failed to login user to services. " + data.ResultCode);
                    }
                });
            }
        }
        
        /// <summary>
        /// Callback for the continuance-token CreateUser call. It stores the new product user id
        /// but doesn't build unlockAchievementsOptions, so UnlockShopAchievement builds them on
        /// first use.
        /// </summary>
        void CreateUser(ref Epic.OnlineServices.Connect.CreateUserCallbackInfo fixData)
        {
            if (fixData.ResultCode == Result.Success)
            {
                localProductUserId = fixData.LocalUserId;

                Debug.LogError("New CreateUser localProductUserId: "+localProductUserId);
            }
            else
            {
                Debug.LogError("Failed to create user for service. " + fixData.ResultCode);
            }
        }



        /// <summary>
        /// Throttles SDK ticks. At about 60 frames per second each frame adds roughly 0.0167 s, so
        /// a Tick runs about every sixth or seventh frame. Resetting the timer to zero drops any
        /// overshoot.
        /// </summary>
        public void UpdateShop()
        {
            if (s_PlatformInterface != null)
            {
                m_PlatformTickTimer += Time.deltaTime;
                if (m_PlatformTickTimer >= c_PlatformTickInterval)
                {
                    m_PlatformTickTimer = 0;
                    s_PlatformInterface.Tick();
                }
            }
        }
        /// <summary>
        /// Releases the platform before shutting the SDK down. Setting the field to null stops
        /// UpdateShop from ticking afterwards.
        /// </summary>
        public void DisableShop()
        {
            if (s_PlatformInterface != null)
            {
                s_PlatformInterface.Release();
                s_PlatformInterface = null;
                PlatformInterface.Shutdown();
            }
        }

        public void SetAchievementProgress(Achievement achievement, int current, int max)
        {
        }

        /// <summary>
        /// Caches the locale argument. An empty string means nothing was read, so a missing
        /// argument is looked up again on every call. For example, epiclocale=pt-BR and
        /// epiclocale=pt both give PtBR, and any code not in the list falls back to ENG.
        /// </summary>
        public ShopLanguage GetDefaultLanguage()
        {
            if (language == "")
            {
                language = GetArgumentFromCmd(languageIndex);
            }
            

            switch (language)
            {
                case "de": return ShopLanguage.DE;
                case "fr": return ShopLanguage.FR;
                case "it": return ShopLanguage.IT;
                case "pl": return ShopLanguage.PL;
                case "ru": return ShopLanguage.RU;
                case "zh-Hans": return ShopLanguage.CHI;
                case "en": return ShopLanguage.ENG;
                case "es": return ShopLanguage.ESP;
                case "ja": return ShopLanguage.JP;
                case "nl": return ShopLanguage.NL;
                case "tr": return ShopLanguage.TR;
                case "pt": return ShopLanguage.PtBR;
                case "pt-BR": return ShopLanguage.PtBR;
                default: return ShopLanguage.ENG;
            }
        }
        /// <summary>
        /// Logs every argument, replacing any that contains the password key with &lt;hidden&gt;.
        /// It then returns the text between the first and second '=' of the first argument that
        /// contains the key. For example, -AUTH_PASSWORD=abc gives abc, while a=b=c gives b. When
        /// no argument matches, it returns an empty string.
        /// </summary>
        string GetArgumentFromCmd(string argument)
        {
            string[] args = System.Environment.GetCommandLineArgs();

            for (int i = 0; i < args.Length; i++)
            {
                string shownArg = args[i].Contains(passwordIndex) ? "<hidden>" : args[i];
                Debug.Log(shownArg + " args[" + i + "]");
            }

            foreach (string arg in args)
            {
                if (arg.Contains(argument))
                {
                    return arg.Split('=')[1];
                }
            }
            return string.Empty;

        }

        /// <summary>
        /// Sends a single achievement per call, and only after an Auth login has succeeded.
        /// </summary>
        public void UnlockShopAchievement(Achievement ID)
        {
            if (!isAuthLoginSucssed)
            {
                return;
            }

            // Builds the options here when the Connect login callback hasn't built them, for
            // example after the CreateUser path. In that case the current localProductUserId is
            // used.
            if (this.unlockAchievementsOptions.AchievementIds == null)
            {
                this.unlockAchievementsOptions = new UnlockAchievementsOptions
                {
                    UserId = localProductUserId,
                    AchievementIds = new Utf8String[] { ID.ToString() }
                };
                this.ingestStatOptions = new IngestStatOptions()
                {
                    LocalUserId = localProductUserId,
                    TargetUserId = localProductUserId,
                    Stats = new[] { ingestData }
                };
            }
            else
            {
                // Reuses the cached array, so each call replaces the previously requested id in
                // slot 0.
                this.unlockAchievementsOptions.AchievementIds[0] = ID.ToString();
            }

            // The null-conditional skips the call if InitShop never got as far as fetching the
            // interface.
            achievementsInterface?.UnlockAchievements(ref this.unlockAchievementsOptions, null,
                (ref OnUnlockAchievementsCompleteCallbackInfo loginCallbackInfo) =>
                {

                    if (loginCallbackInfo.ResultCode == Result.Success)
                    {
                        Debug.LogError("Unlock achievement succeeded" + ID);
                    }
                    else
                    {
                        if (Common.IsOperationComplete(loginCallbackInfo.ResultCode))
                        {
                            Debug.LogError("Unlock achievement failed: " + loginCallbackInfo.ResultCode +
                                           " " + ID);
                        }
                    }
                });
        }

        public void ResetStats()
        {
        }
        /// <summary>
        /// The nickname comes from the epicusername=... argument; the result is empty when that
        /// argument is missing.
        /// </summary>
        public string RequestPlayerName()
        {
            return GetArgumentFromCmd(nickNameIndex);
        }

        public Texture2D RequestPlayerAvatar()
        {
            return null;
        }

        public bool CheckDLC(DLC dlc)
        {
            return false;
        }
    }
}
