namespace Evlemex.OpenCoop.Services
{
    /// <summary>
    /// The platform services the co-op login needs: whether they run, the player's name and an
    /// authentication ticket.
    /// </summary>
    public interface IServices
    {
        bool IsInitialized();

        string GetPlayerName();

        string GetAuthTicket();

        void CancelTicket();
    }
}
