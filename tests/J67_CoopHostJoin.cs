using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OpenCoop.PlayFab;
using Freeplay.Data;
using Mirror;
using PlayFab.Multiplayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static Evlemex.OccupyMars.Utils.Keys.Keys;

/// <summary>J67: from MarsCoopManager.OnCoopBTNClicked the co-op menu scene loads, the player logs in (a second visit
/// finds him logged in), and Create opens the pre-game over a new PlayFab lobby (Back leaves it for the menu); the seed
/// typed goes into the lobby, Start hosts the game, the gameplay scene loads and the player is spawned. Join takes the
/// player into the lobby another player made. Back to the main menu from a hosted game (the pause menu), the player
/// hosts again. The co-op menu scene is CoopMenuScene's.</summary>
public class J67_CoopHostJoin : EngineTest
{
    const string Gameplay = "MarsCoopGameplay";

    readonly CoopMenuScene menu;

    public J67_CoopHostJoin()
    {
        menu = CoopMenuScene.Register(Gameplay);
        EngineHost.SceneBuilders[Gameplay] = _ => new GameObject("Terrain");
    }

    public override void Dispose()
    {
        // Quitting stops the host, as the engine's quit does.
        NetworkManager.singleton?.OnApplicationQuit();
        base.Dispose();
    }

    /// <summary>The co-op button of the main menu, then the auto login.</summary>
    void OpenCoopMenuLoggedIn()
    {
        new GameObject("MarsCoopManager").AddComponent<MarsCoopManager>().OnCoopBTNClicked();
        Frames(6);
        Assert.True(MarsCoopManager.CoopActive);
        Assert.True(menu.MainMenuView.gameObject.activeSelf);
    }

    void TypeSeed(string text)
    {
        menu.SeedInput.text = text;
        menu.PreGameInput.OnSeedValueChanged();
    }

    [Fact]
    public void CreateWithSeedThenStartHostsTheGameplayScene()
    {
        // A second visit in the run: logged in on the first, back to the main menu, into co-op again.
        OpenCoopMenuLoggedIn();
        MarsCoopManager.Instance.OnReturnToMainMenu();
        Frames(1);
        OpenCoopMenuLoggedIn();

        // Create, then Back: the lobby is left and the main menu comes back.
        menu.MainMenuView.OnCreateButton();
        Frames(3);
        var left = Object.FindObjectOfType<SceneContext>().Container.Resolve<IPlayFabLobbySystemFacade>().GetCurrentLobby();
        menu.PreGameInput.OnBackButton();
        Frames(3);
        Assert.Empty(left.GetMembers());
        Assert.True(menu.MainMenuView.gameObject.activeSelf);
        Assert.False(menu.PreGameView.gameObject.activeSelf);

        menu.MainMenuView.OnCreateButton();
        Frames(3);
        Assert.False(menu.MainMenuView.gameObject.activeSelf);
        Assert.True(menu.PreGameView.gameObject.activeSelf);
        var lobby = Object.FindObjectOfType<SceneContext>().Container.Resolve<IPlayFabLobbySystemFacade>().GetCurrentLobby();
        Assert.NotEqual(left.Id, lobby.Id);
        Assert.Equal(lobby.Id, menu.LobbyText.text);
        var localRow = menu.Rows.GetComponentInChildren<PreGameLobbyPlayer>();
        Assert.True(lobby.TryGetOwner(out var owner));
        Assert.Equal(owner.Id, localRow.Member.Id);

        // Letters clear the seed field; the seed typed goes into the lobby.
        TypeSeed("42x");
        Assert.Equal("", menu.SeedInput.text);
        TypeSeed("4242");
        menu.PreGameInput.OnSeedValueEndEdit();
        Frames(2);
        Assert.Equal(4242, FreeplayStartConditions.SEED_NUMBER);
        Assert.Equal("4242", lobby.GetLobbyProperties()[CoopKeys.SEED]);

        // Ready on the local row, then Start.
        Assert.False(localRow.ReadyStatus);
        Get<Button>(localRow, "statusButton").onClick.Invoke();
        Frames(2);
        Assert.True(localRow.ReadyStatus);
        menu.PreGameInput.OnStartGameButton();
        Frames(4);

        Assert.True(NetworkServer.active);
        Assert.Equal(Gameplay, SceneManager.GetActiveScene().name);
        Assert.NotNull(NetworkClient.localPlayer);
        Assert.NotNull(NetworkClient.localPlayer.GetComponent<EvlemexNetworkRoomPlayer>());
    }

    [Fact]
    public void HostsAgainAfterBackToTheMenuFromTheGame()
    {
        // The co-op gameplay scene holds the gameplay core, with the pause menu; DataManager and the co-op manager are kept.
        GameScene.Build();
        GameScene.OnNextLoad();
        EngineHost.SceneBuilders[Gameplay] = EngineHost.SceneBuilders[GameScene.SceneName];
        for (int game = 0; game < 2; game++)
        {
            menu.Host(4);
            Assert.True(NetworkServer.active);
            Assert.Equal(Gameplay, SceneManager.GetActiveScene().name);
            Assert.NotNull(NetworkClient.localPlayer);
            if (game == 0)
            {
                Object.FindObjectOfType<PauseMenuManager>().BackToMainManu();
                Frames(30);
                Assert.False(NetworkServer.active);
                Assert.Equal("mainMenuNewUI", SceneManager.GetActiveScene().name);
            }
        }
        Assert.DoesNotContain(Log, l => l.Contains("already started"));
    }

    [Fact]
    public void JoinReachesTheLobbyAnotherPlayerMade()
    {
        // Another player's client made a lobby with seed 77 (the stand-in's lobbies are shared in this process).
        PlayFabMultiplayer.Initialize();
        PlayFabMultiplayer.SetEntityToken(new PlayFab.PlayFabAuthenticationContext { EntityId = "other", EntityType = "title_player_account" });
        var other = new PFEntityKey("other", "title_player_account");
        Lobby hosted = null;
        PlayFabMultiplayer.OnLobbyCreateAndJoinCompletedHandler made = (l, r) => hosted = l;
        PlayFabMultiplayer.OnLobbyCreateAndJoinCompleted += made;
        var config = new LobbyCreateConfiguration();
        config.LobbyProperties[CoopKeys.SEED] = "77";
        PlayFabMultiplayer.CreateAndJoinLobby(other, config, new LobbyJoinConfiguration());
        Frames(1);
        PlayFabMultiplayer.OnLobbyCreateAndJoinCompleted -= made;

        OpenCoopMenuLoggedIn();

        // A mistyped lobby id: the join fails and the menu comes back.
        menu.LobbyAddress.text = hosted.Id + "x";
        menu.MainMenuView.OnJoinButton();
        Frames(2);
        Assert.True(menu.MainMenuView.gameObject.activeSelf);
        Assert.False(menu.PreGameView.gameObject.activeSelf);
        Assert.Single(hosted.GetMembers());

        menu.LobbyAddress.text = hosted.Id;
        menu.MainMenuView.OnJoinButton();
        Frames(3);
        Assert.False(menu.MainMenuView.gameObject.activeSelf);
        Assert.True(menu.PreGameView.gameObject.activeSelf);
        Assert.Equal(hosted.Id, menu.LobbyText.text);
        var members = hosted.GetMembers();
        Assert.Equal(2, members.Count);
        var rowsShown = menu.Rows.GetComponentsInChildren<PreGameLobbyPlayer>();
        Assert.Equal(new[] { "other", members[1].Id }, System.Array.ConvertAll(rowsShown, r => r.Member.Id));
        Assert.Equal(77, FreeplayStartConditions.SEED_NUMBER);
        Assert.Equal("77", menu.SeedInput.text);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }
}
