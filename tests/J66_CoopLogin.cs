using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.Installers;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.Signal;
using UnityEngine;
using Xunit;
using Zenject;

/// <summary>J66: the co-op login, bound by the co-op menu's installers (signals, services, MarsPlayfabLoginSystemInstaller),
/// logs in to PlayFab and fires the result signal. Steam's launch check refuses, so the services are not initialized
/// and the login takes the device's custom id.</summary>
public class J66_CoopLogin : EngineTest
{
    [Fact]
    public void AutoLoginWithoutSteamUsesDeviceIdAndSignalsSuccess()
    {
        var go = new GameObject("SceneContext");
        go.SetActive(false);
        var context = go.AddComponent<SceneContext>();
        var settings = go.AddComponent<PlayFabLoginSystemSettingInstaller>();
        var loginInstaller = go.AddComponent<MarsPlayfabLoginSystemInstaller>();
        Set(loginInstaller, "playFabLoginSystemSettingInstaller", settings);
        context.Installers = new MonoInstaller[] { go.AddComponent<SignalSystemInstaller>(), go.AddComponent<MarsIServicesInstaller>(), loginInstaller };
        go.SetActive(true);
        var container = context.Container;

        var signals = container.Resolve<ISignalSystemFacade>();
        bool? result = null;
        int invites = 0;
        signals.SubscribeSignal<PlayFabLogin_ResultSignal>(s => result = s.LoginSucceeded);
        signals.SubscribeSignal<LobbyInvitesSignal>(() => invites++);

        var login = (MarsPlayfabLoginSystem)container.Resolve<IPlayFabLoginSystem>();
        container.Resolve<IPlayFabLoginSystemFacade>().PlayAutoLogin();
        Frames(5);

        Assert.True(result);
        Assert.Equal(1, invites);
        Assert.True(login.IsLoggedIn());
        Assert.True(PlayerPrefs.HasKey("guid"));
        Assert.Equal(PlayerPrefs.GetString("guid"), login.GetUniqueID());
        var loginSettings = container.Resolve<IPlayFabLoginSystemSettings>();
        Assert.NotNull(loginSettings.PFEntityKey);
        Assert.False(string.IsNullOrEmpty(loginSettings.PlayFabAuthenticationContext.EntityId));
    }
}
