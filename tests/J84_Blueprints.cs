using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.TechTree;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J84: a Blueprint used from the inventory (ItemContainer.UseElement) with the tablet open draws a weighted
/// random tech board (BlueprintHolder.GetRandomBlueprint; a board not usable weighs nothing in the draw): the board is
/// added to its category, the blueprint used up and "TechData?tag=BlueprintIDs&lt;n&gt;" saved; with the tablet closed
/// nothing is used.</summary>
public class J84_Blueprints : EngineTest
{
    [Fact]
    public void BlueprintUnlocksATechBoardOnlyWithTheTabletOpen()
    {
        var scene = GameScene.Build();
        GameScene.Crosshair(); // the HUD's GUI controller, with its item inspector
        var touchscreen = scene.Touchscreen;

        // The tablet's tech-board page: one category (Botany) with the button template.
        var tablet = new GameObject("TechBoards");
        tablet.AddComponent<CanvasGroup>().alpha = 1f;
        var controllerGo = new GameObject("Controller");
        controllerGo.transform.SetParent(tablet.transform, false);
        var boards = controllerGo.AddComponent<TechBoardsController>();
        Set(scene.Pipboy, "techBoardsController", boards);
        var category = new GameObject("Botany").AddComponent<TechBoardCategory>();
        category.category = TechTreeEnums.Category.Botany;
        Set(category, "techBoardController", boards);
        Set(category, "techBoards", new List<TechBoard>());
        Set(category, "techBoardsButtons", new List<Button>());
        var template = new GameObject("Board");
        template.SetActive(false);
        template.AddComponent<Button>();
        var button = template.AddComponent<TechBoardButton>();
        Set(button, "titleText", template.AddComponent<TextMeshProUGUI>());
        Set(category, "exampleTechBoard", template);
        Set(category, "techBoardsButtonsParent", category.transform);
        Set(boards, "techBoardCategories", new List<TechBoardCategory> { category });

        TechBoard Board(TechBoard.BoardWeight w)
        {
            var b = ScriptableObject.CreateInstance<TechBoard>();
            Set(b, "boardCategory", TechTreeEnums.Category.Botany);
            Set(b, "weight", w);
            return b;
        }
        var a = Board(TechBoard.BoardWeight.X);
        var b = Board(TechBoard.BoardWeight.VIII);
        var unusable = Board(TechBoard.BoardWeight.VIII); // listed first, never drawn: its weight shifts none of the others'
        var holderGo = new GameObject("Blueprints");
        holderGo.SetActive(false);
        var holder = holderGo.AddComponent<BlueprintHolder>();
        var entryType = typeof(BlueprintHolder).GetNestedType("UsableBlueprint", System.Reflection.BindingFlags.NonPublic);
        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entryType));
        list.Add(Activator.CreateInstance(entryType, unusable, false));
        list.Add(Activator.CreateInstance(entryType, a, true));
        list.Add(Activator.CreateInstance(entryType, b, true));
        Set(holder, "usableBlueprints", list);
        holderGo.SetActive(true);

        var blueprint = scene.AddItem("Blueprint", 50, 5);
        scene.Backpack.TryAddItem(blueprint, 2);
        var slot = scene.Backpack.DragElements[0];

        // Tablet closed: nothing is used.
        scene.Backpack.UseElement(slot);
        Assert.Equal(2, slot.CurrentItem.CurrentInStack);
        Assert.Empty(category.TechBoards);

        touchscreen.opened = true;
        scene.Backpack.UseElement(slot);
        Assert.Equal(1, slot.CurrentItem.CurrentInStack);
        // b outweighs a 31870000 to 1: the draw is b's.
        Assert.Same(b, Assert.Single(category.TechBoards));
        Assert.Equal(2, ES2.Load<int>("TechData?tag=BlueprintIDs2"));

        scene.Backpack.UseElement(slot);
        Assert.False(slot.ItemHolder.HasItem);
        Assert.Equal(2, category.TechBoards.Count);
        Assert.True(ES2.Exists("TechData?tag=BlueprintIDs1"));
    }
}
