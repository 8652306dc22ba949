namespace Evlemex.OpenCoop.PlayFab
{
    public interface IPlayFabLobbySystemSettings
    {
        /// <summary>
        /// True: the room runs on Mirror alone (players connect to the host's address); false:
        /// players log in and meet in a PlayFab lobby first.
        /// </summary>
        bool OnlyMirror { get; }
    }
}
