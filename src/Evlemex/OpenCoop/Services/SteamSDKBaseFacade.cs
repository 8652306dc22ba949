namespace Evlemex.OpenCoop.Services
{
    /// <summary>
    /// Base of the Steam facades bound as <see cref="IServices"/> where the SDK facade singleton is
    /// not used (batch mode).
    /// </summary>
    public abstract class SteamSDKBaseFacade : IServices
    {
        public abstract bool IsInitialized();

        public abstract string GetPlayerName();

        public abstract string GetAuthTicket();

        public abstract void CancelTicket();
    }
}
