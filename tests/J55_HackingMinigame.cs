using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.QuestEventSystem.Hacking;
using Evlemex.OccupyMars.UI.HackingMinigame;
using Freeplay.Data;
using MapMagic.Terrains;
using TMPro;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J55: a hacking terminal's round: the terminal on a terrain tile links its state once the game is started, and the
/// round is played on the wrist's HackingPanel as the terminal opens it (InitPanel, what
/// MinigameObject.SetupMinigame calls) with the player's clicks on its icon buttons (HackingPanel.AddToGuesses):
/// three picks make a guess, a miss costs a try and shows how many icons were right, no tries left loses (cooldown),
/// CheckDelay (hourly) counts the cooldown down to a new round, the right code in any order wins the prize.
/// The player has seen the panel's tutorial (its saved flag, loaded by HackingPanel.OnLoad).
/// </summary>
public class J55_HackingMinigame : EngineTest
{
    static HackingPanel MakePanel()
    {
        var go = new GameObject("HackingPanel");
        go.SetActive(false);
        var panel = go.AddComponent<HackingPanel>();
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
        go.SetActive(true);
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

        // The terminal on a terrain tile, linked once the player has clicked start (the minigame controller's part of it).
        var go = new GameObject("Terminal");
        go.SetActive(false);
        go.transform.SetParent(new GameObject("Tile").AddComponent<TerrainTile>().transform, false);
        var terminal = go.AddComponent<MinigameObject>();
        Set(terminal, "hackingData", data);
        Set(terminal, "containerData", go.AddComponent<RewardContainerData>());
        go.SetActive(true);
        Frames(1);
        GameControllerSecond.Instance.MinigameObjectController.SetIDFOrNotAssigned();
        var state = terminal.MinigameObjectNotMono;

        ES2.Save(true, "GameData?tag=MinigameDataPanel");
        var panel = MakePanel();
        panel.OnLoad();
        panel.InitPanel(terminal);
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

        // Cooldown: three game hours, then a new round.
        state.CheckDelay();
        state.CheckDelay();
        Assert.Equal(0, state.TriesRemaining);
        state.CheckDelay();
        Assert.Equal(2, state.TriesRemaining);
        Assert.Empty(state.AllGuesedOrders);

        // The terminal opened again: the right code, in any order, wins; the prize is the one picked for this round.
        Frames(5);
        panel.InitPanel(terminal);
        code = state.CorrectOrder.order;
        Click(panel, icons, code[2], code[0], code[1]);
        Assert.True(state.GameWon);
        Assert.Equal(0, state.TriesRemaining);
        Assert.Equal(3f, state.Delay);
        Assert.Same(prizes[state.RewardID], terminal.GetPrize());
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));
    }
}
