/*
 * Ways to log in to PlayFab (Steam, automatic, new or existing custom ID), plus a logged-in check.
 */
namespace Evlemex.OpenCoop.PlayFab
{
    public interface IPlayFabLoginSystem
    {
        void PlayFabLoginWithSteam();

        void PlayFabAutoLogin();

        void PlayFabLoginWithNewCustomID();

        void PlayFabLoginWithExistCustomID(string specificID);

        bool IsLoggedIn();
    }
}
