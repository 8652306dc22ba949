namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Asks for the friends panel to be shown.
    /// </summary>
    public class ShowFriendsViewSignal
    {
    }
}
