namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Fired on the first lobby update the pre-game receives, to greet the player in the lobby chat.
    /// </summary>
    public class SendWelcomeMessageSignal
    {
    }
}
