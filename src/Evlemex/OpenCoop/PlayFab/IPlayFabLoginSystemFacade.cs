/*
 * Menu-facing login calls that mirror IPlayFabLoginSystem, with the automatic login named
 * PlayAutoLogin.
 */
namespace Evlemex.OpenCoop.PlayFab
{
    public interface IPlayFabLoginSystemFacade
    {
        bool IsLoggedIn();

        void PlayAutoLogin();

        void PlayFabLoginWithSteam();

        void PlayFabLoginWithNewCustomID();

        void PlayFabLoginWithExistCustomID(string specificID);
    }
}
