using Evlemex.OccupyMars.CircuitBoardController;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J28: a machine's installed circuit board taken out (BoardController.OnInteract) goes into the backpack as a
/// board item at its full durability and the board model is hidden. A second interact installs the best board of the
/// backpack and the hotbar. The game saved and loaded, the new scene's machine at the same place gets its state back.</summary>
public class J28_CircuitBoard : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    [Fact]
    public void InstalledBoardIsHandedBackSavedAndLoaded()
    {
        var scene = GameScene.NewFreePlay(false, _ => Machine());
        var kind = scene.AddItem("BoardAntB", 20, 1, GameScene.Float("Durability", 64f));
        var board = Object.FindObjectOfType<BoardController>();

        board.OnInteract(scene.Player);
        Assert.False(board.isInstalled);
        Assert.False(board.BoardProp.activeSelf);
        var item = scene.Backpack.GetItem("BoardAntB");
        Assert.Equal(64f, item.GetPropertyValue("Durability").Float.Current);

        // Installing takes the best board of backpack and hotbar: the hotbar's 60 over the backpack's 32.
        item.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(64f) { Current = 32f });
        var best = new SavableItem(kind);
        best.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(64f) { Current = 60f });
        scene.HotbarContainer.ItemHolders[3].SetItem(best);
        board.OnInteract(scene.Player);
        Assert.True(board.isInstalled);
        Assert.True(board.BoardProp.activeSelf);
        Assert.Equal(0, scene.HotbarContainer.GetItemCount("BoardAntB"));
        Assert.Same(item, scene.Backpack.GetItem("BoardAntB"));
        board.OnInteract(scene.Player); // and out again: the 60 board comes back
        Assert.False(board.isInstalled);
        Assert.Contains(scene.Backpack.GetItems("BoardAntB"), i => i.GetPropertyValue("Durability").Float.Current == 60f);

        scene.SaveAndLoad(); // the new scene's machine is made with its board in
        var loaded = Object.FindObjectOfType<BoardController>();
        Assert.False(loaded.isInstalled);
        Assert.False(loaded.BoardProp.activeSelf);
    }

    /// <summary>A machine with its board in, at a fixed place, as the scene holds it.</summary>
    static BoardController Machine()
    {
        var go = new GameObject("Antenna");
        go.SetActive(false);
        go.transform.position = new Vector3(5f, 0f, 7f);
        var board = go.AddComponent<BoardController>();
        var prop = new GameObject("Board");
        prop.transform.SetParent(go.transform);
        Set(board, "boardProp", prop);
        board.isInstalled = true;
        go.SetActive(true);
        return board;
    }
}
