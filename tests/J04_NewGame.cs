using System.Collections.Generic;
using System.Linq;
using Freeplay;
using Freeplay.Data;
using PlayerProfile;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>J04 (free play): in the main menu's free play panel the seed typed as "4x" is cleared, "-42" becomes 42;
/// MainMenu.StartFreePlay then starts a free play game (DataManager.NewFreePlay): GameData holds the mode, and the
/// free play scene set is loaded in order (gameplay scene, Freeplay, DestroyedBase, Teren) with the seed kept.</summary>
public class J04_NewGame : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    [Fact]
    public void FreePlayStartsWithTheTypedSeed()
    {
        // The program's start (DataManager and its loading screen), then the main menu's objects.
        var dm = MenuStart();
        var terrains = ScriptableObject.CreateInstance<FreeplayTerrainTypes>();
        terrains.allTerrainTypes.Add(new SingleTerrainType());
        Set(dm.GetComponent<MapMagicData>(), "freeplayTerrainTypes", terrains);
        PlayerProfileDataLoader.SavePlayerData(ScriptableObject.CreateInstance<PlayerProfileData>()); // the profile made at the first start

        var menuGo = new GameObject("MainMenu");
        menuGo.SetActive(false);
        var menu = menuGo.AddComponent<Evlemex.MainMenu>();
        var panelGo = new GameObject("FreePlayPanel");
        panelGo.SetActive(false);
        var panel = panelGo.AddComponent<FreePlayPanel>();
        var seed = new GameObject("Seed").AddComponent<TMP_InputField>();
        Set(panel, "inputNumberSeed", seed);
        // The panel's other choices, as it opened them: the first landing site and start equipment; no seed yet.
        FreeplayStartConditions.TERRAIN_TYPES = FreeplayStartConditions.STARTING_EQUIPMENT = 0;
        FreeplayStartConditions.SEED_NUMBER = -1;

        // The seed field's checks, as its value-changed and end-edit events call them.
        seed.text = "4x";
        panel.checkIfInputNumberIsvalid();
        Assert.Equal("", seed.text);
        panel.OnInputNumberSeedEdited();
        Assert.Equal(-1, FreeplayStartConditions.SEED_NUMBER);
        seed.text = "-42";
        panel.OnInputNumberSeedEdited();
        Assert.Equal("42", seed.text);

        // The scenes the free play set loads: the gameplay scene, the free play setup, the terrain.
        var game = GameScene.OnNextLoad();
        GameScene.FreePlayScenes();
        menu.StartFreePlay();
        Frames(10);

        Assert.Equal(GameMode.FreePlay, ES2.Load<GameMode>("GameData?tag=GameMode"));
        int i = 0;
        foreach (var scene in new[] { GameScene.SceneName, "Freeplay", "DestroyedBase", "Teren" })
        {
            int at = Log.FindIndex(l => l.StartsWith("[scene] loaded: " + scene));
            Assert.True(at > i, scene);
            i = at;
        }
        Assert.NotNull(game.Player);
        // The free play setup saved the start conditions of the new game: the seed typed is the terrain's seed.
        Assert.Equal(42, ES2.LoadList<int>("GameData?tag=FreeplayStartConditions")[6]);
        Assert.Equal(42, FreeplayStartConditions.SEED_NUMBER);
    }

    /// <summary>J04 (campaign): MainMenu.StartNewGame → GameData holds the campaign mode, the intro's scene set loads in
    /// order (gameplay scene, IntroBaseTerrain, IntroBaseSceneNewSystem), the start button waits; clicking it
    /// (DataManager.ClickStartButton) starts the game.</summary>
    [Fact]
    public void CampaignStartsInTheIntroBase()
    {
        // The main menu's scene: the menu, and the sounds (kept into the game).
        Evlemex.MainMenu menu = null;
        SoundManager menuSound = null;
        EngineHost.SceneBuilders["mainMenuNewUI"] = _ =>
        {
            menu = new GameObject("MainMenu").AddComponent<Evlemex.MainMenu>();
            menu.gameObject.SetActive(false);
            menuSound = GameScene.MakeSound();
        };
        var dm = MenuStart();
        PlayerProfileDataLoader.SavePlayerData(ScriptableObject.CreateInstance<PlayerProfileData>());

        // The intro's scenes: the gameplay scene (its terrain is the intro's, with no MapMagic), the intro base with its rooms.
        var game = GameScene.OnNextLoad(g => Object.DestroyImmediate(Object.FindObjectOfType<MapMagic.Core.MapMagicObject>().gameObject));
        Evlemex.OccupyMars.IntroBaseNewSystem.IntroBaseNewSystemInitializer intro = null;
        EngineHost.SceneBuilders["IntroBaseSceneNewSystem"] = _ =>
        {
            intro = new GameObject("IntroBase").AddComponent<Evlemex.OccupyMars.IntroBaseNewSystem.IntroBaseNewSystemInitializer>();
            GameScene.Parts(intro, "introBasePresentationTimeline");
            J98_RemoteRover.AllParts(intro);
            Set(intro, "buildingRoomCreator", intro.gameObject.AddComponent<Evlemex.OccupyMars.BuildingRoomSystem.Tools.BuildingRoomCreator>());
        };
        int logged = Log.Count;
        menu.StartNewGame();
        Frames(10);

        Assert.Equal(GameMode.Campaign, ES2.Load<GameMode>("GameData?tag=GameMode"));
        int i = 0;
        foreach (var scene in new[] { GameScene.SceneName, "IntroBaseTerrain", "IntroBaseSceneNewSystem" })
        {
            int at = Log.FindIndex(l => l.StartsWith("[scene] loaded: " + scene));
            Assert.True(at > i, scene);
            i = at;
        }
        Assert.NotNull(intro);
        Assert.False(dm.GameStarted);
        var startButton = Get<GameObject>(dm, "startGameButton");
        Assert.True(startButton.activeSelf);
        Assert.Equal(0, Time.timeScale);   // the world waits for the start button

        dm.ClickStartButton();   // the start button's click
        Assert.True(dm.GameStarted);
        Assert.False(startButton.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(menuSound.musicQueuePlayer);   // the menu's sound manager, kept, started the game's music
        Assert.DoesNotContain(Log.Skip(logged), l => l.StartsWith("[Exception]"));
    }

    /// <summary>J04 (free play button): the main menu's free play button (MainMenuManager.OnFreeplayClicked) opens the
    /// free play page once the campaign is finished; before that it shows the pop-up asking to finish the campaign first,
    /// and the page stays shut.</summary>
    [Fact]
    public void FreePlayButtonWaitsForTheFinishedCampaign()
    {
        MenuStart();
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        GameScene.MakeSound();

        // The main menu: its options page (closed), whose settings the manager's wake loads; the manager with its main
        // page (the "Main" group, which takes the controls), the free play page (hidden) and the campaign pop-up.
        var menuGo = new GameObject("MainMenu");
        menuGo.SetActive(false);
        var menu = menuGo.AddComponent<Evlemex.MainMenu>();
        var optionsGo = new GameObject("Options");
        optionsGo.SetActive(false);
        optionsGo.transform.SetParent(menuGo.transform);
        var options = optionsGo.AddComponent<Evlemex.OccupyMars.GameSettings.MainMenuOptions>();
        var screens = new[] { "gameSettings", "graphicsSettings", "interfaceSettings", "soundSettings" };
        GameScene.Parts(options, screens);
        foreach (var screen in screens)
        {
            var part = (Component)typeof(Evlemex.OccupyMars.GameSettings.MainMenuOptions).GetField(screen, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(options);
            GameScene.AllParts(part);
            GameScene.Assets(part);
        }
        var graphics = options.GetComponentInChildren<Evlemex.OccupyMars.GameSettings.Graphics>(true);
        var preset = ScriptableObject.CreateInstance<Evlemex.OccupyMars.GameSettings.Quality.QualityProfile>(); // the default quality preset
        GameScene.Assets(preset);
        Set(graphics, "qualityProfiles", new List<Evlemex.OccupyMars.GameSettings.Quality.QualityProfile> { preset });
        menu.menuOptions = options;
        var managerGo = new GameObject("MainMenuManager");
        managerGo.SetActive(false);
        var manager = managerGo.AddComponent<MainMenuManager>();
        Set(manager, "mainMenu", menu);
        GameScene.Parts(manager, "timeManager", "finishCampaignToUnlockFreeplayPopup");
        J98_RemoteRover.AllParts(manager.GetComponentInChildren<MainMenuTimeManager>(true));
        var mainPage = new GameObject("MainPanel").AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanel>();
        mainPage.transform.SetParent(managerGo.transform);
        var groups = managerGo.AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup>();
        var mainGroup = new Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup.GroupElement(mainPage);
        Set(mainGroup, "name", "Main");
        Set(groups, "groups", new List<Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup.GroupElement> { mainGroup });
        Set(manager, "changePanelGroup", groups);
        var page = new GameObject("FreePlayPanel");
        page.SetActive(false);
        page.transform.SetParent(managerGo.transform);
        var freePlay = page.AddComponent<FreePlayPanel>();
        Set(manager, "freePlayPanel", freePlay);
        Set(freePlay, "mainMenuManager", manager);
        GameScene.Parts(freePlay, "tweensManager");
        J98_RemoteRover.AllParts(freePlay.GetComponentInChildren<TweensManager>(true));
        Set(manager, "mainPanels", new List<GameObject> { mainPage.gameObject, page });
        var popup = manager.GetComponentInChildren<PopUpController>(true);
        Set(popup, "uiMenuManager", manager);
        GameScene.Parts(popup, "canvasGroup", "blocker");
        int logged = Log.Count;
        managerGo.SetActive(true);
        groups.EnableGroup("Main");
        Frames(2);

        manager.OnFreeplayClicked();
        Frames(2);
        Assert.False(page.activeSelf);
        Assert.True(Get<GameObject>(popup, "blocker").activeSelf);
        Assert.DoesNotContain(Log.Skip(logged), l => l.StartsWith("[Exception]"));
    }

    /// <summary>The program's start (DataManager and its loading screen) and the menu's kept input manager.</summary>
    static DataManager MenuStart()
    {
        StartScene.Register();
        EngineHost.OpenScene(StartScene.Name);
        Frames(2);
        var dm = DataManager.Instance;
        dm.gameObject.AddComponent<RGBcontroller>();
        Object.DontDestroyOnLoad(new GameObject("RewiredInputManager").AddComponent<RewiredInputManager>());
        return dm;
    }
}
