using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using WBench;
using Xunit;
using static UltimateSurvival.ItemProperty;

/// <summary>
/// J45: board repair on the workbench. WorkbenchEnable.OnInteract enters the bench; a worn board put in the repair slot
/// (CheckItemToRepair) is laid out with a broken part; the hot-air stage on the part's mount spot with the soldering
/// iron warns, with the hot air the spot minigame repairs the part and the board (OnBoardRepaired).
/// </summary>
public class J45_WorkbenchBoardRepair : EngineTest
{
    static GameObject Child(GameObject parent, string name) => WorkbenchPrefab.Child(parent, name);

    [Fact]
    public void BoardPartIsRepairedWithTheRightTool()
    {
        var scene = GameScene.Build();
        var boardItem = scene.AddItem("BoardTest", 95, 1, GameScene.Float("Durability", 0f), new Value("UseOnWorkbench", Type.Bool, true));
        Assert.True(scene.Backpack.TryAddItem("BoardTest"));
        BaseVariant variant = null;
        var spots = new List<MountSpotWorkbench>();
        ToolInteractableWorkbench hotAir = null, solder = null;
        var table = WorkbenchPrefab.Build(scene, t =>
        {
            var board = Child(t.gameObject, "BoardTest");
            board.SetActive(false);
            variant = board.AddComponent<BaseVariant>();
            board.AddComponent<RotationWorkbench>();
            GameScene.Parts(variant, "pathMask");
            for (int i = 0; i < 7; i++)
            {
                var part = Child(board, "Part" + i);
                part.AddComponent<MeshRenderer>();
                part.AddComponent<ItemInteractableWorkbench>();
                var vp = part.AddComponent<VariantPart>();
                vp.repairProfile = new RepairProcedure { repairOrder = new List<WorkbenchEnums.ToolType> { WorkbenchEnums.ToolType.HotAir } };
                var spot = Child(Child(part, "Spots"), "Spot");
                spot.transform.parent.gameObject.AddComponent<SpotControllerWorkbench>();
                spot.AddComponent<BoxCollider>();
                spot.AddComponent<MeshRenderer>();
                spots.Add(spot.AddComponent<MountSpotWorkbench>());
                Child(part, "Shadow").AddComponent<VariantShadow>();
            }
            t.availableVariants = new List<BaseVariant> { variant };
            t.variantsNames = new List<string> { "BoardTest" };
            ToolInteractableWorkbench Tool<T>(string name, WorkbenchEnums.ToolType type) where T : BaseTool
            {
                var tool = Child(Child(t.gameObject, name + "Holder"), name);
                GameScene.Set(tool.AddComponent<T>(), "typeOfTool", type);
                var grab = tool.AddComponent<ToolInteractableWorkbench>();
                grab.canGrab = true;
                return grab;
            }
            hotAir = Tool<HotairWorkbench>("HotAir", WorkbenchEnums.ToolType.HotAir);
            solder = Tool<SolderingWorkbench>("Soldering", WorkbenchEnums.ToolType.Soldering);
            GameScene.Parts(t, "spotMinigame", "handTool");
            GameScene.Parts(t.spotMinigame, "targetRing", "movingRing", "BoardBrokenText", "minigameObject");
            GameScene.Set(t.spotMinigame, "table", t);
            Get<GameObject>(t.spotMinigame, "minigameObject").SetActive(false); // hidden until a spot is worked
            GameScene.Set(t.spotMinigame, "textToShow", new List<GameObject> { Child(t.spotMinigame.gameObject, "Good") });
            GameScene.Set(t.spotMinigame, "textToShowFail", new List<GameObject> { Child(t.spotMinigame.gameObject, "Bad") });
        });
        var pause = new GameObject("PauseMenu");
        GameScene.Parts(pause.AddComponent<PauseMenuManager>(), "loadGamePausePanel", "saveGamePausePanel", "options");
        var piece = new GameObject("WorkbenchPiece");
        piece.SetActive(false);
        var enable = piece.AddComponent<WorkbenchEnable>();
        GameScene.Set(enable, "workbenchController", table);
        GameScene.Set(enable, "buildingPiece", piece.AddComponent<UltimateSurvival.Building.BuildingPiece>());
        GameScene.Set(enable, "activationCollider", piece.AddComponent<BoxCollider>());
        GameScene.Set(enable, "tutorial", table.gameObject.AddComponent<WorkbenchTutorialController>());
        enable.cableCollider = WorkbenchPrefab.Child(piece, "CableCollider");
        enable.forceCompletion = true;
        enable.simple = false;
        GameScene.Deserialized(piece);
        piece.SetActive(true);
        scene.Player.GetComponent<RaycastManagerFromObj>().m_WorldCamera.tag = "MainCamera"; // the player's view
        // The player's look ray and the crosshair prompt (as J71 makes them).
        scene.Player.gameObject.AddComponent<RaycastManager>().enabled = false;
        var prompt = new UltimateSurvival.GUISystem.MessageForPlayer();
        GameScene.Set(prompt, "m_Root", new GameObject("Prompt").AddComponent<UnityEngine.UI.Image>());
        GameScene.Set(prompt, "m_Text", new GameObject("PromptText").AddComponent<UnityEngine.UI.Text>());
        new GameObject("GUI").AddComponent<UltimateSurvival.GUISystem.GUIController>().gameObject.AddComponent<CrosshairManager>().listOfMessages.Add(prompt);
        Frames(2);

        enable.OnInteract(scene.Player);
        Assert.True(GameControllerSecond.isInWorkingStation);

        // The worn board in the bench's slot: laid out with one broken part, taken from the backpack.
        UnityEngine.Random.InitState(1);
        table.slotController.repairSlot.ItemHolder.SetItem(scene.Backpack.ItemHolders.Find(h => h.HasItem && h.CurrentItem.Name == "BoardTest").CurrentItem);
        table.slotController.CheckItemToRepair();
        Frames(20);
        Assert.Equal(0, scene.Backpack.GetItemCount("BoardTest"));
        var broken = Assert.Single(variant.brokenParts);
        var spot = broken.GetComponentInChildren<MountSpotWorkbench>();
        var receiver = table.interactionReceiver;
        receiver.OnInteraction(solder);
        receiver.OnInteraction(spot);
        Assert.True(table.workbenchNotification.gameObject.activeSelf);
        Assert.Equal(Color.red, Get<TMPro.TextMeshProUGUI>(table.workbenchNotification, "notificationText").color); // a warning
        Assert.False(table.spotMinigame.IsActive());

        // With the hot air the spot's minigame starts; releasing the ring inside its window repairs the part and the board.
        var repaired = new List<string>();
        GameEvents.Instance.OnBoardRepaired += repaired.Add;
        receiver.OnInteraction(hotAir);
        receiver.OnInteraction(spot);
        Assert.True(table.spotMinigame.IsActive());
        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState("Interact", true);
        Frames(27);
        input.SetButtonState("Interact", false);
        Frames(5);
        Assert.Empty(variant.brokenParts);
        Assert.Equal(new[] { "BoardTest" }, repaired);
    }
}
