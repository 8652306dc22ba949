// Stand-in for Epic Online Services' platform (Epic.OnlineServices.Platform): Initialize succeeds but Create answers null -- no Epic client, so no platform is made and nobody signs in.
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Stats;

namespace Epic.OnlineServices.Platform
{
    public struct InitializeOptions
    {
        public Utf8String ProductName { get; set; }
        public Utf8String ProductVersion { get; set; }
    }

    public struct ClientCredentials
    {
        public Utf8String ClientId { get; set; }
        public Utf8String ClientSecret { get; set; }
    }

    public struct Options
    {
        public Utf8String ProductId { get; set; }
        public Utf8String SandboxId { get; set; }
        public Utf8String DeploymentId { get; set; }
        public ClientCredentials ClientCredentials { get; set; }
    }

    public sealed class PlatformInterface
    {
        private static bool initialized;

        private readonly CallbackQueue callbacks = new CallbackQueue();
        private AuthInterface auth;
        private ConnectInterface connect;
        private AchievementsInterface achievements;
        private StatsInterface stats;

        private PlatformInterface()
        {
        }

        public static Result Initialize(ref InitializeOptions options)
        {
            if (initialized)
            {
                return Result.AlreadyConfigured;
            }
            initialized = true;
            return Result.Success;
        }

        // No Epic client or launcher is here, so no platform can be created.
        public static PlatformInterface Create(ref Options options)
        {
            return null;
        }

        public static Result Shutdown()
        {
            // Clearing the flag lets Initialize succeed again; the real SDK cannot be initialized
            // a second time once it has been shut down.
            initialized = false;
            return Result.Success;
        }

        public AuthInterface GetAuthInterface()
        {
            return auth ?? (auth = new AuthInterface(callbacks));
        }

        public ConnectInterface GetConnectInterface()
        {
            return connect ?? (connect = new ConnectInterface(callbacks));
        }

        public AchievementsInterface GetAchievementsInterface()
        {
            return achievements ?? (achievements = new AchievementsInterface(callbacks));
        }

        public StatsInterface GetStatsInterface()
        {
            return stats ?? (stats = new StatsInterface());
        }

        public void Tick()
        {
            callbacks.Run();
        }

        /// <summary>
        /// Empty here; the real Release frees the platform handle.
        /// </summary>
        public void Release()
        {
        }
    }
}
