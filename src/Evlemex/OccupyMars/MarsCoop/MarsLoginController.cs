/*
 * Drives the login screen. If PlayFab already reports a login, it skips straight to the main menu
 * and invitations; otherwise it listens for the login result signal and either starts an automatic
 * login or shows the view. The view's buttons call the click handlers, which start the different
 * PlayFab login flows. The result arrives asynchronously through the signal callback, which on
 * success opens the menus and tears the screen down.
 */
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.Signal;
using Pyramid.Signal;
using UnityEngine;
using Zenject;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class MarsLoginController : MonoBehaviour, ILoginController, ILoginListener
    {
        [SerializeField] private bool autoLogin;

        [Inject]
        private ILoginView loginView;

        [Inject]
        private IPlayFabLoginSystemFacade playFabLoginSystemFacade;

        [Inject]
        private ISignalSystemFacade signalSystemFacade;

        [Inject]
        private IMainMenuController mainMenuController;

        [Inject]
        private IInvitationController invitationController;

        public void Show()
        {
            if (playFabLoginSystemFacade.IsLoggedIn())
            {
                mainMenuController.Show();
                invitationController.Show();
                Hide();
                return;
            }

            // The subscription lasts until Hide, so every login attempt started from the view's
            // buttons reports back to the callback below.
            SubscribeSignals();
            if (autoLogin)
            {
                playFabLoginSystemFacade.PlayAutoLogin();
            }
            else
            {
                loginView.Show();
            }
        }

        public void Hide()
        {
            // Hide also runs on the already-logged-in path in Show, where no subscription was made
            // first.
            UnSubscribeSignals();
            loginView.Hide();
        }

        private void SubscribeSignals()
        {
            signalSystemFacade.SubscribeSignal<PlayFabLogin_ResultSignal>(OnLoginResultSignalCallback);
        }

        private void UnSubscribeSignals()
        {
            signalSystemFacade.UnsubscribeSignal<PlayFabLogin_ResultSignal>(OnLoginResultSignalCallback);
        }

        private void OnLoginResultSignalCallback(PlayFabLogin_ResultSignal signal)
        {
            if (signal.LoginSucceeded)
            {
                mainMenuController.Show();
                invitationController.Show();
                Hide();
            }
            else
            {
                // On failure the subscription is kept and the view is shown again, so the player
                // can retry with any of the buttons.
                loginView.Show();
                Debug.LogError("Login failed");
            }
        }

        public void OnAutoLoginClick()
        {
            playFabLoginSystemFacade.PlayAutoLogin();
        }

        public void OnCreateNewCustomIDAccountClick()
        {
            playFabLoginSystemFacade.PlayFabLoginWithNewCustomID();
        }

        public void ShowCustomIDPanelOnClick()
        {
            loginView.ShowSpecificLoginPanel(true);
        }

        public void OnLoginWithExistCustomIDClick()
        {
            var customID = loginView.SpecificID;
            // An empty ID starts no login, but the ID panel is closed in both cases.
            if (customID != "")
            {
                playFabLoginSystemFacade.PlayFabLoginWithExistCustomID(customID);
            }

            loginView.ShowSpecificLoginPanel(false);
        }

        public void OnLoginWithSteamAccountClick()
        {
            playFabLoginSystemFacade.PlayFabLoginWithSteam();
        }
    }
}
