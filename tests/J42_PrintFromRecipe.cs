using System.Collections.Generic;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J42: printing from a recipe (RecipeInspectorCustomCanvas.Try_StartCrafting) on a 3D printer: with too few
/// resources in the printer's input slots nothing is queued; with enough, the queue (CraftingQueueCustomDevice) takes
/// the resources, the printer's save holds the queued item, and after the print time the item is in the output slots.
/// A queue of two saved and loaded in a new run keeps each job's resources: the running one cancelled gives back its own.
/// </summary>
public class J42_PrintFromRecipe : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T[] Texts<T>(GameObject parent, string name, int count) where T : Component
    {
        var texts = new T[count];
        for (int i = 0; i < count; i++) texts[i] = Child(parent, name + i).AddComponent<T>();
        return texts;
    }

    /// <summary>The printer, as its building prefab holds it, in a room whose building id is <paramref name="id"/> (0: a new one);
    /// its screen opened.</summary>
    static (GameScene scene, ItemData iron, ItemData bolt, GameObject room, PrinterPanelInventoryDropDown slots, CraftingQueueCustomDevice queue,
        RecipeInspectorCustomCanvas inspector, RecipeSlot recipeSlot) Printer(int id = 0)
    {
        var scene = GameScene.Build();
        GameScene.Crosshair(); // the HUD's GUI controller, with its item inspector
        var iron = scene.AddItem("Iron", 80, 100);
        var bolt = scene.AddItem("Bolt", 81, 10);
        bolt.Recipe = new InventoryRecipe { RequiredItems = new[] { new RequiredItem("Iron", 2) }, Duration = 1f };

        // The printer, as its building prefab holds it: its panel with the resource counters, the input, output and
        // player containers, the recipe inspector with its requirement rows, and the print queue with its templates.
        var room = GameScene.Room("Printer3D");
        var ui = Child(room, "PrinterPanel");
        var printer = ui.AddComponent<Printer3DPanel>();
        Set(printer, "vitals", room.GetComponent<PieceParameters>());
        printer.toPrinterItemSlotCount = 4;
        printer.fromPrinterItemSlotCount = 4;
        printer.resourcesOwn = Texts<TextMeshProUGUI>(ui, "Own", 5);
        printer.resourcesReq = Texts<TextMeshProUGUI>(ui, "Req", 5);
        foreach (var text in printer.resourcesReq) text.text = "0";
        printer.errorPanel = Child(ui, "Error");
        Set(printer, "energyErrorPanelText", Child(ui, "ErrorText").AddComponent<TextMeshProUGUI>());

        var changePanel = ui.AddComponent<ChangePanel>();
        var slots = ui.AddComponent<PrinterPanelInventoryDropDown>();
        Set(slots, "printerPanel", printer);
        Set(slots, "changePanel", changePanel);
        slots.ContainerPlayer = scene.Container(ui, "Player", scene.Backpack.ItemHolders.Count);
        slots.ContainerToPrinter = scene.Container(ui, "ToPrinter", 4);
        slots.ContainerFromPrinter = scene.Container(ui, "FromPrinter", 4);
        printer.printerPanelInventoryDropDown = slots;

        var queueObject = Child(ui, "Queue");
        var queue = queueObject.AddComponent<CraftingQueueCustomDevice>();
        QueueElementCustomDevice Template(string name)
        {
            var go = Child(queueObject, name);
            go.SetActive(false);
            var element = go.AddComponent<QueueElementCustomDevice>();
            Set(element, "m_Icon", Child(go, "Icon").AddComponent<Image>());
            Set(element, "m_ProgressBar", Child(go, "Progress").AddComponent<Image>());
            Set(element, "description", Child(go, "Description").AddComponent<TextMeshProUGUI>());
            Set(element, "amount", Child(go, "Amount").AddComponent<TextMeshProUGUI>());
            Set(element, "printerPanel", printer);
            return element;
        }
        Set(queue, "activeElemTemplate", Template("Active"));
        Set(queue, "m_QueueElementTemplate", Template("Waiting"));
        var grid = Child(queueObject, "Grid");
        Set(queue, "elementsGridLayoutGroup", grid.AddComponent<GridLayoutGroup>());
        Set(queue, "elementsGridLayoutGroupRectTransform", grid.AddComponent<RectTransform>());
        Set(queue, "m_QueueParent", grid.transform); // the RectTransform above replaced its Transform
        Set(queue, "m_Inventory", slots.ContainerToPrinter);        // what it prints from
        Set(queue, "m_FromInventory", slots.ContainerFromPrinter);  // what comes from the printer
        var list = Child(ui, "Recipes");
        list.SetActive(false);
        printer.craftingList = list.AddComponent<CraftingListRecipeAvailable>();
        printer.craftingList.caftingQueue = queue;

        var inspectorObject = Child(ui, "Inspector");
        var inspector = inspectorObject.AddComponent<RecipeInspectorCustomCanvas>();
        Set(printer, "recipeInspector", inspector);
        Set(inspector, "printerPanel", printer);
        Set(inspector, "craftQueue", queue);
        Set(inspector, "craftingQueueCustomDevice", queue);
        Set(inspector, "m_Inventory", slots.ContainerToPrinter);
        Set(inspector, "m_Window", Child(inspectorObject, "Window").AddComponent<Window>());
        var addButton = Child(inspectorObject, "Add");
        addButton.AddComponent<Image>();
        Set(inspector, "addButton", addButton.AddComponent<Button>());
        Set(inspector, "addButtonText", Child(addButton, "Text").AddComponent<TextMeshProUGUI>());
        Set(inspector, "addButtonImage", Child(addButton, "Icon").AddComponent<Image>());
        inspector.desiredAmountTmp = Child(inspectorObject, "Amount").AddComponent<TMP_InputField>();
        Set(inspector, "notEnoughSpaceNotification", Child(inspectorObject, "NotEnoughSpace"));
        Set(inspector, "buttonKeepSelectedStatusRecipeSlot", inspectorObject.AddComponent<ButtonKeepSelectedStatus>());
        var rowParent = Child(Child(Child(Child(inspectorObject, "Requirements"), "Viewport"), "Content"), "Rows");
        var rows = new List<RequiredItemRow>();
        for (int i = 0; i < 2; i++)
        {
            var row = Child(rowParent, "Row" + i).AddComponent<RequiredItemRowShredderPrinter>();
            Set(row, "m_Type", Child(row.gameObject, "Type").AddComponent<Text>());
            Set(row, "m_Total", Child(row.gameObject, "Total").AddComponent<Text>());
            Set(row, "m_Have", Child(row.gameObject, "Have").AddComponent<Text>());
            row.m_icon = Child(row.gameObject, "Icon").AddComponent<Image>();
            row.m_slash = Child(row.gameObject, "Slash");
            rows.Add(row);
        }
        Set(inspector, "m_RequiredItemsTable", rows.ToArray());
        var recipeSlot = Child(list, "BoltRecipe").AddComponent<RecipeSlot>();
        recipeSlot.ShowRecipeForItem(bolt);

        room.GetComponent<UltimateSurvival.Building.BuildingPiece>().ID = id;
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(2);
        changePanel.Enable(true); // the printer's screen opened
        return (scene, iron, bolt, room, slots, queue, inspector, recipeSlot);
    }

    [Fact]
    public void EnoughResourcesArePrintedIntoTheOutput()
    {
        var (scene, iron, bolt, room, slots, queue, inspector, recipeSlot) = Printer();
        slots.ContainerToPrinter.ItemHolders[0].SetItem(new SavableItem(iron, 3));
        inspector.Open(recipeSlot);
        inspector.TryChangeAmount(2); // 4 iron needed, 3 in the printer
        inspector.Try_StartCrafting();
        Assert.Null(queue.m_ActiveElement);
        Assert.Equal(3, slots.ContainerToPrinter.GetItemCount("Iron"));

        inspector.TryChangeAmount(1);
        inspector.Try_StartCrafting();
        Assert.NotNull(queue.m_ActiveElement);
        Assert.Equal(1, slots.ContainerToPrinter.GetItemCount("Iron"));
        scene.DataManager.InvokeOnSaveData();
        var saved = ES2.Load<Printer3DES2_V23>("BuildingSpecificData?tag=PrinterPanel" + room.GetComponent<PieceParameters>().BuildingPiece.ID);
        Assert.Equal(new[] { bolt.Id }, saved.queueIds);
        Assert.Equal(new[] { 2 }, saved.queueElementsData[0].resourcesReq.GetRange(2, 1).ToArray());

        Assert.Equal(0, slots.ContainerFromPrinter.GetItemCount("Bolt"));
        Frames(90); // the print time
        Assert.Equal(1, slots.ContainerFromPrinter.GetItemCount("Bolt"));
        Assert.True(queue.m_ActiveElement == null); // the printed element is gone

        // Two jobs queued (2 and 4 iron) are saved; in a new run the printer loads them, and the running one cancelled
        // gives back its own 2 iron.
        slots.ContainerToPrinter.ItemHolders[1].SetItem(new SavableItem(iron, 6));
        inspector.TryChangeAmount(1);
        inspector.Try_StartCrafting();
        inspector.TryChangeAmount(2);
        inspector.Try_StartCrafting();
        scene.DataManager.InvokeOnSaveData();
        int id = room.GetComponent<PieceParameters>().BuildingPiece.ID;
        EngineHost.Reset();
        typeof(Language).GetProperty(nameof(Language.State)).SetValue(null, Language.InitializationState.NotInitialized);
        (scene, _, _, _, slots, queue, _, _) = Printer(id);
        scene.DataManager.ClickStartButton(); // the loading screen's start button: the saved queue comes back
        Assert.Single(queue.m_Queue);
        int held = slots.ContainerToPrinter.GetItemCount("Iron");
        ((QueueElementCustomDevice)queue.m_ActiveElement).CancelCrafting();
        Assert.Equal(held + 2, slots.ContainerToPrinter.GetItemCount("Iron"));
    }
}
