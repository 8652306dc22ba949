// Stand-in for the GOG Galaxy SDK (Galaxy.Api): no Galaxy client -- Init throws GalaxyInstance.Error, and every interface accessor throws it too, so nobody signs in and nothing is owned.
using System;

namespace Galaxy.Api
{
    public sealed class InitParams
    {
        public string clientID;
        public string clientSecret;

        public InitParams(string clientID, string clientSecret)
        {
            this.clientID = clientID;
            this.clientSecret = clientSecret;
        }
    }

    public sealed class GalaxyID
    {
        private readonly ulong value;

        public GalaxyID(ulong value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public enum AvatarType
    {
        AVATAR_TYPE_NONE = 0,
        AVATAR_TYPE_SMALL = 1,
        AVATAR_TYPE_MEDIUM = 2,
        AVATAR_TYPE_LARGE = 4,
    }

    public enum GogServicesConnectionState
    {
        GOG_SERVICES_CONNECTION_STATE_UNDEFINED,
        GOG_SERVICES_CONNECTION_STATE_CONNECTED,
        GOG_SERVICES_CONNECTION_STATE_DISCONNECTED,
        GOG_SERVICES_CONNECTION_STATE_AUTH_LOST,
    }

    public interface IUser
    {
        bool SignedIn();
        bool IsLoggedOn();
        GalaxyID GetGalaxyID();
        void SignInGalaxy();
        void SignInCredentials(string login, string password);
    }

    public interface IStats
    {
        void RequestUserStatsAndAchievements();
        void SetAchievement(string name);
        void StoreStatsAndAchievements();
        void ResetStatsAndAchievements();
    }

    public interface IApps
    {
        string GetCurrentGameLanguage();
    }

    public interface IFriends
    {
        string GetPersonaName();
        bool IsFriendAvatarImageRGBAAvailable(GalaxyID userID, AvatarType avatarType);
        void GetFriendAvatarImageRGBA(GalaxyID userID, AvatarType avatarType, byte[] buffer, uint bufferLength);
    }

    public static class GalaxyInstance
    {
        public class Error : Exception
        {
            public Error(string message) : base(message)
            {
            }
        }

        // The Galaxy client is not installed here, so the peer cannot start.
        public static void Init(InitParams initParams)
        {
            throw new Error("Galaxy client is not running");
        }

        /// <summary>
        /// Empty here; the real Shutdown closes the Galaxy peer and, when unloadModule is true,
        /// unloads its native library.
        /// </summary>
        public static void Shutdown(bool unloadModule)
        {
        }

        /// <summary>
        /// Empty here; the real ProcessData pumps the peer and calls the registered listeners.
        /// </summary>
        public static void ProcessData()
        {
        }

        public static IUser User()
        {
            throw NotInitialized();
        }

        public static IStats Stats()
        {
            throw NotInitialized();
        }

        public static IApps Apps()
        {
            throw NotInitialized();
        }

        public static IFriends Friends()
        {
            throw NotInitialized();
        }

        private static Error NotInitialized()
        {
            return new Error("Galaxy Peer not initialized");
        }
    }
}

namespace GalaxyCSharp.GalaxyInstance_
{
}
