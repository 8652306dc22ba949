using _01_TelsaRen.Scripts.SDK;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.Services;
using Evlemex.OpenCoop.Signal;
using UnityEngine;
using Xunit;
using Zenject;

/// <summary>J66: the co-op login (as MarsPlayfabLoginSystemInstaller binds it) logs in to PlayFab and fires the result signal.
/// Steam's launch check refuses, so the services are not initialized and the login takes the device's custom id.</summary>
public class J66_CoopLogin : EngineTest
{
    [Fact]
    public void AutoLoginWithoutSteamUsesDeviceIdAndSignalsSuccess()
    {
        var container = new DiContainer();
        SignalBusInstaller.Install(container);
        container.DeclareSignal<PlayFabLogin_ResultSignal>();
        container.DeclareSignal<LobbyInvitesSignal>();
        container.Bind<ISignalSystemFacade>().To<SignalSystemFacade>().AsSingle();
        container.Bind<IServices>().FromInstance(SDKFacade.Instance);
        container.Bind<IPlayFabLoginSystemSettings>().To<PlayFabLoginSystemSettings>().AsSingle();
        container.Bind<IPlayFabLoginSystem>().To<MarsPlayfabLoginSystem>().AsSingle();

        var signals = container.Resolve<ISignalSystemFacade>();
        bool? result = null;
        int invites = 0;
        signals.SubscribeSignal<PlayFabLogin_ResultSignal>(s => result = s.LoginSucceeded);
        signals.SubscribeSignal<LobbyInvitesSignal>(() => invites++);

        var login = (MarsPlayfabLoginSystem)container.Resolve<IPlayFabLoginSystem>();
        login.PlayFabAutoLogin();
        Frames(5);

        Assert.True(result);
        Assert.Equal(1, invites);
        Assert.True(login.IsLoggedIn());
        Assert.True(PlayerPrefs.HasKey("guid"));
        Assert.Equal(PlayerPrefs.GetString("guid"), login.GetUniqueID());
        var settings = container.Resolve<IPlayFabLoginSystemSettings>();
        Assert.NotNull(settings.PFEntityKey);
        Assert.False(string.IsNullOrEmpty(settings.PlayFabAuthenticationContext.EntityId));
    }
}
