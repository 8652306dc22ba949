// Stand-in for Steamworks.NET (Steamworks): no Steam client -- RestartAppIfNecessary always answers true (relaunch through Steam), Init answers false, and every client call throws as Steamworks.NET does before a successful Init.
using System;
using System.Text;

namespace Steamworks
{
    public static class SteamAPI
    {
        // The launch-through-Steam licence check. There is no Steam client here, so the game must
        // always be relaunched through Steam; no setting, file or argument changes this answer.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return true;
        }

        // No Steam client is running, so the API never initialises.
        public static bool Init()
        {
            return false;
        }

        public static void Shutdown()
        {
        }

        public static void RunCallbacks()
        {
            SteamClientState.Require();
        }
    }

    // Every client interface checks this first, as Steamworks.NET does: Init never succeeds here.
    internal static class SteamClientState
    {
        internal static void Require()
        {
            throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            SteamClientState.Require();
        }
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    // The stand-in's structs are laid out for this platform, and there are no native binaries to
    // mismatch, so both self-tests pass.
    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }
}
