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
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static GameScene;

/// <summary>
/// The co-op menu scene (MarsCoopMainMenuScene) as its scene file holds it: the context with its installers, the room
/// manager, the root facade, the controllers, the views and the scene cleanup; with the assets it refers to (the pre-game rows' and the
/// room player's prefabs). Made each time the scene loads; the fields hold the objects of the last one made.
/// </summary>
public class CoopMenuScene
{
    public const string Name = "MarsCoopMainMenuScene";

    public MainMenuView MainMenuView;
    public LoginView LoginView;
    public MarsCoopPreGameView PreGameView;
    public MarsCoopPreGameViewInput PreGameInput;
    public TMP_InputField LobbyAddress, SeedInput;
    public TMP_Text LobbyText;
    public Transform Rows;
    /// <summary>The room player's prefab (NetworkPlayer), which a job gives its network parts.</summary>
    public GameObject RoomPlayer;

    /// <summary>Registers the scene's builder; the room manager's game is <paramref name="gameplayScene"/>.</summary>
    public static CoopMenuScene Register(string gameplayScene)
    {
        // The rows' and the room player's prefabs (assets: kept over scene loads, never woken themselves).
        var row = Prefab("PreGameLobbyPlayer").AddComponent<PreGameLobbyPlayer>();
        foreach (var f in new[] { "playerNameText", "statusText" }) Set(row, f, Child(row.gameObject, f).AddComponent<TextMeshProUGUI>());
        Set(row, "statusButton", Child(row.gameObject, "status").AddComponent<Button>());
        Set(row, "ownerMark", Child(row.gameObject, "owner"));
        Set(row, "localPlayerMark", Child(row.gameObject, "local"));
        var mirrorRow = Prefab("PreGameMirrorLobbyPlayer").AddComponent<PreGameMirrorLobbyPlayer>();
        var roomPlayer = Prefab("NetworkPlayer");
        roomPlayer.AddComponent<Mirror.NetworkIdentity>();
        var player = roomPlayer.AddComponent<EvlemexNetworkRoomPlayer>();

        var scene = new CoopMenuScene { RoomPlayer = roomPlayer };
        EngineHost.SceneBuilders[Name] = _ => scene.Make(gameplayScene, row, mirrorRow, player);
        return scene;
    }

    void Make(string gameplayScene, PreGameLobbyPlayer row, PreGameMirrorLobbyPlayer mirrorRow, EvlemexNetworkRoomPlayer roomPlayer)
    {
        var context = new GameObject("SceneContext");
        var manager = new GameObject("NetworkRoomManager").AddComponent<EvlemexNetworkRoomManager>();
        manager.GameplayScene = gameplayScene;
        manager.RoomScene = Name;
        manager.offlineScene = Name;
        manager.maxConnections = 4;
        manager.roomPlayerPrefab = roomPlayer;
        var root = new GameObject("Root").AddComponent<RootFacade>().gameObject;

        var controllers = new GameObject("Controllers");
        controllers.AddComponent<MarsCoopMainMenuController>();
        Set(controllers.AddComponent<MarsLoginController>(), "autoLogin", true);
        controllers.AddComponent<InvitationController>();
        controllers.AddComponent<CreateGameController>();
        var join = controllers.AddComponent<JoinController>();
        controllers.AddComponent<SearchController>();
        controllers.AddComponent<MarsCoopPreGameController>();
        // Kept over loads: on the co-op manager's cleanup request it disposes the menu's controllers and destroys the scene's objects.
        var cleanup = new GameObject("SceneCleanup").AddComponent<MarsCoopSceneCleanup>();
        Set(cleanup, "invitationController", controllers.GetComponent<InvitationController>());
        Set(cleanup, "joinController", join);
        Set(cleanup, "mainMenuController", controllers.GetComponent<MarsCoopMainMenuController>());
        Set(cleanup, "createGameController", controllers.GetComponent<CreateGameController>());
        Set(cleanup, "searchController", controllers.GetComponent<SearchController>());

        var canvas = new GameObject("Canvas");
        LoginView = Child(canvas, "LoginView").AddComponent<LoginView>();
        Set(LoginView, "specificLoginPanel", Child(LoginView.gameObject, "CustomId"));
        Set(LoginView, "specificIDInputField", Child(LoginView.gameObject, "Id").AddComponent<TMP_InputField>());
        MainMenuView = Child(canvas, "MainMenuView", false).AddComponent<MainMenuView>();
        LobbyAddress = Child(MainMenuView.gameObject, "LobbyAddress").AddComponent<TMP_InputField>();
        Set(join, "lobbyAddressInputField", LobbyAddress);
        PreGameView = Child(canvas, "PreGameView", false).AddComponent<MarsCoopPreGameView>();
        PreGameInput = PreGameView.gameObject.AddComponent<MarsCoopPreGameViewInput>();
        Set(PreGameView, "ipAddress", LobbyText = Child(PreGameView.gameObject, "Address").AddComponent<TextMeshProUGUI>());
        Set(PreGameView, "friendsPanel", Child(PreGameView.gameObject, "Friends").transform);
        Set(PreGameView, "startButton", Child(PreGameView.gameObject, "Start").AddComponent<Button>());
        Set(PreGameView, "inputNumberSeed", SeedInput = Child(PreGameView.gameObject, "Seed").AddComponent<TMP_InputField>());
        Rows = Child(PreGameView.gameObject, "Players").transform;
        Set(cleanup, "objectsToDestroy", new List<GameObject> { context, manager.gameObject, root, controllers, canvas });

        var settings = context.AddComponent<PlayFabLoginSystemSettingInstaller>();
        var loginSystem = context.AddComponent<MarsPlayfabLoginSystemInstaller>();
        Set(loginSystem, "playFabLoginSystemSettingInstaller", settings);
        var menuView = context.AddComponent<MarsCoopMainMenuViewInstaller>();
        Set(menuView, "mainMenuView", MainMenuView);
        var loginView = context.AddComponent<MarsLoginViewInstaller>();
        Set(loginView, "loginView", LoginView);
        var preGame = context.AddComponent<MarsCoopPreGameViewInstaller>();
        Set(preGame, "preGameView", PreGameView);
        Set(preGame, "playersTransform", Rows);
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
    }

    /// <summary>The player hosts: the co-op button, Create, then Start, with the frames each takes (after Start, <paramref name="frames"/>).</summary>
    public void Host(int frames)
    {
        MarsCoopManager.Instance.OnCoopBTNClicked();
        for (int i = 0; i < 6; i++) EngineHost.Frame();
        MainMenuView.OnCreateButton();
        for (int i = 0; i < 3; i++) EngineHost.Frame();
        PreGameInput.OnStartGameButton();
        for (int i = 0; i < frames; i++) EngineHost.Frame();
    }

    /// <summary>An asset: kept over scene loads, under a holder that is off, so it never wakes itself while its copies start on.</summary>
    internal static GameObject Prefab(string name)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        return Child(holder, name);
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }
}
