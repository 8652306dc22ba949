using Mirror;

namespace Evlemex.OpenCoop.PlayerControl
{
    /// <summary>
    /// A networked object a player takes control of: it asks the server for authority through the
    /// local room player and hears the answer in OnHostResponse.
    /// </summary>
    public interface IPlayerControlObject
    {
        NetworkIdentity networkIdentity_IPlayerControlObject { get; }

        NetworkIdentity GetIdentity_IPlayerControlObject();

        void OnInteract();

        void OnHostResponse(bool succes);

        void SimulateStart();

        void SimulateStop();
    }
}
