/*
 * Callbacks for the main menu's create, join and search-room buttons.
 */
namespace Evlemex.OpenCoop
{
    public interface IMainMenuListener
    {
        void OnCreateButton();

        void OnJoinButton();

        void OnSearchRoomButton();
    }
}
