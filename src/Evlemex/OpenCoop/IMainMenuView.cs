/*
 * Main menu view contract, which only shows and hides.
 */
namespace Evlemex.OpenCoop
{
    public interface IMainMenuView
    {
        void Show();

        void Hide();
    }
}
