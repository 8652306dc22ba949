// Stand-in for the Discord Game SDK (Discord): no Discord client -- creating the SDK throws ResultException(NotRunning), and an activity update answers NotRunning.
using System;

namespace Discord
{
    public enum Result
    {
        Ok = 0,
        NotRunning = 27,
    }

    public enum CreateFlags
    {
        Default = 0,
        NoRequireDiscord = 1,
    }

    public class ResultException : Exception
    {
        public readonly Result Result;

        public ResultException(Result result) : base(result.ToString())
        {
            Result = result;
        }
    }

    public struct ActivityTimestamps
    {
        public long Start;
        public long End;
    }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
        public string SmallImage;
        public string SmallText;
    }

    public struct Activity
    {
        public string State;
        public string Details;
        public ActivityTimestamps Timestamps;
        public ActivityAssets Assets;
    }

    public class ActivityManager
    {
        public delegate void UpdateActivityHandler(Result result);

        internal ActivityManager()
        {
        }

        public void UpdateActivity(Activity activity, UpdateActivityHandler callback)
        {
            callback?.Invoke(Result.NotRunning);
        }
    }

    public class Discord : IDisposable
    {
        // Discord is not running here. Even with NoRequireDiscord the SDK cannot start, and it
        // reports that by throwing, which the game's own code catches.
        public Discord(long clientId, ulong flags)
        {
            throw new ResultException(Result.NotRunning);
        }

        public ActivityManager GetActivityManager()
        {
            return new ActivityManager();
        }

        public void RunCallbacks()
        {
            throw new ResultException(Result.NotRunning);
        }

        public void Dispose()
        {
        }
    }
}
