/*
 * Callbacks for the pre-game view's start-game and back buttons.
 */
namespace Evlemex.OpenCoop
{
    public interface IPreGameListener
    {
        void OnStartGameButton();

        void OnBackButton();
    }
}
