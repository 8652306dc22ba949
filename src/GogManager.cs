/*
 * Connects the game to the GOG Galaxy SDK and keeps one component alive across scenes, serving the
 * IShop calls for achievements, language, player name and avatar. On enable it initializes the
 * SDK, registers the authentication and connection listeners, and starts a Galaxy client sign-in.
 * Update then pumps SDK callbacks every frame once initialization succeeded, and that pumping is
 * what delivers events to the nested listeners. When authentication succeeds,
 * AuthenticationListener stores the Galaxy ID in a static field, creates the achievement listeners
 * and requests the user's stats and achievements. Listeners are disposed on disable, and the SDK
 * is shut down on application quit.
 */
using System;
using UnityEngine;
using Galaxy.Api;
using _01_TelsaRen.Scripts.SDK;
using Debug = UnityEngine.Debug;

#pragma warning disable 649

[DisallowMultipleComponent]
public class GogManager : MonoBehaviour, IShop
{
    /// <summary>
    /// Passed to InitParams in Init together with clientSecret; SDK initialization depends on both.
    /// </summary>
    private string clientID = "YOUR_GOG_CLIENT_ID";
    private string clientSecret = "YOUR_GOG_CLIENT_SECRET";

    /// <summary>
    /// Static so the nested AuthenticationListener can set it without an instance; it keeps its
    /// default until the first successful authentication.
    /// </summary>
    private static GalaxyID myGalaxyID;
    public GalaxyID MyGalaxyID { get { return myGalaxyID; } }
    /// <summary>
    /// Written only by Init; Update reads it so ProcessData is never called after a failed
    /// initialization.
    /// </summary>
    public bool Initialized { get; private set; }

    private AuthenticationListener authListener;
    private GogServicesConnectionStateListener gogServicesConnectionStateListener;
    private UserStatsAndAchievementsRetrieveListener achievementRetrieveListener;
    private AchievementChangeListener achievementChangeListener;
    private StatsAndAchievementsStoreListener achievementStoreListener;

    private static GogManager singleton;
    /// <summary>
    /// Lazily creates a host GameObject when no manager exists; AddComponent runs Awake at once,
    /// which sets singleton, so later calls return that same component.
    /// </summary>
    public static GogManager Instance
    {
        get
        {
            if(singleton == null)
            {
                return new GameObject("GogGalaxyManager").AddComponent<GogManager>();
            }
            return singleton;
        }
    }

    private void Awake()
    {
        // A second manager destroys its whole GameObject and returns before registering itself, so
        // the first one stays the singleton across scene loads.
        if (singleton != null)
        {
            Destroy(gameObject);
            return;
        }

        singleton = this;
        DontDestroyOnLoad(gameObject);
        Debug.Log("Gog arguments");
        // Logs the process command-line arguments; the returned value is discarded.
        GetArgumentFromCmd(0);
    }

    private void OnEnable()
    {
        // Listeners are created after SDK init and before sign-in, so the authentication result
        // that sign-in produces has a receiver when Update pumps it.
        Init();     //Initialize Galaxy SDK
        AuthListenersInit();    //Initialize auth listener
        SignInGalaxy();     //Login to gog account using Galaxy
    }
    private void OnDisable()
    {
        AuthListenersDispose();
        // The achievement listeners are created only after a successful sign-in, in OnAuthSuccess.
        AchievementListenersDispose();
    }

    private void OnApplicationQuit()
    {
        // Shuts the SDK down before this component is destroyed.
        GalaxyInstance.Shutdown(true);
        Destroy(this);
    }

    private void Update()
    {
        //Galaxy sdk requires to pump callbacks every frame to process notifications
        if (!Initialized) return;
        GalaxyInstance.ProcessData();
    }

    private void AuthListenersInit()
    {
        Helpers.Listener.Create(ref authListener);
        Helpers.Listener.Create(ref gogServicesConnectionStateListener);
    }
    private void AuthListenersDispose()
    {
        Helpers.Listener.Dispose(ref authListener);
        Helpers.Listener.Dispose(ref gogServicesConnectionStateListener);
    }

    private void AchievementListenersInit()
    {
        Helpers.Listener.Create(ref achievementRetrieveListener);
        Helpers.Listener.Create(ref achievementChangeListener);
        Helpers.Listener.Create(ref achievementStoreListener);
    }
    private void AchievementListenersDispose()
    {
        Helpers.Listener.Dispose(ref achievementStoreListener);
        Helpers.Listener.Dispose(ref achievementRetrieveListener);
        Helpers.Listener.Dispose(ref achievementChangeListener);
    }


    #region Interface IShop implementation

    public void InitShop()
    {
    }
    public void UpdateShop() { }
    public void DisableShop()
    {
    }
    /// <summary>
    /// Sets the achievement by its enum name, then asks the SDK to store stats and achievements;
    /// the store result arrives later through StatsAndAchievementsStoreListener. SDK errors are
    /// logged as warnings instead of propagating.
    /// </summary>
    public void UnlockShopAchievement(Achievement id)
    {
        Debug.Log("Trying to unlock achievement " + id);
        try
        {
            GalaxyInstance.Stats().SetAchievement(id.ToString());
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Achievement " + id + " could not be unlocked for reason: " + e);
        }
    }
    public void SetAchievementProgress(Achievement achievement, int current, int max)
    {

    }
    public ShopLanguage GetDefaultLanguage()
    {
        // Stays null if the SDK call throws, and the switch then takes the default case.
        string _defaultLanguage = null;

        try
        {
            _defaultLanguage = GalaxyInstance.Apps().GetCurrentGameLanguage();
            Debug.Log("Current game language is " + _defaultLanguage);
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.Log("Could not check current game language for reason " + e);
        }

        // Maps the SDK's lowercase language names to ShopLanguage, with several spellings for some
        // languages. For example "chinese (simplified)" gives CHI, while null or any unlisted
        // value falls back to ENG.
        switch (_defaultLanguage)
        {
            case "german": return ShopLanguage.DE;
            case "french": return ShopLanguage.FR;
            case "italian": return ShopLanguage.IT;
            case "polish": return ShopLanguage.PL;
            case "russian": return ShopLanguage.RU;
            case "schinese":
            case "chinese":
            case "chinese (simplified)":
                return ShopLanguage.CHI;
            case "english": return ShopLanguage.ENG;
            case "spanish": return ShopLanguage.ESP;
            case "japanese": return ShopLanguage.JP;
            case "dutch": return ShopLanguage.NL;
            case "turkish": return ShopLanguage.TR;
            case "brazilian":
            case "portuguese":
            case "portuguese (brazilian)":
                return ShopLanguage.PtBR;

            case "tchinese":
            case "traditional chinese":
            case "chinese (traditional)":
                return ShopLanguage.CHT;
            case "ukrainian":
            case "ukraine":
            case "ua":
                return ShopLanguage.UK;
            case "romanian":
            case "moldavian":
            case "moldovan":
                return ShopLanguage.RO;

            default: return ShopLanguage.ENG;
        }
    }
    public void ResetStats()
    {
        // Resets the current user's stats and achievements; SDK errors are not caught here.
        GalaxyInstance.Stats().ResetStatsAndAchievements();
    }
    public string RequestPlayerName()
    {
        Debug.Log("Looking up current user name...");
        // Returned unchanged as an empty string when the persona name lookup throws.
        string user = "";
        try
        {
            user = GalaxyInstance.Friends().GetPersonaName();
            Debug.Log("Current user name: " + user);
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogError("Failed to get current user name for reason " + e);
        }
        return user;
    }

    public Texture2D RequestPlayerAvatar()
    {
        Texture2D avatar = null;
        // The avatar is read as 32x32 RGBA, so the buffer is 32 * 32 * 4 = 4096 bytes, one byte
        // per channel, loaded raw into an RGBA32 texture. The method returns null when no RGBA
        // avatar is available for the current user.
        uint avatarWidth = 32;
        uint avatarHeight = 32;
        bool hasAvatar = false;
        hasAvatar = GalaxyInstance.Friends().IsFriendAvatarImageRGBAAvailable(GalaxyInstance.User().GetGalaxyID(), AvatarType.AVATAR_TYPE_SMALL);
        if (hasAvatar)
        {
            byte[] avatarData = new byte[avatarWidth * avatarHeight * 4];
            GalaxyInstance.Friends().GetFriendAvatarImageRGBA(GalaxyInstance.User().GetGalaxyID(), AvatarType.AVATAR_TYPE_SMALL, avatarData, avatarWidth * avatarHeight * 4);
            if (hasAvatar)
            {
                avatar = new Texture2D((int)avatarWidth, (int)avatarHeight, TextureFormat.RGBA32, false, true);
                avatar.LoadRawTextureData(avatarData);
                avatar.Apply();
            }

        }

        return avatar;
    }
    /// <summary>
    /// Editor context-menu helper that logs the SignedIn and IsLoggedOn states side by side.
    /// </summary>
    [ContextMenu("ShowGogStatus")]
    public void ShowGogStatus()
    {
        Debug.Log((GalaxyInstance.User().SignedIn() + " " + GalaxyInstance.User().IsLoggedOn()));
    }
    [ContextMenu("Unlocksth")]
    public void Unlock()
    {
            
    }
    #endregion

    public void RequestUserStatsAndAchievements()
    {
        // Dereferences achievementRetrieveListener, so AchievementListenersInit must have run
        // first, as it does in OnAuthSuccess. The request's result arrives later through
        // UserStatsAndAchievementsRetrieveListener.
        Debug.Log(!achievementRetrieveListener.retrieved);
        Debug.Log(IsSignedIn());
        Debug.Log("Requesting Stats and Achievements");
        try
        {
            GalaxyInstance.Stats().RequestUserStatsAndAchievements();
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Achievements definitions could not be retrived for reason: " + e);
        }
    }

    /// <summary>
    /// Pass silent to suppress logging; returns false both when the user is not signed in and when
    /// the SDK check throws.
    /// </summary>
    public bool IsSignedIn(bool silent = false)
    {
        bool signedIn = false;
        if (!silent) Debug.Log("Checking SignedIn status...");

        try
        {
            signedIn = GalaxyInstance.User().SignedIn();
            if (!silent) Debug.Log("User SignedIn: " + signedIn);
        }
        catch (GalaxyInstance.Error e)
        {
            if (!silent) Debug.LogWarning("Could not check user signed in status for reason " + e);
        }

        return signedIn;
    }

    #region private methods

    private void Init()
    {
        // Initialized records whether GalaxyInstance.Init succeeded; after an SDK error it stays
        // false and Update never pumps callbacks.
        InitParams initParams = new InitParams(clientID, clientSecret);

        Debug.Log("Initializing GalaxyPeer instance...");

        try
        {
            GalaxyInstance.Init(initParams);
            Initialized = true;
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Init failed for reason " + e);
            Initialized = false;
        }
    }


    #region Authentication methods

    /// <summary>
    /// Starts an asynchronous sign-in through the Galaxy client; the outcome comes later through
    /// AuthenticationListener, not as a return value.
    /// </summary>
    public void SignInGalaxy()    
    {
        Debug.Log("Signing user in using Galaxy client...");
        try
        {
            GalaxyInstance.User().SignInGalaxy();
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("SignInGalaxy failed for reason " + e);
        }
    }

    /// <summary>
    /// Same flow as SignInGalaxy but with explicit credentials; success or failure is reported
    /// through AuthenticationListener.
    /// </summary>
    public void SignInCredentials(string username, string password)
    {
        Debug.Log("Signing user in using credentials...");
        try
        {
            GalaxyInstance.User().SignInCredentials(username, password);
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("SignInCredentials failed for reason " + e);
        }
    }

    #endregion

    /// <summary>
    /// Logs each command-line argument on its own line and returns null.
    /// </summary>
    private string GetArgumentFromCmd(int argumentIndex = 0)
    {
        foreach (var item in Environment.GetCommandLineArgs())
        {
            Debug.Log(item);
        }
        return null;
    }
    #endregion

    /// <summary>
    /// Reports every DLC as not owned.
    /// </summary>
    public bool CheckDLC(DLC dlc)
    {
        return false;
    }

    #region Listeners

    private class AuthenticationListener : GlobalAuthListener
    {
        /// <summary>
        /// Called from ProcessData after sign-in succeeds. Achievement listeners are created before
        /// stats are requested, because RequestUserStatsAndAchievements reads the retrieve
        /// listener.
        /// </summary>
        public override void OnAuthSuccess()
        {
            myGalaxyID = GalaxyInstance.User().GetGalaxyID();
            GogManager.Instance.AchievementListenersInit();
            GogManager.Instance.RequestUserStatsAndAchievements();
            Debug.Log("Successfully signed in as user: " + myGalaxyID);
            Debug.Log(GogManager.Instance.RequestPlayerName());
            Debug.Log(GogManager.Instance.GetDefaultLanguage());
        }

        public override void OnAuthFailure(IAuthListener.FailureReason failureReason)
        {
            Debug.LogWarning("Failed to sign in for reason " + failureReason);
        }

        public override void OnAuthLost()
        {
            Debug.LogWarning("Authorization lost");
        }
    }

    /// <summary>
    /// Only logs each change in the connection state to GOG services.
    /// </summary>
    private class GogServicesConnectionStateListener : GlobalGogServicesConnectionStateListener
    {
        public override void OnConnectionStateChange(GogServicesConnectionState connected)
        {
            Debug.Log("Connection state to GOG services changed to " + connected);
        }
    }

    private class UserStatsAndAchievementsRetrieveListener : GlobalUserStatsAndAchievementsRetrieveListener
    {
        /// <summary>
        /// True after the most recent retrieve succeeded and reset to false on failure.
        /// </summary>
        public bool retrieved = false;
        public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
        {
            retrieved = true;
            Debug.Log("User " + userID + " stats and achievements retrieved");
        }

        public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
        {
            retrieved = false;
            Debug.LogWarning("User " + userID + " stats and achievements could not be retrieved, for reason " + failureReason);
        }

    }

    /// <summary>
    /// Reports the result of StoreStatsAndAchievements, which UnlockShopAchievement calls after
    /// each unlock.
    /// </summary>
    private class StatsAndAchievementsStoreListener : GlobalStatsAndAchievementsStoreListener
    {
        public override void OnUserStatsAndAchievementsStoreFailure(IStatsAndAchievementsStoreListener.FailureReason failureReason)
        {
            Debug.LogWarning("OnUserStatsAndAchievementsStoreFailure: " + failureReason);
        }

        public override void OnUserStatsAndAchievementsStoreSuccess()
        {
            Debug.Log("OnUserStatsAndAchievementsStoreSuccess");
        }
    }

    /// <summary>
    /// Logs each achievement the SDK reports as unlocked.
    /// </summary>
    private class AchievementChangeListener : GlobalAchievementChangeListener
    {
        public override void OnAchievementUnlocked(string name)
        {
            Debug.Log("Achievement \"" + name + "\" unlocked");
        }
    }

    #endregion

}
