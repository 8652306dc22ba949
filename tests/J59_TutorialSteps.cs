using System.Collections.Generic;
using Evlemex.OccupyMars.UI.Tips;
using Rewired;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using Xunit;

/// <summary>J59: a tutorial room's NewTutorialController.Init on the gameplay scene, with a press-button step and an
/// information step (assets). The first step's mission shows in the tips panel; a key the step does not ask for leaves
/// it, Cancel finishes it and the pickup step's mission shows; it waits while fewer Steel are held than it asks for
/// (more than 3), in the backpack or with the stack dragged onto the hotbar's second slot, and once a fourth is held a step
/// asking for Steel in any hotbar slot (the first one empty) finishes at once and the information step's mission shows; when its time is up the tutorial ends: the
/// controller stops and onTutorialEnd is raised once. A pick up and throw step ends when its pickup, carried, is let go.</summary>
public class J59_TutorialSteps : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The HUD's tips panel (the quest display is the scene's); its text.</summary>
    static TextMeshProUGUI TipsHud(out GameObject hud)
    {
        hud = new GameObject("TutorialHUD");
        hud.AddComponent<UltimateSurvival.GUISystem.GUIController>().spownParent = Child(hud, "Indicators").transform;
        var tips = Child(hud, "Tips").AddComponent<TipsController>();
        var tipPanel = Child(tips.gameObject, "TipPanel");
        tipPanel.AddComponent<RectTransform>();
        tipPanel.SetActive(false);
        Set(tips, "tipPanel", tipPanel.transform);
        var tipText = Child(tipPanel, "Text").AddComponent<TextMeshProUGUI>();
        Set(tips, "tipText", tipText);
        tips.tipIcon = Child(tipPanel, "Icon").AddComponent<LeTai.Asset.TranslucentImage.TranslucentImage>();
        Set(tips, "tipsData", ScriptableObject.CreateInstance<TipsData>());
        var waiting = Child(tipPanel, "Waiting");
        Child(waiting, "Icon").AddComponent<LeTai.Asset.TranslucentImage.TranslucentImage>();
        Set(tips, "waitingTipsContent", waiting.transform);
        return tipText;
    }

    [Fact]
    public void StepsFollowTheirConditionsToTheEnd()
    {
        GameScene.Words((nameof(KeyTranslation.SaveGame), "Save the game"), (nameof(KeyTranslation.PlayerStats), "Your vitals"), (nameof(KeyTranslation.PickUp), "Pick up Steel")); // the project's string table, with the two steps' missions
        var scene = GameScene.Build();
        var steel = scene.AddItem("Steel", 10, 50);
        Assert.True(scene.Backpack.TryAddItem(steel, 1, out _));
        var tipText = TipsHud(out var hud);

        // The room: a press-button step, a step to pick up more than 3 Steel, then an information step of 0.5 s.
        var press = ScriptableObject.CreateInstance<PressButtonStep>();
        Set(press, "missionMessage", KeyTranslation.SaveGame);
        var pickup = ScriptableObject.CreateInstance<PickupItemStep>();
        Set(pickup, "missionMessage", KeyTranslation.PickUp);
        Set(pickup, "itemName", "Steel");
        Set(pickup, "amountToPick", 3);
        var inHotbar = ScriptableObject.CreateInstance<PickupItemOptionalStep>(); // Steel in any one hotbar slot
        Set(inHotbar, "itemName", "Steel");
        Set(inHotbar, "useAnySlot", true);
        Set(inHotbar, "itemsInSlots", 1);
        var info = ScriptableObject.CreateInstance<InformationStep>();
        Set(info, "missionMessage", KeyTranslation.PlayerStats);
        Set(info, "delay", 0.5f);
        var room = new GameObject("Room");
        room.SetActive(false);
        var tutorial = room.AddComponent<NewTutorialController>();
        Set(tutorial, "tutorialSteps", new List<TutorialBaseStep> { press, pickup, inHotbar, info });
        Set(tutorial, "tutorialObjects", new List<GameObject> { null, null, Child(room, "Hotbar"), null });
        GameScene.Deserialized(hud);
        GameScene.Deserialized(room);
        int ended = 0;
        tutorial.onTutorialEnd.AddListener(() => ended++);
        room.SetActive(true);
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setPlayerMovementInput(); // the player is walking
        Frames(1);

        tutorial.Init();
        Frames(15);   // the tip fades out and shows the step's mission
        Assert.Equal("Save the game", tipText.text);
        Assert.IsType<PressButtonStep>(tutorial.currentStep);

        var player = ReInput.players.GetPlayer(0);
        player.SetButtonState("Jump", true);
        Frames(2);
        Assert.IsType<PressButtonStep>(tutorial.currentStep);
        Assert.Equal("Save the game", tipText.text);

        player.SetButtonState("Cancel", true);
        Frames(15);   // 1 Steel held
        Assert.IsType<PickupItemStep>(tutorial.currentStep);
        Assert.Equal("Pick up Steel", tipText.text);

        Assert.True(scene.Backpack.TryAddItem(steel, 2, out _));
        Frames(15);   // 3 held in the backpack
        Assert.IsType<PickupItemStep>(tutorial.currentStep);
        var page = new GameObject("InventoryPage").AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanel>(); // the tablet open
        GameScene.Deserialized(page.gameObject);                                                               // on its inventory page
        page.Enable(true);
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerCurrentRaycast = new RaycastResult { gameObject = scene.HotbarContainer.DragElements[1].gameObject } };
        scene.Backpack.DragElements[0].OnBeginDrag(data); // the stack dragged onto the hotbar's second slot
        scene.Backpack.DragElements[0].OnDrag(data);
        scene.Backpack.DragElements[0].OnEndDrag(data);
        Frames(15);
        Assert.Equal(3, scene.HotbarContainer.GetItemCount("Steel"));
        Assert.IsType<PickupItemStep>(tutorial.currentStep);

        Assert.True(scene.Backpack.TryAddItem(steel, 1, out _));
        Frames(15);
        Assert.IsType<InformationStep>(tutorial.currentStep);
        Assert.Equal("Your vitals", tipText.text);
        Assert.Equal(0, ended);

        for (int i = 0; i < 60 && tutorial.enabled; i++) Frames(1);
        Assert.False(tutorial.enabled);
        Frames(5);
        Assert.Equal(1, ended);
    }

    /// <summary>The basic building room's pick up and throw step, on J18's free play scene: the steel lying there taken
    /// up (the step waits) and let go by Cancel ends the step and so the tutorial, its helper pointing at the steel.</summary>
    [Fact]
    public void ThrowStepEndsWhenTheCarriedPickupIsLetGo()
    {
        var scene = J18_PickupSaved.Start(J18_PickupSaved.Carried, out _);
        var steel = GameObject.Find("Steel");
        TipsHud(out var hud);
        J92_Explosives.Markers(scene, UltimateSurvival.GUISystem.GUIController.Instance); // the step marks the steel
        GameScene.Deserialized(hud);
        var helper = new GameObject("WaterRefHelper").AddComponent<ReferenceObjHelper>();
        var room = new GameObject("Room");
        room.SetActive(false);
        var tutorial = room.AddComponent<NewTutorialController>();
        Set(tutorial, "tutorialSteps", new List<TutorialBaseStep> { ScriptableObject.CreateInstance<PickUpAndThrowStep>() });
        Set(tutorial, "tutorialObjects", new List<GameObject> { steel });
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        tutorial.Init();
        J18_PickupSaved.TakeUp(scene.Body.GetComponent<Animator>());
        Assert.IsType<PickUpAndThrowStep>(tutorial.currentStep);
        Assert.True(tutorial.enabled);

        var player = ReInput.players.GetPlayer(0);
        player.SetButtonState("Cancel", true);
        Frames(2);
        player.SetButtonState("Cancel", false);
        Frames(5);
        Assert.Null(steel.transform.parent); // dropped
        Assert.False(tutorial.enabled);
        Assert.Same(steel, helper.TargetObj);
    }

    /// <summary>The growing plants room's step asking for seeds, its tutorial object the room's helper with the greenhouse:
    /// it starts (the greenhouse's seed machine marked) and waits; once the machine has made seeds from a pack, the tutorial ends.</summary>
    [Fact]
    public void SeedsStepEndsWhenTheSeedMachineMakesSeeds()
    {
        var scene = GameScene.Build();
        J48_Plants.Tomato(scene);
        var pack = scene.AddItem("TomatoPack", 63, 20, GameScene.Float("Durability", 100f), GameScene.Float("GHSpeedBonus", 0f),
            GameScene.Float("GHSeedsBonus", 0f), new ItemProperty.Value("GHSeedCount", ItemProperty.Type.Int, new ItemProperty.Int(10)), new ItemProperty.Value("GHSeedName", ItemProperty.Type.String, "TomatoSeeds"));
        TipsHud(out var hud);
        J92_Explosives.Markers(scene, UltimateSurvival.GUISystem.GUIController.Instance); // the step marks the seed machine
        GameScene.Deserialized(hud);
        var machine = J49_HarvestAndProcess.Device<Evlemex.OccupyMars.PlantSystem.SeedMachine>(scene, "SeedMachine", 2, "ContainerCombine");
        foreach (var shelf in new[] { machine.leftCreatedItem, machine.centerCreatedItem, machine.rightCreatedItem }) // empty, as the prefab's serialized stacks
            shelf.ItemToAdd = (SavableItem)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SavableItem));
        var greenHouseGo = new GameObject("GreenHouse");
        greenHouseGo.SetActive(false);
        var greenHouse = greenHouseGo.AddComponent<Evlemex.OccupyMars.PlantSystem.GreenHouse>();
        greenHouse.coverPlateAnimator = greenHouseGo.AddComponent<Animator>();
        greenHouse.seedMachine = machine;
        greenHouseGo.SetActive(true);
        var helper = new GameObject("PlantsHelper").AddComponent<TutorialPlantsReferenceHelper>();
        Set(helper, "greenHouse", greenHouse);
        var room = new GameObject("Room");
        room.SetActive(false);
        var tutorial = room.AddComponent<NewTutorialController>();
        Set(tutorial, "tutorialSteps", new List<TutorialBaseStep> { ScriptableObject.CreateInstance<PlantToSeedsStep>() });
        Set(tutorial, "tutorialObjects", new List<GameObject> { helper.gameObject });
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);

        tutorial.Init();
        Frames(5);
        Assert.IsType<PlantToSeedsStep>(tutorial.currentStep);
        Assert.True(tutorial.enabled);
        Assert.Same(machine.gameObject, tutorial.currentStep.tutorialObject);

        machine.ContainerCombine.ItemHolders[0].SetItem(new SavableItem(pack, 3));
        machine.startCombine();
        Frames(5);
        Assert.False(tutorial.enabled);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }
}
