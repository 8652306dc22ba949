/*
 * Login screen contract: show, hide, toggle the specific-login panel, and expose the entered
 * SpecificID.
 */
namespace Evlemex.OpenCoop
{
    public interface ILoginView
    {
        string SpecificID { get; }

        void Show();

        void Hide();

        void ShowSpecificLoginPanel(bool show);
    }
}
