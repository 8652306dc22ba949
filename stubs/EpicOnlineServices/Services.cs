// Stand-in for Epic Online Services' Achievements, Stats, UserInfo and Leaderboards interfaces: no Epic client, so an unlock answers NoConnection on the next Tick and nothing is recorded.
namespace Epic.OnlineServices.Achievements
{
    public struct UnlockAchievementsOptions
    {
        public ProductUserId UserId { get; set; }
        public Utf8String[] AchievementIds { get; set; }
    }

    public struct OnUnlockAchievementsCompleteCallbackInfo
    {
        public Result ResultCode { get; set; }
        public object ClientData { get; set; }
    }

    public delegate void OnUnlockAchievementsCompleteCallback(ref OnUnlockAchievementsCompleteCallbackInfo data);

    public sealed class AchievementsInterface
    {
        private readonly CallbackQueue callbacks;

        internal AchievementsInterface(CallbackQueue callbacks)
        {
            this.callbacks = callbacks;
        }

        public void UnlockAchievements(ref UnlockAchievementsOptions options, object clientData, OnUnlockAchievementsCompleteCallback completionDelegate)
        {
            // The user and achievement ids in options are not read; the real SDK asks Epic's
            // services to unlock them.
            OnUnlockAchievementsCompleteCallbackInfo info = new OnUnlockAchievementsCompleteCallbackInfo { ResultCode = Result.NoConnection, ClientData = clientData };
            callbacks.Post(() => completionDelegate?.Invoke(ref info));
        }
    }
}

namespace Epic.OnlineServices.Stats
{
    public struct IngestData
    {
    }

    public struct IngestStatOptions
    {
        public ProductUserId LocalUserId { get; set; }
        public ProductUserId TargetUserId { get; set; }
        public IngestData[] Stats { get; set; }
    }

    /// <summary>
    /// Has none of the real interface's methods, such as IngestStat.
    /// </summary>
    public sealed class StatsInterface
    {
        internal StatsInterface()
        {
        }
    }
}

namespace Epic.OnlineServices.UserInfo
{
    public sealed class UserInfoInterface
    {
        private UserInfoInterface()
        {
        }
    }
}

namespace Epic.OnlineServices.Leaderboards
{
}
