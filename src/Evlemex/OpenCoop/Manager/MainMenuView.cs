using Zenject;

namespace Evlemex.OpenCoop.Manager
{
    /// <summary>
    /// The co-op main menu panel; its buttons go to the main menu listener.
    /// </summary>
    public class MainMenuView : View, IMainMenuView
    {
        private IMainMenuListener mainMenuListener;

        [Inject]
        public void Inject(IMainMenuListener mainMenuListener)
        {
            this.mainMenuListener = mainMenuListener;
        }

        public void OnCreateButton() { mainMenuListener?.OnCreateButton(); }
        public void OnJoinButton() { mainMenuListener?.OnJoinButton(); }
        public void OnSearchRoomButton() { mainMenuListener?.OnSearchRoomButton(); }
    }
}
