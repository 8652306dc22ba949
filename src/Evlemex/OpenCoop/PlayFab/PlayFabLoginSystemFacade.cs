/*
 * Passes each menu login request straight through to the injected IPlayFabLoginSystem, adding no
 * state or checks of its own. PlayAutoLogin is the one renamed call and maps to PlayFabAutoLogin.
 */
namespace Evlemex.OpenCoop.PlayFab
{
    /// <summary>
    /// What the menus may ask of the login system.
    /// </summary>
    public class PlayFabLoginSystemFacade : IPlayFabLoginSystemFacade
    {
        /// <summary>
        /// The only collaborator; every method here returns or starts exactly what this one does.
        /// </summary>
        private readonly IPlayFabLoginSystem playFabLoginSystem;

        public PlayFabLoginSystemFacade(IPlayFabLoginSystem playFabLoginSystem)
        {
            this.playFabLoginSystem = playFabLoginSystem;
        }

        public bool IsLoggedIn()
        {
            return playFabLoginSystem.IsLoggedIn();
        }

        public void PlayAutoLogin()
        {
            playFabLoginSystem.PlayFabAutoLogin();
        }

        public void PlayFabLoginWithSteam()
        {
            playFabLoginSystem.PlayFabLoginWithSteam();
        }

        public void PlayFabLoginWithNewCustomID()
        {
            playFabLoginSystem.PlayFabLoginWithNewCustomID();
        }

        public void PlayFabLoginWithExistCustomID(string specificID)
        {
            playFabLoginSystem.PlayFabLoginWithExistCustomID(specificID);
        }
    }
}
