/*
 * Callbacks the login view raises: automatic login, a new or existing custom ID, the custom ID
 * panel, and Steam.
 */
namespace Evlemex.OpenCoop
{
    public interface ILoginListener
    {
        void OnAutoLoginClick();

        void OnCreateNewCustomIDAccountClick();

        void ShowCustomIDPanelOnClick();

        void OnLoginWithExistCustomIDClick();

        void OnLoginWithSteamAccountClick();
    }
}
