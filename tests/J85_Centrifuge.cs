using System.Linq;
using System.Collections.Generic;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.ElecSubsSystem.Centrifuge;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J85: the centrifuge (Centrifuge.OnProduceButtonAtSlot) in a built room: a slot holding less than the pipe
/// recipe's rock stays locked; a full slot unlocks, producing there uses its rock and locks it, and the pipe's progress
/// runs on the minute ticks only while the room gets power (a generator cabled to it); the finished pipe is in the
/// output, the print reported, and "GameData?tag=Centrifuge&lt;ID&gt;" holds the production in progress, which the
/// loaded game's panel shows.</summary>
public class J85_Centrifuge : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A container's save, under its own key.</summary>
    static ContainerData Data(ItemContainer container, string id)
    {
        var data = container.gameObject.AddComponent<ContainerData>();
        data._cointainer = container;
        data.useDefaultId = false;
        data.id = id;
        return data;
    }

    /// <summary>The centrifuge room, built, in <paramref name="scene"/>.</summary>
    static Centrifuge Make(GameScene scene, out ItemData rock, out ItemData pipe, int id = 0)
    {
        rock = scene.AddItem("Rock", 90, 10);
        pipe = scene.AddItem("RockRod", 91, 5);
        pipe.Recipe = new InventoryRecipe { RequiredItems = new[] { new RequiredItem("Rock", 4) }, Duration = 2f };

        // The centrifuge room as its prefab holds it: the room draws 6 kW an hour, its panel, containers and board.
        var room = GameScene.Room("Centrifuge");
        room.GetComponent<UltimateSurvival.Building.BuildingPiece>().ID = id;
        var power = room.GetComponent<SinglePowerDevice>();
        power.isConsume = true;
        power.valuePerHour = 6f;
        var ui = Child(room, "Panel");
        var centrifuge = ui.AddComponent<Centrifuge>();
        Set(centrifuge, "audioSource", ui.AddComponent<AudioSource>());
        Set(centrifuge, "itemDatabase", scene.Database);
        Set(centrifuge, "pipeItemId", 91);
        Set(centrifuge, "containerPlayer", scene.Container(ui, "Player", scene.Backpack.ItemHolders.Count));
        var input = scene.Container(ui, "Input", 4);
        var output = scene.Container(ui, "Pipes", 1);
        Set(centrifuge, "containerCentrifuge", input);
        Set(centrifuge, "containerPipes", output);
        centrifuge.containerCentrifugeData = Data(input, "CentrifugeInput");
        centrifuge.containerPipesData = Data(output, "CentrifugePipes");
        Set(centrifuge, "singlePowerDevice", power);
        Set(centrifuge, "notEnoughPowerPanel", Child(ui, "NotEnoughPower"));
        Set(centrifuge, "notEnoughPowerText", Child(ui, "NotEnoughPowerText").AddComponent<TextMeshProUGUI>());
        Set(centrifuge, "pieceVitals", room.GetComponent<PieceParameters>());
        Set(centrifuge, "buildStep", room.GetComponent<BuildStepByStep>());
        var board = Child(room, "Board").AddComponent<BoardController>();
        Set(board, "boardProp", Child(board.gameObject, "BoardProp"));
        board.isInstalled = true;
        Set(centrifuge, "boardController", board);
        GameScene.Deserialized(room);
        var values = Get<object>(centrifuge, "centrifugePanelValues");
        var buttons = new List<Button>();
        for (int i = 0; i < 4; i++)
        {
            var slot = Child(ui, "Slot" + i);
            Get<List<TextMeshProUGUI>>(values, "givenValuesTexts").Add(Child(Child(slot, "Counts"), "Given").AddComponent<TextMeshProUGUI>());
            Get<List<TextMeshProUGUI>>(values, "requiredValuesTexts").Add(slot.transform.Find("Counts").gameObject.AddComponent<TextMeshProUGUI>());
            Get<List<Image>>(values, "progressBars").Add(Child(slot, "Bar").AddComponent<Image>());
            Get<List<TextMeshProUGUI>>(values, "progressPercentagesTexts").Add(Child(slot, "Percent").AddComponent<TextMeshProUGUI>());
            var button = Child(slot, "Produce").AddComponent<Button>();
            button.targetGraphic = button.gameObject.AddComponent<Image>();
            buttons.Add(button);
            Get<List<Image>>(values, "buttonImages").Add(Child(slot, "ButtonIcon").AddComponent<Image>());
            Get<List<Image>>(values, "unfinishedRodsImages").Add(Child(slot, "Rod").AddComponent<Image>());
        }
        Get<List<Button>>(values, "produceButtons").AddRange(buttons);
        room.SetActive(true);
        Frames(1);
        room.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(2);
        return centrifuge;
    }

    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    [Fact]
    public void PowerTurnsAFullSlotOfRockIntoAPipe()
    {
        var scene = GameScene.NewFreePlay(false);
        scene.DataManager.ClickStartButton(); // the loading screen's start button
        int logged = Log.Count;
        var centrifuge = Make(scene, out var rock, out var pipe);
        var values = Get<object>(centrifuge, "centrifugePanelValues");
        var buttons = Get<List<Button>>(values, "produceButtons");
        var input = Get<ItemContainer>(centrifuge, "containerCentrifuge");
        var output = Get<ItemContainer>(centrifuge, "containerPipes");
        var power = Get<SinglePowerDevice>(centrifuge, "singlePowerDevice");
        var printed = new List<string>();
        scene.GameEvents.OnPrint += (name, count) => printed.Add(name);

        input.ItemHolders[1].SetItem(new SavableItem(rock, 3)); // too little rock: locked
        Assert.False(buttons[1].interactable);
        input.ItemHolders[0].SetItem(new SavableItem(rock, 4));
        Assert.True(buttons[0].interactable);

        centrifuge.OnProduceButtonAtSlot(0);
        Assert.False(input.ItemHolders[0].HasItem);
        Assert.False(buttons[0].interactable);
        var percent = Get<List<TextMeshProUGUI>>(values, "progressPercentagesTexts")[0];
        MainTimeControler.MinuteUpdate(1, 8); // no power: no progress
        Assert.Equal("0%", percent.text);

        GameScene.Cable(GameScene.Generator(12f), power);
        MainTimeControler.MinuteUpdate(2, 8);
        Assert.Equal("50%", percent.text);
        scene.DataManager.InvokeOnSaveData();
        var saved = ES2.Load<CentrifugeES2>("GameData?tag=Centrifuge" + power.GetComponent<PieceParameters>().BuildingPiece.ID);
        Assert.True(saved.isProducing);
        Assert.Equal(new[] { 0 }, saved.slotsProducing);
        Assert.Equal(0.5f, saved.progresses[0]);

        MainTimeControler.MinuteUpdate(3, 8);
        Assert.Equal(1, output.GetItemCount("RockRod"));
        Assert.Equal(new[] { "RockRod" }, printed);
        Assert.False(input.DragElements[0].BlockSlot); // the slot takes rock again

        // Two slots started together with room for one more pipe: one finishes, the other waits for room.
        output.ItemHolders[0].SetItem(new SavableItem(pipe, 4));
        input.ItemHolders[0].SetItem(new SavableItem(rock, 4));
        input.ItemHolders[1].SetItem(new SavableItem(rock, 4));
        centrifuge.OnProduceButtonAtSlot(0);
        centrifuge.OnProduceButtonAtSlot(1);
        MainTimeControler.MinuteUpdate(4, 8);
        MainTimeControler.MinuteUpdate(5, 8);
        Assert.Equal(2, printed.Count);
        Assert.Equal(5, output.GetItemCount("RockRod"));
        output.ItemHolders[0].SetItem(null);
        MainTimeControler.MinuteUpdate(6, 8);
        Assert.Equal(3, printed.Count);
        Assert.Equal(1, output.GetItemCount("RockRod"));
        Assert.DoesNotContain(Log.Skip(logged), l => l.StartsWith("[Exception]")); // the containers in their grids, the building holder's NPC controller: nothing threw

        // The third slot half done when the game is saved: the loaded centrifuge (made by the building load with its
        // saved ID, before the centrifuges read their records) shows that slot's progress.
        input.ItemHolders[2].SetItem(new SavableItem(rock, 4));
        centrifuge.OnProduceButtonAtSlot(2);
        MainTimeControler.MinuteUpdate(7, 8);
        int id = power.GetComponent<PieceParameters>().BuildingPiece.ID;
        DataManager.OnDataManagerEvent made = null;
        scene.SaveAndLoad(more: s => DataManager.OnLoadDataAfterBuildings += made = () =>
        {
            DataManager.OnLoadDataAfterBuildings -= made;
            centrifuge = Make(s, out _, out _, id);
        });
        values = Get<object>(centrifuge, "centrifugePanelValues");
        Assert.Equal(0.5f, Get<List<Image>>(values, "progressBars")[2].fillAmount);
        Assert.Equal("50%", Get<List<TextMeshProUGUI>>(values, "progressPercentagesTexts")[2].text);
    }
}
