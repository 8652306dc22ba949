#if !DISABLESTEAMWORKS

using UnityEngine;
using System.Text;
using System;
using _01_TelsaRen.Scripts.SDK;

using DLC = _01_TelsaRen.Scripts.SDK.DLC;

namespace Steamworks.NET 
{
	//
	//The SteamManager provides a base implementation of Steamworks.NET on which you can build upon.
	//It handles the basics of starting up and shutting down the SteamAPI for use.
	//
	public class SteamManager : IShop
	{
		//Unity's bool and Steamworks.NET's bool (aka SteamBool) should not be interchanged!

		public bool Initialized { get; private set; }

		private const uint SteamAppId = 0u; // placeholder for the Steam app id

		private bool s_EverInialized;

		private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

		private Callback<GameOverlayActivated_t> m_GameOverlayActivated;
		private Callback<UserStatsReceived_t> m_UserStatsReceived;
		private Callback<UserStatsStored_t> m_UserStatsStored;
		private Callback<UserAchievementStored_t> m_UserAchievementStored;

		private CGameID m_GameID;

		private HAuthTicket? steamTicket;
		private string steamTicketString;

		private bool m_bRequestedStats;
		private bool m_bStatsValid;
		private bool m_bStoreStats;

		private void Awake()
		{
			// Only one instance of SteamManager at a time!
			if (s_EverInialized)
			{
				throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
			}

			if (!Packsize.Test())
			{
				Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.");
			}

			if (!DllCheck.Test())
			{
				Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.");
			}

			try
			{
				// If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
				// Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
				if (Steamworks.SteamAPI.RestartAppIfNecessary((AppId_t)SteamAppId))
				{
					Application.Quit();
					return;
				}
			}
			catch (System.DllNotFoundException e)
			{ // We catch this exception here, as it will be the first occurrence of it.
				Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);
				Application.Quit();
				return;
			}

			// Initializes the Steamworks API.
			// If this returns false then this indicates one of the following conditions:
			// [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
			// [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
			// [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
			// [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
			// [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
			// Valve's documentation for this is located here:
			// https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown

			Initialized = Steamworks.SteamAPI.Init();

			if (!Initialized)
			{
				Debug.Log("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.");
				return;
			}

			s_EverInialized = true;
		}

		// Registers the Steam callbacks once the SteamAPI has been initialized.
		private void OnEnable()
		{
			if (!Initialized)
			{
				return;
			}

			m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

			Debug.Log(SteamFriends.GetPersonaName());

			// Cache the GameID for use in the Callbacks
			m_GameID = new CGameID(Steamworks.SteamUtils.GetAppID());

			m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
			m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
			m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

			// These need to be reset to get the stats again.
			m_bRequestedStats = false;
			m_bStatsValid = false;

			if (m_SteamAPIWarningMessageHook == null)
			{
				// Set up our callback to receive warning messages from Steam.
				// You must launch with "-debug_steamapi" in the launch args to receive warnings.
				m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
				SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
			}
		}

		// Shuts down the SteamAPI.
		private void OnDestroy()
		{
			if (!Initialized)
			{
				return;
			}

			Steamworks.SteamAPI.Shutdown();
		}

		private void Update()
		{
			if (!Initialized)
			{
				return;
			}

			// Request the current stats and achievements once
			if (!m_bRequestedStats)
			{
				if (!Initialized)
				{
					m_bRequestedStats = true;
					return;
				}
				bool success = SteamUserStats.RequestCurrentStats();
				m_bRequestedStats = success;
			}

			if (!m_bStatsValid)
			{
				SteamAPI.RunCallbacks();
				return;
			}

			// Run Steam client callbacks
			SteamAPI.RunCallbacks();
		}
        public string GetTicketString()
        {
			if(steamTicket.HasValue) return steamTicketString;
			byte[] ticket = new byte[1024];
			uint length;
			steamTicket = SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out length);
			Array.Resize(ref ticket, (int)length);
			StringBuilder sb = new StringBuilder();
			foreach(var b in ticket)
            {
				sb.AppendFormat("{0:x2}", b);
            }
			steamTicketString = sb.ToString();
			return steamTicketString;

		}
		public void CancelTicket()
        {
			if (!steamTicket.HasValue) return;
			SteamUser.CancelAuthTicket(steamTicket.Value);
			steamTicket = null;
        }
		private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
        {
			Debug.LogWarning(pchDebugText);
        }

        public Texture2D RequestPlayerAvatar()
        {
			int idx = SteamFriends.GetSmallFriendAvatar(SteamUser.GetSteamID());
			Debug.LogWarning("SteamFriends.GetSmallFriendAvatar(" + SteamUser.GetSteamID().ToString() +") : " + idx);
			Texture2D tex = null;
			uint w, h;
			if (SteamUtils.GetImageSize(idx, out w, out h))
			{
				var data = new byte[w * h * 4];
				if (SteamUtils.GetImageRGBA(idx, data, (int)(w * h * 4)))
				{
					tex = new Texture2D((int)w, (int)h, TextureFormat.RGBA32, false, true);
					tex.LoadRawTextureData(data);
					tex.Apply();
				}
			}
			return tex;
		}

        public string RequestPlayerName()
        {
			return SteamFriends.GetPersonaName();
        }

		public void InitShop()
        {
			Awake();
			OnEnable();
		}

		public void UpdateShop()
        {
			Update();
        }

		public void DisableShop()
		{
			OnDestroy();
		}

		public void UnlockShopAchievement(Achievement achievement)
		{
			try
			{
				if (Steamworks.SteamUserStats.SetAchievement(achievement.ToString()))
				{
					Debug.Log("AchivmentUnlck :" + achievement.ToString());
				}
				else
                {
					Debug.Log("AchivmentCorrupted :" + achievement.ToString());
				}
				Steamworks.SteamAPI.RunCallbacks();
				Steamworks.SteamUserStats.StoreStats();
			}
			catch
			{
				Debug.LogWarning("Kup gre");
			}
		}

		public _01_TelsaRen.Scripts.SDK.ShopLanguage GetDefaultLanguage()
        {
			string language = "";
			if (Initialized)
			{ 
				language = Steamworks.SteamApps.GetCurrentGameLanguage();
				Debug.Log(language);
			}

			switch (language)
			{
				case "german":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.DE;
				case "french":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.FR;
				case "italian":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.IT;
				case "polish":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.PL;
				case "russian":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.RU;
				case "schinese":
				case "chinese":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.CHI;
				case "english":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.ENG;
				case "spanish":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.ESP;
				case "japanese":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.JP;
				case "dutch":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.NL;
				case "turkish":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.TR;
				case "brazilian":
				case "portuguese (brazilian)":
				case "portuguese":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.PtBR;
				case "tchinese":
				case "traditional chinese":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.CHT;
				case "ukrainian":
				case "ukraine":
				case "ua":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.UK;
				case "romanian":
				case "moldavian":
				case "moldovan":
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.RO;
				default:
					return _01_TelsaRen.Scripts.SDK.ShopLanguage.ENG;
			}
		}

        public void ResetStats()
        {
			Debug.Log("Reset stats");
			SteamUserStats.ResetAllStats(true);
			SteamUserStats.StoreStats();
		}

		int achievementProgressShowingFrequency = 10;

		//-----------------------------------------------------------------------------
		// Purpose: Report achievement progress to Steam
		//-----------------------------------------------------------------------------
		public void SetAchievementProgress(Achievement achievement, int current, int max)
		{
			if (max < achievementProgressShowingFrequency)
			{
				SteamUserStats.IndicateAchievementProgress(achievement.ToString(), (uint)current, (uint)max);
				SteamUserStats.StoreStats();
				return;
			}
			if (current % achievementProgressShowingFrequency == 0)
			{
				SteamUserStats.IndicateAchievementProgress(achievement.ToString(), (uint)current, (uint)max);
				SteamUserStats.StoreStats();
			}
		}

		//-----------------------------------------------------------------------------
		// Purpose: The Steam overlay was opened or closed
		//-----------------------------------------------------------------------------
		private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
		{
			if (pCallback.m_bActive != 0)
			{
				Debug.Log("Steam Overlay has been activated");
				Time.timeScale = 0;
			}
			else
			{
				Debug.Log("Steam Overlay has been closed");
				Time.timeScale = 1;
			}
		}

		//-----------------------------------------------------------------------------
		// Purpose: Our stats data was received from Steam
		//-----------------------------------------------------------------------------
		private void OnUserStatsReceived(UserStatsReceived_t pCallback)
		{
			if (!Initialized)
			{
				return;
			}

			// we may get callbacks for other games' stats arriving, ignore them
			if ((ulong)m_GameID == pCallback.m_nGameID)
			{
				if (EResult.k_EResultOK == pCallback.m_eResult)
				{
					Debug.Log("Received stats and achievements from Steam\n");

					m_bStatsValid = true;
				}
				else
				{
					Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
				}
			}
		}

		//-----------------------------------------------------------------------------
		// Purpose: Our stats have been stored
		//-----------------------------------------------------------------------------
		private void OnUserStatsStored(UserStatsStored_t pCallback)
		{
			// we may get callbacks for other games' stats arriving, ignore them
			if ((ulong)m_GameID == pCallback.m_nGameID)
			{
				if (EResult.k_EResultOK == pCallback.m_eResult)
				{
					Debug.Log("StoreStats - success");
				}
				else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
				{
					// One or more stats we set broke a constraint. They've been reverted,
					// and we should re-iterate the values now to keep in sync.
					Debug.Log("StoreStats - some failed to validate");
					// Fake up a callback here so that we re-load the values.
					var callback = new UserStatsReceived_t();
					callback.m_eResult = EResult.k_EResultOK;
					callback.m_nGameID = (ulong)m_GameID;
					OnUserStatsReceived(callback);
				}
				else
				{
					Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
				}
			}
		}

		//-----------------------------------------------------------------------------
		// Purpose: An achievement was stored
		//-----------------------------------------------------------------------------
		private void OnAchievementStored(UserAchievementStored_t pCallback)
		{
			// we may get callbacks for other games' stats arriving, ignore them
			if ((ulong)m_GameID == pCallback.m_nGameID)
			{
				if (0 == pCallback.m_nMaxProgress)
				{
					Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
				}
				else
				{
					Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
				}
			}
		}

        public bool CheckDLC(DLC dlc)
        {
			return SteamApps.BIsDlcInstalled(new AppId_t((uint)dlc));
        }
    }
}
#endif
