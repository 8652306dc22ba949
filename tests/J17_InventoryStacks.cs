using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>J17: the player drags backpack slots: onto a stack of the same item the stacks merge (what does not fit
/// stays behind), onto another kind the two swap, and with the split modifier held half the stack is lifted into
/// an empty slot. A double click on a ration in the backpack eats one.</summary>
public class J17_InventoryStacks : EngineTest
{
    static void Drag(Slot from, Slot to)
    {
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerCurrentRaycast = new RaycastResult { gameObject = to.gameObject } };
        from.OnBeginDrag(data);
        from.OnDrag(data);
        from.OnEndDrag(data);
    }

    [Fact]
    public void DraggedSlotsMergeSwapAndSplitAndADoubleClickEats()
    {
        var scene = GameScene.Build();
        // The tablet open on its inventory page: the page takes the UI's input, the UI's input map read.
        new GameObject("InventoryPage").AddComponent<ChangePanel>().Enable(true);
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setTouchscreenInput();
        var rock = scene.AddItem("Rock", 7, 10);
        var bolt = scene.AddItem("Bolt", 8, 5);
        var slots = scene.Backpack.DragElements;
        slots[0].ItemHolder.SetItem(new SavableItem(rock, false, 6));
        slots[1].ItemHolder.SetItem(new SavableItem(rock, false, 7));
        slots[2].ItemHolder.SetItem(new SavableItem(bolt, false, 3));

        Drag(slots[0], slots[1]); // 7 + 6: the stack fills to 10, 3 stay behind
        Assert.Equal(10, slots[1].CurrentItem.CurrentInStack);
        Assert.Equal(3, slots[0].CurrentItem.CurrentInStack);

        Drag(slots[2], slots[0]); // bolts onto rocks: swapped
        Assert.Equal("Bolt", slots[0].CurrentItem.Name);
        Assert.Equal(3, slots[2].CurrentItem.CurrentInStack);
        Assert.Equal("Rock", slots[2].CurrentItem.Name);

        Rewired.ReInput.players.GetPlayer(0).SetButtonState("UISplitModifier", true);
        Frames(2);
        Drag(slots[1], slots[3]); // half of the 10 lifted
        Assert.Equal(5, slots[3].CurrentItem.CurrentInStack);
        Assert.Equal(5, slots[1].CurrentItem.CurrentInStack);
        Assert.Equal(13, scene.Backpack.GetItemCount("Rock"));

        var ration = scene.AddItem("Ration", 9, 5, GameScene.Float("Hunger Change", 15f), new ItemProperty.Value("Can Consume", ItemProperty.Type.Bool, true));
        GameScene.Crosshair(); // the HUD's GUI controller
        var quick = slots[4]; // a backpack slot: the container allows drops (DRAG), and the ration can be split (SPLIT)
        quick.ItemHolder.SetItem(new SavableItem(ration, false, 3));
        scene.Player.Hunger.Set(40f);
        var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerCurrentRaycast = new RaycastResult { gameObject = quick.gameObject } };
        quick.OnPointerDown(click);
        quick.OnPointerDown(click);
        Assert.Equal(2, quick.CurrentItem.CurrentInStack);
        Assert.Equal(55f, scene.Player.Hunger.Get());
    }
}
