using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using WBench;
using Xunit;
using static UltimateSurvival.ItemProperty;
using Evlemex.OccupyMars.TechTree;
using Tool = WBench.WorkbenchEnums.ToolType;

/// <summary>
/// J45: board repair on the workbench. WorkbenchEnable.OnInteract enters the bench; a worn board put in the repair slot
/// (CheckItemToRepair) is laid out with a broken part; the soldering iron on the part's hot-air spot warns, with the hot
/// air the spot minigame repairs the part and the board (OnBoardRepaired); three missed rings fail a board; a repaired
/// tablet raises OnTabletRepaired and completes its technology task.
/// </summary>
public class J45_WorkbenchBoardRepair : EngineTest
{
    static GameObject Child(GameObject parent, string name) => WorkbenchPrefab.Child(parent, name);

    [Fact]
    public void BoardPartIsRepairedWithTheRightTool()
    {
        var scene = GameScene.Build(mode: GameMode.FreePlay); // the statistics the tablet task reads record there
        string[] boards = { "BoardTest", "BoardWorn", "BlueprintTablet" };
        foreach (var name in boards)
        {
            scene.AddItem(name, 95 + System.Array.IndexOf(boards, name), 1, GameScene.Float("Durability", 0f), new Value("UseOnWorkbench", Type.Bool, true));
            Assert.True(scene.Backpack.TryAddItem(name));
        }
        var tree = new TechTreeScreen(scene);
        var tabletTask = ScriptableObject.CreateInstance<TreeBlueprintRepairReciple>();
        tabletTask.taskRequirement = 1f;
        var basics = tree.Add("Basics", TechTreeEnums.Category.Electricity, 0);
        var tablets = tree.Add("Tablets", TechTreeEnums.Category.Electricity, 1, new List<TreeBaseReceipe> { tabletTask }, false, basics);
        tree.AddStarters(TechTreeEnums.Category.Botany, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
        int knowledge = Freeplay.Data.FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE;
        Freeplay.Data.FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = 2; // the free play menu's "first technologies only"
        try { tree.Start(); } finally { Freeplay.Data.FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = knowledge; }
        var variants = new List<BaseVariant>();
        ToolInteractableWorkbench hotAir = null, solder = null;
        var table = WorkbenchPrefab.Build(scene, t =>
        {
            foreach (var name in boards)
            {
                var board = Child(t.gameObject, name);
                board.SetActive(false);
                var variant = board.AddComponent<BaseVariant>();
                board.AddComponent<RotationWorkbench>();
                GameScene.Parts(variant, "pathMask", "RepairedTabletPosition", "BluePrintCanvas");
                if (name.StartsWith("Blueprint")) GameScene.Set(variant, "typeOfItem", WorkbenchEnums.ItemType.Blueprint);
                for (int i = 0; i < 7; i++) // seven parts: one breaks on a worn board
                {
                    var part = Child(board, "Part" + i);
                    part.AddComponent<MeshRenderer>();
                    part.AddComponent<ItemInteractableWorkbench>();
                    part.AddComponent<VariantPart>().repairProfile = new RepairProcedure { repairOrder = new List<Tool> { Tool.HotAir } };
                    var spot = Child(Child(part, "Spots"), "Spot");
                    spot.transform.parent.gameObject.AddComponent<SpotControllerWorkbench>();
                    spot.AddComponent<BoxCollider>();
                    spot.AddComponent<MeshRenderer>();
                    spot.AddComponent<MountSpotWorkbench>();
                    Child(part, "Shadow").AddComponent<VariantShadow>();
                }
                variants.Add(variant);
            }
            t.availableVariants = variants;
            t.variantsNames = new List<string>(boards);
            ToolInteractableWorkbench Grab<T>(string name, Tool type) where T : BaseTool
            {
                var tool = Child(Child(t.gameObject, name + "Holder"), name);
                GameScene.Set(tool.AddComponent<T>(), "typeOfTool", type);
                var grab = tool.AddComponent<ToolInteractableWorkbench>();
                grab.canGrab = true;
                return grab;
            }
            hotAir = Grab<HotairWorkbench>("HotAir", Tool.HotAir);
            solder = Grab<SolderingWorkbench>("Soldering", Tool.Soldering);
            GameScene.Parts(t, "spotMinigame", "handTool");
            GameScene.Parts(t.spotMinigame, "targetRing", "movingRing", "BoardBrokenText", "minigameObject");
            GameScene.Set(t.spotMinigame, "table", t);
            Get<GameObject>(t.spotMinigame, "minigameObject").SetActive(false); // hidden until a spot is worked
            GameScene.Set(t.spotMinigame, "textToShow", new List<GameObject> { Child(t.spotMinigame.gameObject, "Good") });
            GameScene.Set(t.spotMinigame, "textToShowFail", new List<GameObject> { Child(t.spotMinigame.gameObject, "Bad") });
        });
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
        // The crosshair prompt (as J71 makes it).
        var prompt = new UltimateSurvival.GUISystem.MessageForPlayer();
        GameScene.Set(prompt, "m_Root", new GameObject("Prompt").AddComponent<UnityEngine.UI.Image>());
        GameScene.Set(prompt, "m_Text", new GameObject("PromptText").AddComponent<UnityEngine.UI.Text>());
        new GameObject("GUI").AddComponent<UltimateSurvival.GUISystem.GUIController>().gameObject.AddComponent<CrosshairManager>().listOfMessages.Add(prompt);
        Frames(2);

        enable.OnInteract(scene.Player);
        Assert.True(GameControllerSecond.isInWorkingStation);
        var receiver = table.interactionReceiver;
        var input = Rewired.ReInput.players.GetPlayer(0);
        var repaired = new List<string>();
        var tabletRepaired = new List<string>();
        GameEvents.Instance.OnBoardRepaired += repaired.Add;
        GameEvents.Instance.OnTabletRepaired += tabletRepaired.Add;
        MountSpotWorkbench Place(int board)
        {
            // The worn board in the bench's slot: laid out with one broken part, taken from the backpack.
            UnityEngine.Random.InitState(1);
            table.slotController.repairSlot.ItemHolder.SetItem(scene.Backpack.ItemHolders.Find(h => h.HasItem && h.CurrentItem.Name == boards[board]).CurrentItem);
            table.slotController.CheckItemToRepair();
            Frames(20);
            Assert.Equal(0, scene.Backpack.GetItemCount(boards[board]));
            return Assert.Single(variants[board].brokenParts).GetComponentInChildren<MountSpotWorkbench>();
        }
        void Hold(int frames)
        {
            input.SetButtonState("Interact", true);
            Frames(frames);
            input.SetButtonState("Interact", false);
            Frames(150);
        }

        // The wrong tool on the spot warns; with the hot air the minigame starts, a release in its window repairs the board.
        var spot = Place(0);
        receiver.OnInteraction(solder);
        receiver.OnInteraction(spot);
        Assert.True(table.workbenchNotification.gameObject.activeSelf);
        Assert.Equal(Color.red, Get<TMPro.TextMeshProUGUI>(table.workbenchNotification, "notificationText").color); // a warning
        Assert.False(table.spotMinigame.IsActive());
        receiver.OnInteraction(hotAir);
        receiver.OnInteraction(spot);
        Assert.True(table.spotMinigame.IsActive());
        Hold(27);
        Assert.Empty(variants[0].brokenParts);
        Assert.Equal(new[] { "BoardTest" }, repaired);

        // Three times held until the ring vanishes: the repair fails, the board is put away unrepaired and not returned.
        spot = Place(1);
        for (int i = 0; i < 3; i++)
        {
            Assert.NotNull(table.currentVariant);
            receiver.OnInteraction(spot);
            Hold(60);
        }
        Assert.Null(table.currentVariant);
        Assert.False(variants[1].gameObject.activeSelf);
        Assert.Equal(0, scene.Backpack.GetItemCount("BoardWorn"));
        Assert.Equal(new[] { "BoardTest" }, repaired);

        // The tablet: repaired, OnTabletRepaired, and the tablet task completes.
        spot = Place(2);
        receiver.OnInteraction(spot);
        Hold(27);
        Assert.Equal(new[] { "Tablet" }, tabletRepaired);
        Assert.True(tabletTask.isCompleted);
        Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, tablets.techState);
    }

    [Fact]
    public void MissingPartWithoutSpotsIsPutAside()
    {
        var scene = GameScene.Build();
        scene.AddItem("BoardTest", 95, 1, GameScene.Float("Durability", 0f), new Value("UseOnWorkbench", Type.Bool, true));
        Assert.True(scene.Backpack.TryAddItem("BoardTest"));
        BaseVariant variant = null;
        var table = WorkbenchPrefab.Build(scene, t =>
        {
            var board = Child(t.gameObject, "BoardTest");
            board.SetActive(false);
            variant = board.AddComponent<BaseVariant>();
            board.AddComponent<RotationWorkbench>();
            GameScene.Parts(variant, "pathMask", "RepairedTabletPosition", "BluePrintCanvas");
            for (int i = 0; i < 7; i++) // parts without spots: hot air, then put back by hand
            {
                var part = Child(Child(board, "Slot" + i), "Part" + i);
                part.AddComponent<MeshRenderer>();
                part.AddComponent<ItemInteractableWorkbench>().controller = t;
                part.AddComponent<VariantPart>().repairProfile = new RepairProcedure { repairOrder = new List<Tool> { Tool.HotAir, Tool.Hand } };
                Child(part, "Shadow").AddComponent<VariantShadow>();
            }
            t.availableVariants = new List<BaseVariant> { variant };
            t.variantsNames = new List<string> { "BoardTest" };
        });
        Frames(2);

        // The worn board laid out: its broken part is the missing one, put aside for the player to bring back.
        UnityEngine.Random.InitState(3);
        table.slotController.repairSlot.ItemHolder.SetItem(scene.Backpack.ItemHolders.Find(h => h.HasItem).CurrentItem);
        table.slotController.CheckItemToRepair();
        Frames(20);
        var missing = Assert.IsType<VariantPart>(Assert.Single(variant.brokenParts));
        Assert.True(missing.partPutAway);
        Assert.Contains(missing, variant.relocatedParts);
    }

    /// <summary>A worn board laid out on the bench, the game saved and loaded: the loaded bench (started, as a bench loaded
    /// with the buildings is before the load reaches it) shows that board again, ready for repair.</summary>
    [Fact]
    public void ABoardOnTheBenchIsBackAfterALoad()
    {
        WorkbenchEnable Bench(GameScene g, int id)
        {
            var table = WorkbenchPrefab.Build(g, t =>
            {
                var board = Child(t.gameObject, "BoardTest");
                board.SetActive(false);
                var variant = board.AddComponent<BaseVariant>();
                board.AddComponent<RotationWorkbench>();
                GameScene.Parts(variant, "pathMask", "RepairedTabletPosition", "BluePrintCanvas");
                for (int i = 0; i < 7; i++)
                {
                    var part = Child(Child(board, "Slot" + i), "Part" + i);
                    part.AddComponent<MeshRenderer>();
                    part.AddComponent<ItemInteractableWorkbench>().controller = t;
                    part.AddComponent<VariantPart>().repairProfile = new RepairProcedure { repairOrder = new List<Tool> { Tool.HotAir } };
                    Child(part, "Shadow").AddComponent<VariantShadow>();
                }
                t.availableVariants = new List<BaseVariant> { variant };
                t.variantsNames = new List<string> { "BoardTest" };
            });
            var panel = table.GetComponentInChildren<ConteinerInventoryPanel>(true);
            panel.GetComponent<ContainerData>()._cointainer = panel.ContainerConteiner; // the bench's slot, saved with the game
            var piece = new GameObject("WorkbenchPiece"); // the bench's building piece (its ID as the buildings' save gives it): it saves and loads the table
            piece.SetActive(false);
            var enable = piece.AddComponent<WorkbenchEnable>();
            GameScene.Set(enable, "workbenchController", table);
            var buildingPiece = piece.AddComponent<UltimateSurvival.Building.BuildingPiece>();
            buildingPiece.ID = id;
            piece.AddComponent<BuildStepByStep>();
            GameScene.Set(enable, "buildingPiece", buildingPiece);
            GameScene.Set(enable, "activationCollider", piece.AddComponent<BoxCollider>());
            enable.cableCollider = WorkbenchPrefab.Child(piece, "CableCollider");
            enable.forceCompletion = true;
            GameScene.Deserialized(piece);
            piece.SetActive(true);
            return enable;
        }
        var scene = GameScene.NewFreePlay(false);
        scene.AddItem("BoardTest", 95, 1, GameScene.Float("Durability", 0f), new Value("UseOnWorkbench", Type.Bool, true));
        Assert.True(scene.Backpack.TryAddItem("BoardTest"));
        var bench = Bench(scene, 0);
        var table = Get<WorkbenchTable>(bench, "workbenchController");
        Frames(2);
        UnityEngine.Random.InitState(3);
        table.slotController.repairSlot.ItemHolder.SetItem(scene.Backpack.ItemHolders.Find(h => h.HasItem).CurrentItem);
        table.slotController.CheckItemToRepair();
        Frames(20);
        Assert.Equal("BoardTest", table.currentVariant?.name);
        int id = Get<UltimateSurvival.Building.BuildingPiece>(bench, "buildingPiece").ID;

        // The loaded scene's bench comes with the loaded buildings: made when the terrain is done (OnMapMagickIsDone, as the buildings are loaded next), so it has
        // started before the load reaches it after the buildings. The old bench goes with the old scene.
        WorkbenchTable loadedTable = null;
        scene.SaveAndLoad(() => { Object.Destroy(table.gameObject); Object.Destroy(bench.gameObject); }, g =>
        {
            g.AddItem("BoardTest", 95, 1, GameScene.Float("Durability", 0f), new Value("UseOnWorkbench", Type.Bool, true));
            DataManager.OnDataManagerEvent withBuildings = null;
            withBuildings = () => { DataManager.OnMapMagickIsDone -= withBuildings; loadedTable = Get<WorkbenchTable>(Bench(g, id), "workbenchController"); };
            DataManager.OnMapMagickIsDone += withBuildings;
        });
        Assert.Equal("BoardTest", loadedTable.currentVariant?.name);
        Assert.True(loadedTable.currentVariant.gameObject.activeSelf);
        Assert.True(loadedTable.uIController.repairView.gameObject.activeSelf); // the monitor on the repair view
    }
}
