namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired when a PlayFab login attempt has ended.
    /// </summary>
    public class PlayFabLogin_ResultSignal
    {
        public bool LoginSucceeded { get; }

        public PlayFabLogin_ResultSignal(bool loginSucceeded)
        {
            LoginSucceeded = loginSucceeded;
        }
    }
}
