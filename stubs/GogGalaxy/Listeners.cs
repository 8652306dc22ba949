// Stand-in for the GOG Galaxy SDK's global listeners (Galaxy.Api): the game's Helpers.Listener makes and disposes them, but with no Galaxy client none is ever called.
using System;

namespace Galaxy.Api
{
    public abstract class GalaxyListener : IDisposable
    {
        /// <summary>
        /// Empty here; in the real SDK, disposing a listener unregisters it and frees its native
        /// object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public abstract class IAuthListener : GalaxyListener
    {
        public enum FailureReason
        {
            FAILURE_REASON_UNDEFINED,
            FAILURE_REASON_GALAXY_SERVICE_NOT_AVAILABLE,
            FAILURE_REASON_GALAXY_SERVICE_NOT_SIGNED_IN,
            FAILURE_REASON_CONNECTION_FAILURE,
            FAILURE_REASON_NO_LICENSE,
            FAILURE_REASON_INVALID_CREDENTIALS,
            FAILURE_REASON_GALAXY_NOT_INITIALIZED,
            FAILURE_REASON_EXTERNAL_SERVICE_FAILURE,
        }

        public abstract void OnAuthSuccess();
        public abstract void OnAuthFailure(FailureReason failureReason);
        public abstract void OnAuthLost();
    }

    /// <summary>
    /// The real SDK's Global listener classes register themselves when constructed; these, like the
    /// other Global classes here, register nowhere.
    /// </summary>
    public abstract class GlobalAuthListener : IAuthListener
    {
    }

    public abstract class GlobalGogServicesConnectionStateListener : GalaxyListener
    {
        public abstract void OnConnectionStateChange(GogServicesConnectionState connectionState);
    }

    public abstract class IUserStatsAndAchievementsRetrieveListener : GalaxyListener
    {
        public enum FailureReason
        {
            FAILURE_REASON_UNDEFINED,
            FAILURE_REASON_CONNECTION_FAILURE,
        }

        public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);
        public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
    }

    public abstract class GlobalUserStatsAndAchievementsRetrieveListener : IUserStatsAndAchievementsRetrieveListener
    {
    }

    public abstract class IStatsAndAchievementsStoreListener : GalaxyListener
    {
        public enum FailureReason
        {
            FAILURE_REASON_UNDEFINED,
            FAILURE_REASON_CONNECTION_FAILURE,
        }

        public abstract void OnUserStatsAndAchievementsStoreSuccess();
        public abstract void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason);
    }

    public abstract class GlobalStatsAndAchievementsStoreListener : IStatsAndAchievementsStoreListener
    {
    }

    public abstract class GlobalAchievementChangeListener : GalaxyListener
    {
        public abstract void OnAchievementUnlocked(string name);
    }
}
