// Stand-in for Steamworks.NET's client interfaces (SteamUser, SteamUserStats, SteamFriends, SteamApps, SteamUtils): no Steam client, so each call throws as an uninitialised Steamworks.NET client does, except the DLC check, which answers not owned.
namespace Steamworks
{
    public static class SteamUser
    {
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            SteamClientState.Require();
            return HAuthTicket.Invalid;
        }

        public static void CancelAuthTicket(HAuthTicket hAuthTicket)
        {
            SteamClientState.Require();
        }

        public static CSteamID GetSteamID()
        {
            SteamClientState.Require();
            return CSteamID.Nil;
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            SteamClientState.Require();
            return false;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamClientState.Require();
            return false;
        }

        public static bool StoreStats()
        {
            SteamClientState.Require();
            return false;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            SteamClientState.Require();
            return false;
        }

        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
        {
            SteamClientState.Require();
            return false;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            SteamClientState.Require();
            return string.Empty;
        }

        public static int GetSmallFriendAvatar(CSteamID steamIDFriend)
        {
            SteamClientState.Require();
            return 0;
        }

        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            SteamClientState.Require();
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            SteamClientState.Require();
            return string.Empty;
        }

        // Ownership check: no DLC is ever owned.
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            // Makes no client check, so it returns false even with no Steam client;
            // Steamworks.NET's own BIsDlcInstalled first tests that the client is initialised and
            // throws when it is not.
            return false;
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            SteamClientState.Require();
            return AppId_t.Invalid;
        }

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            SteamClientState.Require();
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            SteamClientState.Require();
            return false;
        }
    }
}
