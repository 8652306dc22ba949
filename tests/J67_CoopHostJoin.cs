using System.Collections.Generic;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.Installers;
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.Installer;
using Evlemex.OpenCoop.Manager;
using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.Signal;
using Evlemex.OpenCoop.States;
using Evlemex.OpenCoop.Views;
using Freeplay.Data;
using Mirror;
using PlayFab.Multiplayer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static Evlemex.OccupyMars.Utils.Keys.Keys;

/// <summary>J67: from MarsCoopManager.OnCoopBTNClicked the co-op menu scene loads, the player logs in (a second visit
/// finds him logged in), and Create opens the pre-game over a new PlayFab lobby; the seed typed goes into the lobby,
/// Start hosts the game, the gameplay scene loads and the player is spawned. Join takes the player into the lobby another player made.
/// The co-op menu scene is made as its scene file holds it (context, installers, controllers, views).</summary>
public class J67_CoopHostJoin : EngineTest
{
    const string Menu = "MarsCoopMainMenuScene", Gameplay = "MarsCoopGameplay";

    MainMenuView mainMenuView;
    MarsCoopPreGameView preGameView;
    MarsCoopPreGameViewInput preGameInput;
    TMP_InputField lobbyAddress, seedInput;
    TMP_Text lobbyText;
    Transform rows;

    public J67_CoopHostJoin()
    {
        // The rows' and the room player's prefabs (assets: kept over scene loads, never woken themselves).
        var row = Prefab("PreGameLobbyPlayer").AddComponent<PreGameLobbyPlayer>();
        foreach (var f in new[] { "playerNameText", "statusText" }) Set(row, f, Child(row.gameObject, f).AddComponent<TextMeshProUGUI>());
        Set(row, "statusButton", Child(row.gameObject, "status").AddComponent<Button>());
        Set(row, "ownerMark", Child(row.gameObject, "owner"));
        Set(row, "localPlayerMark", Child(row.gameObject, "local"));
        var mirrorRow = Prefab("PreGameMirrorLobbyPlayer").AddComponent<PreGameMirrorLobbyPlayer>();
        var roomPlayer = Prefab("NetworkPlayer");
        roomPlayer.AddComponent<NetworkIdentity>();
        roomPlayer.AddComponent<EvlemexNetworkRoomPlayer>();

        EngineHost.SceneBuilders[Gameplay] = _ => new GameObject("Terrain");
        EngineHost.SceneBuilders[Menu] = _ =>
        {
            var context = new GameObject("SceneContext");
            var manager = new GameObject("NetworkRoomManager").AddComponent<EvlemexNetworkRoomManager>();
            manager.GameplayScene = Gameplay;
            manager.RoomScene = Menu;
            manager.offlineScene = Menu;
            manager.maxConnections = 4;
            manager.roomPlayerPrefab = roomPlayer.GetComponent<EvlemexNetworkRoomPlayer>();
            new GameObject("Root").AddComponent<RootFacade>();

            var controllers = new GameObject("Controllers");
            controllers.AddComponent<MarsCoopMainMenuController>();
            Set(controllers.AddComponent<MarsLoginController>(), "autoLogin", true);
            controllers.AddComponent<InvitationController>();
            controllers.AddComponent<CreateGameController>();
            var join = controllers.AddComponent<JoinController>();
            controllers.AddComponent<SearchController>();
            controllers.AddComponent<MarsCoopPreGameController>();

            var canvas = new GameObject("Canvas");
            var login = Child(canvas, "LoginView").AddComponent<LoginView>();
            Set(login, "specificLoginPanel", Child(login.gameObject, "CustomId"));
            Set(login, "specificIDInputField", Child(login.gameObject, "Id").AddComponent<TMP_InputField>());
            mainMenuView = Child(canvas, "MainMenuView", false).AddComponent<MainMenuView>();
            lobbyAddress = Child(mainMenuView.gameObject, "LobbyAddress").AddComponent<TMP_InputField>();
            Set(join, "lobbyAddressInputField", lobbyAddress);
            preGameView = Child(canvas, "PreGameView", false).AddComponent<MarsCoopPreGameView>();
            preGameInput = preGameView.gameObject.AddComponent<MarsCoopPreGameViewInput>();
            Set(preGameView, "ipAddress", lobbyText = Child(preGameView.gameObject, "Address").AddComponent<TextMeshProUGUI>());
            Set(preGameView, "friendsPanel", Child(preGameView.gameObject, "Friends").transform);
            Set(preGameView, "startButton", Child(preGameView.gameObject, "Start").AddComponent<Button>());
            Set(preGameView, "inputNumberSeed", seedInput = Child(preGameView.gameObject, "Seed").AddComponent<TMP_InputField>());
            rows = Child(preGameView.gameObject, "Players").transform;

            var settings = context.AddComponent<PlayFabLoginSystemSettingInstaller>();
            var loginSystem = context.AddComponent<MarsPlayfabLoginSystemInstaller>();
            Set(loginSystem, "playFabLoginSystemSettingInstaller", settings);
            var menuView = context.AddComponent<MarsCoopMainMenuViewInstaller>();
            Set(menuView, "mainMenuView", mainMenuView);
            var loginView = context.AddComponent<MarsLoginViewInstaller>();
            Set(loginView, "loginView", login);
            var preGame = context.AddComponent<MarsCoopPreGameViewInstaller>();
            Set(preGame, "preGameView", preGameView);
            Set(preGame, "playersTransform", rows);
            Set(preGame, "preGamePlayer", mirrorRow);
            Set(preGame, "preGameLobbyPlayer", row);
            context.AddComponent<SceneContext>().Installers = new MonoInstaller[]
            {
                context.AddComponent<SignalSystemInstaller>(), context.AddComponent<MarsIServicesInstaller>(), loginSystem,
                context.AddComponent<PlayFabLobbySystemInstaller>(), context.AddComponent<EvlemexNetworkRoomManagerInstaller>(),
                context.AddComponent<RootFacadeInstaller>(), context.AddComponent<MarsCoopMainMenuControllerInstaller>(), menuView, loginView,
                context.AddComponent<InvitationControllerInstaller>(), context.AddComponent<CreateGameControllerInstaller>(),
                context.AddComponent<JoinControllerInstaller>(), context.AddComponent<SearchControllerInstaller>(),
                context.AddComponent<MarsCoopPreGameControllerInstaller>(), preGame,
            };
        };
    }

    public override void Dispose()
    {
        // Quitting stops the host, as the engine's quit does.
        NetworkManager.singleton?.OnApplicationQuit();
        base.Dispose();
    }

    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>The co-op button of the main menu, then the auto login.</summary>
    void OpenCoopMenuLoggedIn()
    {
        new GameObject("MarsCoopManager").AddComponent<MarsCoopManager>().OnCoopBTNClicked();
        Frames(6);
        Assert.True(MarsCoopManager.CoopActive);
        Assert.True(mainMenuView.gameObject.activeSelf);
    }

    void TypeSeed(string text)
    {
        seedInput.text = text;
        preGameInput.OnSeedValueChanged();
    }

    [Fact]
    public void CreateWithSeedThenStartHostsTheGameplayScene()
    {
        // A second visit in the run: logged in on the first, back to the main menu, into co-op again.
        OpenCoopMenuLoggedIn();
        MarsCoopManager.Instance.OnReturnToMainMenu();
        OpenCoopMenuLoggedIn();

        mainMenuView.OnCreateButton();
        Frames(3);
        Assert.False(mainMenuView.gameObject.activeSelf);
        Assert.True(preGameView.gameObject.activeSelf);
        var lobby = Object.FindObjectOfType<SceneContext>().Container.Resolve<IPlayFabLobbySystemFacade>().GetCurrentLobby();
        Assert.Equal(lobby.Id, lobbyText.text);
        var localRow = rows.GetComponentInChildren<PreGameLobbyPlayer>();
        Assert.True(lobby.TryGetOwner(out var owner));
        Assert.Equal(owner.Id, localRow.Member.Id);

        // Letters clear the seed field; the seed typed goes into the lobby.
        TypeSeed("42x");
        Assert.Equal("", seedInput.text);
        TypeSeed("4242");
        preGameInput.OnSeedValueEndEdit();
        Frames(2);
        Assert.Equal(4242, FreeplayStartConditions.SEED_NUMBER);
        Assert.Equal("4242", lobby.GetLobbyProperties()[CoopKeys.SEED]);

        // Ready on the local row, then Start.
        Assert.False(localRow.ReadyStatus);
        Get<Button>(localRow, "statusButton").onClick.Invoke();
        Frames(2);
        Assert.True(localRow.ReadyStatus);
        preGameInput.OnStartGameButton();
        Frames(4);

        Assert.True(NetworkServer.active);
        Assert.Equal(Gameplay, SceneManager.GetActiveScene().name);
        Assert.NotNull(NetworkClient.localPlayer);
        Assert.NotNull(NetworkClient.localPlayer.GetComponent<EvlemexNetworkRoomPlayer>());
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
        lobbyAddress.text = hosted.Id + "x";
        mainMenuView.OnJoinButton();
        Frames(2);
        Assert.True(mainMenuView.gameObject.activeSelf);
        Assert.False(preGameView.gameObject.activeSelf);
        Assert.Single(hosted.GetMembers());

        lobbyAddress.text = hosted.Id;
        mainMenuView.OnJoinButton();
        Frames(3);
        Assert.False(mainMenuView.gameObject.activeSelf);
        Assert.True(preGameView.gameObject.activeSelf);
        Assert.Equal(hosted.Id, lobbyText.text);
        var members = hosted.GetMembers();
        Assert.Equal(2, members.Count);
        var rowsShown = rows.GetComponentsInChildren<PreGameLobbyPlayer>();
        Assert.Equal(new[] { "other", members[1].Id }, System.Array.ConvertAll(rowsShown, r => r.Member.Id));
        Assert.Equal(77, FreeplayStartConditions.SEED_NUMBER);
        Assert.Equal("77", seedInput.text);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }
}
