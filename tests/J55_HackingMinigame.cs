using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.QuestEventSystem.Hacking;
using Freeplay.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// J55: a hacking terminal's round, started where MinigameObject hands its state over
/// (MinigameObjectNotMono.OnConnectWithTerrainSpawnedObjec) and played as HackingPanel.AddToGuesses does:
/// three picks make an order, CheckIfOrderCorrect scores it, a miss costs a try, no tries left loses
/// (cooldown), CheckDelay counts the cooldown down to a new round, the right code wins the prize.
/// The panel itself (UI, sounds, tweens) is left out: the test drives the same calls it makes.
/// </summary>
public class J55_HackingMinigame : EngineTest
{
    // What HackingPanel.AddToGuesses does with three picks; answers whether the code was right.
    static bool Guess(MinigameObjectNotMono state, IEnumerable<int> picks, out int correct)
    {
        var current = new OneOrder();
        bool full = false;
        foreach (var id in picks) full = current.AddToOrder(3, id);
        Assert.True(full);
        bool right = current.CheckIfOrderCorrect(state.CorrectOrder, out correct);
        if (right) { state.WinGame(); return true; }
        state.AddFinalOrder(current);
        if (state.TriesRemaining == 0) state.LoseGame();
        return false;
    }

    [Fact]
    public void MissesLoseThenCooldownResetsAndTheRightCodeWinsThePrize()
    {
        var data = ScriptableObject.CreateInstance<HackingScriptable>();
        data.minigameDelayInGameHours = 3f;
        var prizes = new[] { new EquipmentData { databaseName = "Battery", stack = 2 }, new EquipmentData { databaseName = "Chip", stack = 1 } };
        data.possibleEquipmentToGet.AddRange(prizes);
        var difficulty = new HackingDifficultyData { iconsNumber = 6, triesNumber = 2 };

        var terminal = new GameObject("Terminal").AddComponent<MinigameObject>();
        Set(terminal, "hackingData", data);
        Set(terminal, "currentDifficulty", difficulty);
        var state = new MinigameObjectNotMono();
        Set(terminal, "terrainSpawnedObjectNotMono", state);
        state.OnConnectWithTerrainSpawnedObjec(terminal);

        Assert.Equal(2, state.TriesRemaining);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, state.UIOrderInt.OrderBy(i => i));
        var code = state.CorrectOrder.order;
        Assert.Equal(3, code.Distinct().Count());
        Assert.All(code, i => Assert.InRange(i, 0, 5));
        var wrong = Enumerable.Range(0, 6).Except(code).ToList();

        // Picking an icon twice takes it back out of the order.
        var toggle = new OneOrder();
        Assert.False(toggle.AddToOrder(3, wrong[0]));
        Assert.False(toggle.AddToOrder(3, wrong[0]));
        Assert.Empty(toggle.order);

        // Two misses: each costs a try, the second loses and starts the cooldown.
        Assert.False(Guess(state, wrong, out int hits));
        Assert.Equal(0, hits);
        Assert.Equal(1, state.TriesRemaining);
        Assert.False(Guess(state, new[] { code[0], code[1], wrong[0] }, out hits));
        Assert.Equal(2, hits);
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

        // The right code, in any order, wins; the prize is the one picked for this round.
        code = state.CorrectOrder.order;
        Assert.True(Guess(state, new[] { code[2], code[0], code[1] }, out hits));
        Assert.Equal(3, hits);
        Assert.True(state.GameWon);
        Assert.Equal(0, state.TriesRemaining);
        Assert.Equal(3f, state.Delay);
        Assert.Same(prizes[state.RewardID], terminal.GetPrize());
    }
}
