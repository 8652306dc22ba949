using System.Linq;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>J17: the player drags backpack slots: onto a stack of the same item the stacks merge (what does not fit
/// stays behind), onto another kind the two swap (by the gamepad's moves too), and with the split modifier held half the stack is lifted into
/// an empty slot. A double click on a ration in the backpack eats one; one on a board box opens it in the board panel
/// (a board dragged onto a box goes into it), one on a tool equips it into the hotbar and one there puts it back; the gamepad's double submit eats too.</summary>
public class J17_InventoryStacks : EngineTest
{
    static void Drag(Slot from, Slot to)
    {
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerCurrentRaycast = new RaycastResult { gameObject = to.gameObject } };
        from.OnBeginDrag(data);
        from.OnDrag(data);
        from.OnEndDrag(data);
    }

    static void Click(Slot slot) => slot.OnPointerDown(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerCurrentRaycast = new RaycastResult { gameObject = slot.gameObject } });

    static void Submit(Slot slot) => slot.OnSubmit(new BaseEventData(EventSystem.current));

    static float Durability(Slot slot) => slot.CurrentItem.GetPropertyValue("Durability").Float.Current;

    [Fact]
    public void DraggedSlotsMergeSwapAndSplitAndADoubleClickEats()
    {
        var scene = GameScene.Build();
        GameScene.Crosshair(); // the HUD's GUI controller, with its item inspector
        // The tablet open on its inventory page: the page takes the UI's input, the UI's input map read.
        var page = new GameObject("InventoryPage").AddComponent<ChangePanel>();
        GameScene.Deserialized(page.gameObject);
        page.Enable(true);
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
        // By the gamepad (a move: submit on one slot, then on the other) the two swap too, and back.
        Submit(slots[2]);
        Submit(slots[0]);
        Assert.Equal("Rock", slots[0].CurrentItem.Name);
        Assert.Equal("Bolt", slots[2].CurrentItem.Name);
        Submit(slots[0]);
        Submit(slots[2]);
        Assert.Equal("Bolt", slots[0].CurrentItem.Name);
        Assert.Equal(3, slots[2].CurrentItem.CurrentInStack);

        Rewired.ReInput.players.GetPlayer(0).SetButtonState("UISplitModifier", true);
        Frames(2);
        Drag(slots[1], slots[3]); // half of the 10 lifted
        Assert.Equal(5, slots[3].CurrentItem.CurrentInStack);
        Assert.Equal(5, slots[1].CurrentItem.CurrentInStack);
        Assert.Equal(13, scene.Backpack.GetItemCount("Rock"));
        // Half of 6 fresh tomatoes lifted onto 7 a little less fresh: the fruits combine, the 3 left behind stay.
        var tomato = scene.AddItem("Tomato", 16, 10, GameScene.Float("Durability", 100f), GameScene.Float("DurabilityBeforeWither", 50f),
            new ItemProperty.Value("GHSpecies", ItemProperty.Type.String, "Tomato"), new ItemProperty.Value("UpdateDate", ItemProperty.Type.String, ""));
        slots[9].ItemHolder.SetItem(new SavableItem(tomato, false, 6));
        slots[10].ItemHolder.SetItem(new SavableItem(tomato, false, 7));
        slots[10].CurrentItem.GetPropertyValue("DurabilityBeforeWither").SetValue(ItemProperty.Type.Float, new ItemProperty.Float { Current = 40f, Default = 50f });
        Drag(slots[9], slots[10]);
        Assert.Equal(10, slots[10].CurrentItem.CurrentInStack);
        Assert.Equal(3, slots[9].CurrentItem?.CurrentInStack);

        var ration = scene.AddItem("Ration", 9, 5, GameScene.Float("Hunger Change", 15f), new ItemProperty.Value("Can Consume", ItemProperty.Type.Bool, true));
        var quick = slots[4]; // a backpack slot: the container allows drops (DRAG), and the ration can be split (SPLIT)
        quick.ItemHolder.SetItem(new SavableItem(ration, false, 3));
        scene.Player.Hunger.Set(40f);
        Click(quick);
        Click(quick);
        Assert.Equal(2, quick.CurrentItem.CurrentInStack);
        Assert.Equal(55f, scene.Player.Hunger.Get());

        // The GUI's board box panel, and a box (it can be opened) holding two boards with their durabilities.
        var panel = new GameObject("CircuitBoardsPanel");
        panel.SetActive(false);
        panel.transform.SetParent(scene.Backpack.transform.parent, false); // on the GUI's canvas
        var boards = panel.AddComponent<CircuitBoardsContainerPanel>();
        GameScene.Set(boards, "container", scene.Container(panel, "Boards", 4));
        GameScene.Deserialized(panel);
        panel.SetActive(true);
        GameScene.Set(GUIController.Instance, "circuitBoardsContainerPanel", boards);
        scene.AddItem("Circuit Board", 10, 1, GameScene.Float("Durability", 100f), new ItemProperty.Value("Board", ItemProperty.Type.Bool, true));
        var box = scene.AddItem("Board Box", 11, 1, new ItemProperty.Value("Box", ItemProperty.Type.String, "10:1:40;10:1:75"), new ItemProperty.Value("Can Open", ItemProperty.Type.Bool, true));
        slots[5].ItemHolder.SetItem(new SavableItem(box, false, 1));
        Frames(1);
        Click(slots[5]);
        Click(slots[5]);
        var shown = boards.Container.DragElements;
        Assert.Equal(new[] { 40f, 75f }, shown.Where(s => s.HasItem).Select(Durability));
        Drag(shown[0], slots[6]); // one board taken into the backpack
        boards.Close();
        Assert.Equal(40f, Durability(slots[6]));
        Assert.Equal("10:1:75", slots[5].CurrentItem?.GetPropertyValue("Box").String); // the box stays in its slot
        // Opened again, its last board taken and the box dragged onto that board (they swap) before the panel closes:
        // the box it was taken from no longer holds it.
        Click(slots[5]);
        Click(slots[5]);
        Drag(shown[0], slots[8]);
        Drag(slots[5], slots[8]);
        boards.Close();
        Assert.Equal(75f, Durability(slots[5]));
        Assert.Equal("", slots[8].CurrentItem?.GetPropertyValue("Box").String);

        // A tool: a double click equips it into the hotbar, one there puts it back.
        var drill = scene.AddItem("Drill", 12, 1, GameScene.Float("Durability", 100f));
        slots[7].ItemHolder.SetItem(new SavableItem(drill, false, 1));
        Click(slots[7]);
        Click(slots[7]);
        var hotbarSlot = scene.HotbarContainer.DragElements[0];
        Assert.Equal("Drill", hotbarSlot.CurrentItem?.Name);
        Assert.False(slots[7].HasItem);
        Click(hotbarSlot);
        Click(hotbarSlot);
        Assert.False(hotbarSlot.HasItem);
        Assert.Equal("Drill", slots[7].CurrentItem?.Name);
        Drag(slots[6], slots[8]); // a board dropped onto the emptied box goes into it
        Assert.False(slots[6].HasItem);
        Assert.Equal("10:1:40", slots[8].CurrentItem?.GetPropertyValue("Box").String);

        // The gamepad: after a click on the bolts, the ration selected and its submit pressed twice.
        var pad = new GameObject("TabletInput");
        pad.SetActive(false);
        GameScene.Set(pad.AddComponent<ChangePanelInputHandler>(), "selfMode", true);
        pad.SetActive(true);
        Click(slots[0]);
        EventSystem.current.SetSelectedGameObject(quick.gameObject);
        var player = Rewired.ReInput.players.GetPlayer(0);
        foreach (var pressed in new[] { true, false, true })
        {
            player.SetButtonState("UISubmit", pressed);
            Frames(1);
        }
        Assert.Equal(1, quick.CurrentItem?.CurrentInStack);
        Assert.Equal(70f, scene.Player.Hunger.Get());
    }
    [Fact]
    public void HalfTheKitsSplitOntoTheWornBrokenHelmetRepairItAndTheRestStay()
    {
        var scene = GameScene.Build();
        GameScene.Crosshair();
        var page = new GameObject("InventoryPage").AddComponent<ChangePanel>();
        GameScene.Deserialized(page.gameObject);
        page.Enable(true);
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setTouchscreenInput();
        var helmetProperty = new ItemProperty.Value("Helmet", ItemProperty.Type.Bool, true);
        var broken = scene.AddItem("Broken Space Helmet", 13, 1, helmetProperty, new ItemProperty.Value("Can Repair", ItemProperty.Type.Bool, true));
        scene.AddItem("Basic Space Helmet", 14, 1, helmetProperty);
        var kit = scene.AddItem("HelmetRepairingKit", 15, 5);
        var worn = scene.HelmetSlot.DragElements[0];
        worn.RequiredProperties.List.Add("Helmet"); // the helmet slot takes helmets only: the kit is refused there
        worn.ItemHolder.SetItem(new SavableItem(broken, false, 1));
        var kits = scene.Backpack.DragElements[0];
        kits.ItemHolder.SetItem(new SavableItem(kit, false, 4));

        Rewired.ReInput.players.GetPlayer(0).SetButtonState("UISplitModifier", true);
        Frames(2);
        Drag(kits, worn); // 2 of the 4 kits lifted onto the worn broken helmet: repaired with one kit
        Assert.Equal("Basic Space Helmet", worn.CurrentItem?.Name);
        Assert.Equal(3, scene.Backpack.GetItemCount("HelmetRepairingKit"));
    }
}
