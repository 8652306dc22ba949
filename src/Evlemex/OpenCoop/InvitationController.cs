using Evlemex.OpenCoop.Signal;
using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// The invitations panel shown beside the main menu once logged in. Invitations can be
    /// received once the login's entity key is known (LobbyInvitesSignal).
    /// </summary>
    public class InvitationController : MonoBehaviour, IInvitationController
    {
        [SerializeField] private View invitationView;

        private ISignalSystemFacade signalSystemFacade;

        public bool CanReceiveInvites { get; private set; }

        [Inject]
        public void Inject(ISignalSystemFacade signalSystemFacade)
        {
            this.signalSystemFacade = signalSystemFacade;
            signalSystemFacade.SubscribeSignal<LobbyInvitesSignal>(OnLobbyInvites);
        }

        public void Show()
        {
            if (invitationView != null)
            {
                invitationView.Show();
            }
        }

        public void Hide()
        {
            if (invitationView != null)
            {
                invitationView.Hide();
            }
        }

        private void OnLobbyInvites()
        {
            CanReceiveInvites = true;
        }

        /// <summary>Stops listening for invitations (the co-op scene cleanup calls it).</summary>
        public void Dispose()
        {
            signalSystemFacade?.UnsubscribeSignal<LobbyInvitesSignal>(OnLobbyInvites);
            signalSystemFacade = null;
            CanReceiveInvites = false;
        }

        private void OnDestroy()
        {
            Dispose();
        }
    }
}
