/*
 * Contract for the login controller, which its caller shows and hides.
 */
namespace Evlemex.OpenCoop
{
    public interface ILoginController
    {
        void Show();

        void Hide();
    }
}
