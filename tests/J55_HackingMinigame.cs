using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.QuestEventSystem.Hacking;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.UI.HackingMinigame;
using Freeplay.Data;
using MapMagic.Terrains;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J55: a hacking terminal's round: the terminal on a terrain tile links its state once the player clicks start, and the
/// player looks at it and presses interact (PlayerInputHandler → HackingMinigameEnabler.OnInteract): the tablet opens on its hacking page
/// (MinigameObject.SetupMinigame) and the player clicks its icon buttons (HackingPanel.AddToGuesses):
/// three picks make a guess, a miss costs a try and shows how many icons were right, no tries left loses (cooldown),
/// the clock's hours count the cooldown down to a new round, the right code in any order wins the prize; a second terminal hacked before it is collected gives none of it.
/// </summary>
public class J55_HackingMinigame : EngineTest
{
    /// <summary>The tablet's hacking page's parts (the scene's HackingPanel), and its page in the tablet's pages.</summary>
    static HackingPanel Panel(GameScene scene)
    {
        var panel = scene.Pipboy.HackingPanel;
        var shown = panel.gameObject.activeSelf;
        panel.gameObject.SetActive(false);   // its parts are wired before they wake
        GameScene.Parts(panel, "changePanelGroup", "tweenManager", "tutorialButton", "exampleHackingUI", "exampleHackingUIEmpty", "UIButtonsParent",
            "exampleGuessesUI", "UIGuessesParent", "rewardsSetup", "infoPanelCanvasGroup", "tutorialPanelCanvasGroup", "infoPanelBackground");
        Texts(panel, "wonDelayText", "lostDelayText", "infoPanelHeader", "infoPanelDescription");
        GameScene.Deserialized(panel.gameObject);
        var icon = panel.GetComponentInChildren<HackingUIElement>(true);
        GameScene.Parts(icon, "hackingButton", "hackingImage", "borderImage");
        icon.gameObject.SetActive(false);
        var row = panel.GetComponentInChildren<HackingGuessesUI>(true);
        GameScene.Parts(row, "decorLinesImage", "correntGuessSign");
        Texts(row, "guessText");
        for (int i = 0; i < 3; i++)
        {
            Get<List<Image>>(row, "guessesImages").Add(new GameObject("Guess" + i).AddComponent<Image>());
            Get<List<Image>>(row, "guessesHolderImages").Add(new GameObject("Holder" + i).AddComponent<Image>());
        }
        row.gameObject.SetActive(false);
        var rewards = panel.GetComponentInChildren<RewardsSetupUI>(true);
        GameScene.Parts(rewards, "exampleRewardItem", "rewardsParent", "collectAllButton");
        Texts(rewards, "allItemsCollectedText");
        GameScene.Parts(Get<OneRewardData>(rewards, "exampleRewardItem"), "itemIcon");
        Texts(Get<OneRewardData>(rewards, "exampleRewardItem"), "itemName", "itemDescription", "itemQuantity");
        Get<OneRewardData>(rewards, "exampleRewardItem").gameObject.SetActive(false);
        GameScene.Parts(panel.GetComponentInChildren<HackingPanelTweenManager>(true), "lockImage", "lockCanvasGroup");
        var page = new ChangePanelGroup.GroupElement(panel.GetComponent<ChangePanel>());
        Set(page, "name", "Hacking");
        Get<List<ChangePanelGroup.GroupElement>>(scene.Touchscreen.PipboyChangePanelGroup, "groups").Add(page);
        panel.gameObject.SetActive(shown);
        return panel;
    }

    static void Texts(Component owner, params string[] fields)
    {
        foreach (var field in fields)
        {
            var text = new GameObject(field).AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(owner.transform, false);
            Set(owner, field, text);
        }
    }

    /// <summary>The player clicks the icons for these ids; answers the guess row's count of right icons.</summary>
    static string Click(HackingPanel panel, List<Sprite> icons, params int[] ids)
    {
        var buttons = Get<RectTransform>(panel, "UIButtonsParent").GetComponentsInChildren<HackingUIElement>();
        foreach (var id in ids)
            Get<Button>(buttons.Single(b => Get<Image>(b, "hackingImage").sprite == icons[id]), "hackingButton").onClick.Invoke();
        var rows = Get<RectTransform>(panel, "UIGuessesParent").GetComponentsInChildren<HackingGuessesUI>();
        return rows.Select(r => Get<TMP_Text>(r, "guessText").text).LastOrDefault(t => t != "");
    }

    [Fact]
    public void MissesLoseThenCooldownResetsAndTheRightCodeWinsThePrize()
    {
        var scene = GameScene.Build();
        scene.AddItem("Battery", 3, 10);
        var data = ScriptableObject.CreateInstance<HackingScriptable>();
        data.minigameDelayInGameHours = 3f;
        var prizes = new[] { new EquipmentData { databaseName = "Battery", stack = 2 }, new EquipmentData { databaseName = "Battery", stack = 1 } };
        data.possibleEquipmentToGet.AddRange(prizes);
        for (int i = 0; i < 6; i++) data.minigameIcons.Add(Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
        for (int i = 0; i < 3; i++) data.difficultyVersions.Add(new HackingDifficultyData { iconsNumber = 6, triesNumber = 2 });

        // The tablet with its hacking page, the crosshair's prompt, and the terminal on a terrain tile with its interaction point.
        var crosshair = new GameObject("Crosshair").AddComponent<CrosshairManager>();
        crosshair.transform.SetParent(new GameObject("GUIController").AddComponent<UltimateSurvival.GUISystem.GUIController>().transform);
        crosshair.listOfMessages.Add(new UltimateSurvival.GUISystem.MessageForPlayer());
        Set(crosshair.listOfMessages[0], "m_Text", crosshair.gameObject.AddComponent<Text>());
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        J16_FatigueCold.Tablet(scene);
        var panel = Panel(scene);
        HackingMinigameEnabler Terminal(string name)   // a terminal on its terrain tile, made inactive
        {
            var at = new GameObject(name);
            at.SetActive(false);
            at.transform.SetParent(new GameObject("Tile " + name).AddComponent<TerrainTile>().transform, false);
            var minigame = at.AddComponent<MinigameObject>();
            Set(minigame, "hackingData", data);
            var prize = at.AddComponent<RewardContainerData>();   // the prize kept for the terminal
            Set(prize, "minigameObject", minigame);
            Set(prize, "getDataFromMinigame", true);
            Set(minigame, "containerData", prize);
            var interaction = at.AddComponent<HackingMinigameEnabler>();
            Set(interaction, "minigameObject", minigame);
            return interaction;
        }
        var enabler = Terminal("Terminal");
        var go = enabler.gameObject;
        var terminal = go.GetComponent<MinigameObject>();
        go.transform.position = new Vector3(0f, 1.6f, 1f);   // at eye height in front of the player on the ground, his look ray from the eyes
        go.AddComponent<BoxCollider>();
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.center = new Vector3(0f, -0.5f, 0f);
        ground.size = new Vector3(200f, 1f, 200f);
        scene.Player.GetComponent<RaycastManagerFromObj>().fromObj.localPosition = new Vector3(0f, 1.6f, 0f);
        go.SetActive(true);
        Frames(1);
        scene.DataManager.ClickStartButton();   // the loading screen's start button: the terminal's state linked
        int started = Log.Count;   // (the scene's player, built without its input handler at wake, logs its start's miss)
        var state = terminal.MinigameObjectNotMono;

        EngineHost.Frame(1f);   // the player's input handler picks the walking controls a second in
        J19_HotbarEquip.Hold("Interact", 4);   // the interact key, then the double click's wait (250 ms of real time) out
        System.Threading.Thread.Sleep(300);
        Frames(1);
        PlayerAnimatorController.Instance.LookingPipboy();   // the look animation's event: the tablet is up
        Assert.True(scene.Touchscreen.opened);
        Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);   // on its hacking page
        var icons = data.minigameIcons;
        Assert.Equal(2, state.TriesRemaining);
        var code = state.CorrectOrder.order;
        Assert.Equal(3, code.Distinct().Count());
        var wrong = Enumerable.Range(0, 6).Except(code).ToList();

        // Clicking an icon twice takes it back out of the guess: the guess is only made on the third pick after it.
        Assert.Null(Click(panel, icons, wrong[0], wrong[0]));
        Assert.Equal(2, state.TriesRemaining);

        // Two misses: each costs a try and shows how many icons were right; the second loses and starts the cooldown.
        Assert.Equal("0", Click(panel, icons, wrong[0], wrong[1], wrong[2]));
        Assert.Equal(1, state.TriesRemaining);
        Assert.Equal("2", Click(panel, icons, code[0], code[1], wrong[0]));
        Assert.Equal(0, state.TriesRemaining);
        Assert.False(state.GameWon);
        Assert.Equal(3f, state.Delay);
        Assert.Equal(2, state.AllGuesedOrders.Count);

        // The tablet put away; three game hours of cooldown, then a new round.
        Frames(10);
        scene.Touchscreen.Hide();   // the player's cancel
        Assert.False(scene.Touchscreen.opened);
        void Hour(int h) { scene.Clock.updateFromForce(h - 1, 59); scene.Clock.updateFromForce(h, 0); }
        Hour(9);
        Hour(10);
        Assert.Equal(0, state.TriesRemaining);
        Hour(11);
        Assert.Equal(2, state.TriesRemaining);
        Assert.Empty(state.AllGuesedOrders);

        // The terminal used again: the right code, in any order, wins the prize picked for this round; collected through the rewards panel.
        Frames(60);
        enabler.OnInteract(scene.Player);
        PlayerAnimatorController.Instance.LookingPipboy();
        code = state.CorrectOrder.order;
        Click(panel, icons, code[2], code[0], code[1]);
        Assert.True(state.GameWon);
        Assert.Equal(0, state.TriesRemaining);
        Assert.Equal(3f, state.Delay);
        Frames(10);   // the access-granted panel shown and gone: the prize on the panel

        // Before collecting it, the player hacks a second terminal and misses twice; used again in its cooldown, it has
        // no prize to collect. Then back at the first terminal, whose page holds its prize.
        var enabler2 = Terminal("Terminal 2");
        var terminal2 = enabler2.GetComponent<MinigameObject>();
        enabler2.gameObject.SetActive(true);
        void Use(HackingMinigameEnabler at)
        {
            scene.Touchscreen.Hide();
            Frames(60);
            at.OnInteract(scene.Player);
            PlayerAnimatorController.Instance.LookingPipboy();
        }
        Use(enabler2);
        var code2 = terminal2.MinigameObjectNotMono.CorrectOrder.order;
        var wrong2 = Enumerable.Range(0, 6).Except(code2).ToList();
        Assert.Equal("0", Click(panel, icons, wrong2[0], wrong2[1], wrong2[2]));
        Assert.Equal("1", Click(panel, icons, code2[0], wrong2[0], wrong2[1]));
        Assert.Equal(0, terminal2.MinigameObjectNotMono.TriesRemaining);
        Frames(10);
        Use(enabler2);
        panel.GetComponentInChildren<RewardsSetupUI>().CollectAllItems();   // its Collect all
        Assert.Equal(0, scene.Backpack.GetItemCount("Battery"));
        Use(enabler);
        panel.GetComponentInChildren<RewardsSetupUI>().CollectAllItems();   // its Collect all
        Assert.Equal(prizes[state.RewardID].stack, scene.Backpack.GetItemCount("Battery"));
        Assert.DoesNotContain(Log.Skip(started), l => l.Contains("Exception"));
    }
}
