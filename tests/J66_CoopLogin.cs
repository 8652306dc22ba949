using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.PlayFab;
using UnityEngine;
using Xunit;
using Zenject;

/// <summary>J66: the main menu's co-op button loads the co-op menu scene; its installers bind the login, the menu
/// controller starts the auto login, and the result signal brings the menu up. Steam's launch check refuses, so the
/// services are not initialized and the login takes the device's custom id. The login view's new-account button stores a new id and logs in to a new
/// account, which the next run's auto login takes.</summary>
public class J66_CoopLogin : EngineTest
{
    [Fact]
    public void CoopButtonLogsInWithTheDeviceIdAndShowsTheMenu()
    {
        var menu = CoopMenuScene.Register("MarsCoopGameplay");
        Assert.False(PlayerPrefs.HasKey("guid"));

        new GameObject("MarsCoopManager").AddComponent<MarsCoopManager>().OnCoopBTNClicked();
        Frames(6);

        Assert.True(menu.MainMenuView.gameObject.activeSelf);
        Assert.False(menu.LoginView.gameObject.activeSelf);
        Assert.True(Object.FindObjectOfType<InvitationController>().CanReceiveInvites);
        Assert.True(PlayerPrefs.HasKey("guid"));
        var settings = Object.FindObjectOfType<SceneContext>().Container.Resolve<IPlayFabLoginSystemSettings>();
        Assert.Equal(settings.PlayFabAuthenticationContext.EntityId, settings.PFEntityKey.Id);

        // The login view's "create new custom-ID account": a new id stored on the device, logged in to a new account.
        string oldGuid = PlayerPrefs.GetString("guid"), oldEntity = settings.PFEntityKey.Id;
        menu.LoginView.OnCreateNewCustomIDAccountButton();
        Frames(6);
        string newEntity = settings.PFEntityKey.Id;
        Assert.NotEqual(oldGuid, PlayerPrefs.GetString("guid"));
        Assert.NotEqual(oldEntity, newEntity);

        // The next run's auto login takes the new id.
        NewRun();
        CoopMenuScene.Register("MarsCoopGameplay");
        new GameObject("MarsCoopManager").AddComponent<MarsCoopManager>().OnCoopBTNClicked();
        Frames(6);
        Assert.Equal(newEntity, Object.FindObjectOfType<SceneContext>().Container.Resolve<IPlayFabLoginSystemSettings>().PFEntityKey.Id);
    }
}
