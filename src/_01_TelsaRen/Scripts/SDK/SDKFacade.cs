/*
 * A persistent, single-instance component that wraps a platform shop service behind IServices and
 * forwards player, avatar, ticket, achievement, DLC and language calls to it. Awake keeps the
 * first instance, destroys any later duplicate, and creates a Steamworks-based manager as the
 * shop. Update and OnDestroy pass through to the shop's update and disable calls. Instance creates
 * a new GameObject named SDKManager, kept across scene loads, when no instance exists.
 */
using Evlemex.OpenCoop.Services;
using UnityEngine;

namespace _01_TelsaRen.Scripts.SDK
{
    [DisallowMultipleComponent]
    public class SDKFacade : MonoBehaviour, IServices
    {
        private static SDKFacade _instance;

        private IShop _shop;

        public static SDKFacade Instance
        {
            get
            {
                // Adding the component runs its Awake at once, which sets _instance, so later
                // reads return the same object.
                if (_instance == null)
                {
                    var sdkManager = new GameObject("SDKManager").AddComponent<SDKFacade>();
                    DontDestroyOnLoad(sdkManager.gameObject);

                    return sdkManager;
                }

                return _instance;
            }
        }
        
        /// <summary>
        /// Reads _shop without a null check, so it relies on Awake having created the shop.
        /// </summary>
        public bool Initialized => _shop.Initialized;

        #region MonoBehaviour
        
        private void Awake()
        {
            if (_instance != null)
            {
                // A second facade destroys its own GameObject, which leaves the first instance and
                // its shop in place.
                Destroy(gameObject);
                return;
            }

            _instance = this;
            BetterDebug.Log("steam deff", "Achievements");
            _shop = new Steamworks.NET.SteamManager();
            _shop?.InitShop();
        }

        private void Update()
        {
            _shop?.UpdateShop();
        }

        private void OnDestroy()
        {
            _shop?.DisableShop();
        }

        private void OnEnable()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        #endregion



        public ShopLanguage GetShopLanguage()
        {
            return _shop.GetDefaultLanguage();
        }

        /// <summary>
        /// Logs either the connected shop type or its absence, both at error level, then returns
        /// the same flag as Initialized.
        /// </summary>
        public bool IsInitialized()
        {
            if (Initialized)
            {
                Debug.LogError($"Connected SDK: {_shop.GetType()}");
            }
            else
            {
                Debug.LogError("No SDK connected!");
            }
            return Initialized;
        }
        public string GetPlayerName()
        {
            return _shop.RequestPlayerName();
        }
        /// <summary>
        /// Returns the Steam ticket, which relies on the shop being the SteamManager created in
        /// Awake.
        /// </summary>
        public string GetAuthTicket()
        {
            return GetSteamTicket();
        }
        public void CancelTicket()
        {
            (_shop as Steamworks.NET.SteamManager).CancelTicket();
        }
        private string GetSteamTicket()
        {
            return (_shop as Steamworks.NET.SteamManager).GetTicketString();
        }
        private string GetEpicTicket()
        {
            return (_shop as EOSSDK.EpicManager).EpicAccountId.ToString();
        }
        private string GetGogTicket()
        {
            return (_shop as GogManager).MyGalaxyID.ToString();
        }

        public Texture2D RequestPlayerAvatar()
        {
            return _shop.RequestPlayerAvatar();
        }

        /// <summary>
        /// ContextMenu lets this method be run from the component's menu in the Unity editor.
        /// </summary>
        [ContextMenu("ResetAchievements")]
        public void ResetStats()
        {
            _shop.ResetStats();
        }

        public void SetAchievementProgress(Achievement achievement, int current, int max)
        {
            _shop.SetAchievementProgress(achievement, current, max);
        }

        /// <summary>
        /// Unlike the other forwarding methods, this one checks for a missing shop and does nothing
        /// in that case.
        /// </summary>
        public void UnlockAchievement(Achievement achievement)
        {
            if(_shop != null)
            _shop.UnlockShopAchievement(achievement);
        }
        
        public bool IsDLCBought(DLC dlc)
        {
            return _shop.CheckDLC(dlc);
        }
    }
}
