/*
 * Sets up signals for this context in the order Zenject needs: the bus first, then each co-op
 * signal type declared, then the facade bound as one shared instance for ISignalSystemFacade.
 */
using Zenject;

namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// Installs the signal bus, declares the co-op signals and binds the signal facade.
    /// </summary>
    public class SignalSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // DeclareSignal needs the bus installed in this container, so this line must stay
            // first.
            SignalBusInstaller.Install(Container);

            // Zenject refuses to fire or subscribe to a signal type that is not declared, so each
            // new signal needs a line in this list.
            Container.DeclareSignal<PlayFabLogin_ResultSignal>();
            Container.DeclareSignal<PlayFabLogin_RequestServerSignal>();
            Container.DeclareSignal<LobbyInvitesSignal>();
            Container.DeclareSignal<SendNetworkIdSignal>();
            Container.DeclareSignal<SendWelcomeMessageSignal>();
            Container.DeclareSignal<ShowFriendsViewSignal>();
            Container.DeclareSignal<LobbyMessageReceivedSignal>();
            Container.DeclareSignal<PlayerConnectedToPreGameSignal>();
            Container.DeclareSignal<PlayerDisconnectedFromPreGameSignal>();
            Container.DeclareSignal<PlayerReadyStatusChangedSignal>();
            Container.DeclareSignal<AllPlayersReadySignal>();
            Container.DeclareSignal<DisconnectedFromPreGameSignal>();

            // AsSingle gives every consumer in the context the same facade over the same bus.
            Container.Bind<ISignalSystemFacade>().To<SignalSystemFacade>().AsSingle();
        }
    }
}
