/*
 * Pre-game view contract: visibility, the shown lobby address, the friends panel, and the start
 * button's presence and interactability.
 */
namespace Evlemex.OpenCoop
{
    public interface IPreGameView
    {
        void Show();

        void Hide();

        void SetLobbyAddress(string networkAddress);

        void HideFriendsPanel();

        void SetStartButton(bool value);

        void SetStartButtonInteractable(bool allPlayersReady);
    }
}
