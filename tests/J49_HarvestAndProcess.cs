using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.PlantSystem;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using Xunit;
using static UltimateSurvival.ItemProperty;

/// <summary>
/// J49: the harvest and its processing. A ripe plant in a base hub's shelf (grown as in J48) is picked through its
/// place (PlaceForPlant.OnInteract → Plant.OnInteract): its fruit goes into the backpack, the place and shelf are
/// freed, and a second pick finds nothing. The food processor (FoodProcessingUnit, built: its build steps' completion sets up its
/// slots) turns the produce the player puts in its slots into ProcessedFood on its shelf when started
/// (startProcessing), the produce taken; the seed machine (SeedMachine.startCombine) turns two seed packs into seeds
/// on its shelf. With nothing in the slots, both refuse. A click on a young plant (PlayerInputHandler → Plant.OnInteractEnd)
/// puts the plant into the inventory and frees its place.
/// </summary>
public class J49_HarvestAndProcess : EngineTest
{
    GameScene m_Scene;

    /// <summary>A device building as its prefab holds it: build steps, power controller, container data, its panel
    /// with text fields and drawer, the three shelf items, and its slots; the build then completes.</summary>
    internal static T Device<T>(GameScene scene, string name, int slots, string container) where T : Component
    {
        var room = GameScene.Room(name + "Room");
        var go = Child(room, name);
        var build = go.AddComponent<BuildStepByStep>();
        build.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>(); // nothing left to bring
        build.TargetObject = new GameObject("Model");
        build.TargetObject.transform.SetParent(go.transform, false);
        go.AddComponent<DevicePowerUsageController>();
        go.AddComponent<ContainerData>();
        var device = go.AddComponent<T>();
        foreach (var field in new[] { "buildStepByStep", "powerUsageController", "PowerController", "vitals", "drawer", "extractButtonTranslate" })
        {
            var f = typeof(T).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (f == null) continue;
            var part = go.GetComponent(f.FieldType) ?? Child(go, field).AddComponent(f.FieldType);
            f.SetValue(device, part);
        }
        foreach (var f in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
        {
            if (f.FieldType == typeof(TextMeshProUGUI)) f.SetValue(device, Child(go, f.Name).AddComponent<TextMeshProUGUI>());
            if (f.FieldType == typeof(GameObject)) f.SetValue(device, Child(go, f.Name));
            if (typeof(DeviceCreatedItem).IsAssignableFrom(f.FieldType))
            {
                var shelf = Child(go, f.Name);
                shelf.SetActive(false);
                f.SetValue(device, shelf.AddComponent(f.FieldType));
            }
        }
        Set(device, "ContainerPlayer", scene.Container(go, "ContainerPlayer", scene.Backpack.ItemHolders.Count));
        Set(device, container, scene.Container(go, container, slots));
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        build.CheckIfFinished();
        return device;
    }

    /// <summary>The player's input handler, and his hands (FPManager) with the point in front of him that things are dropped at;
    /// the HUD's crosshair prompt; the loading screen's start button clicked.</summary>
    internal static void Hands(GameScene scene)
    {
        GameScene.Crosshair();
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // Build leaves it out
        var hands = new GameObject("FPManager");
        hands.SetActive(false);
        hands.transform.SetParent(scene.Player.transform, false);
        hands.AddComponent<FPManager>();
        var dropPoint = Child(scene.Player.gameObject, "DropPoint").transform;
        dropPoint.localPosition = new Vector3(0f, 0f, 1f);
        hands.AddComponent<ChangeParentAfterStart>().where = dropPoint;
        GameScene.Deserialized(hands);
        hands.SetActive(true);
        scene.DataManager.ClickStartButton();
        EngineHost.Frame(1f); // the player's input handler picks the walking controls a second in
    }

    /// <summary>The player clicks interact (pressed and let go), and the double click's wait runs out.</summary>
    internal static void Click()
    {
        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState("Interact", true);
        Frames(2);
        input.SetButtonState("Interact", false);
        Frames(2);
        System.Threading.Thread.Sleep(300);
        Frames(2);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void ProduceBecomesFoodAndSeedPacksBecomeSeeds()
    {
        m_Scene = GameScene.Build();
        var food = m_Scene.AddItem("ProcessedFood", 60, 400, new Value("Hunger Change", Type.RandomFloat, new RandomFloat(0f, 0f)));
        var tomato = m_Scene.AddItem("Tomato", 61, 500, GameScene.Float("Durability", 100f),
            new Value("Hunger Change", Type.RandomFloat, new RandomFloat(1f, 2f)), new Value("GHSpecies", Type.String, "Tomato"));

        var processor = Device<FoodProcessingUnit>(m_Scene, "FoodProcessingUnit", 4, "ContainerProcessing");
        processor.startProcessing(); // nothing in the slots
        Assert.True(processor.shelfIsEmpty());

        var slots = processor.ContainerProcessing.ItemHolders;
        slots[0].SetItem(new SavableItem(tomato, 30));
        slots[1].SetItem(new SavableItem(tomato, 50));
        processor.startProcessing();
        Assert.Equal("ProcessedFood", processor.centerCreatedItem.ItemToAdd.Name);
        Assert.Equal(30, processor.centerCreatedItem.ItemToAdd.CurrentInStack);
        Assert.False(slots[0].HasItem);
        Assert.Equal(20, slots[1].CurrentItem.CurrentInStack);

        // The seed machine extracts a pack of produce: its seed count per unit times the units, with its speed bonus.
        m_Scene.AddItem("TomatoSeeds", 62, 100, GameScene.Float("Durability", 100f), GameScene.Float("GHSpeedBonus", 0f),
            GameScene.Float("GHSeedsBonus", 0f), new Value("GHSpecies", Type.String, "Tomato"));
        var pack = m_Scene.AddItem("TomatoPack", 63, 20, GameScene.Float("Durability", 100f), GameScene.Float("GHSpeedBonus", 0.2f),
            GameScene.Float("GHSeedsBonus", 0f), new Value("GHSeedCount", Type.Int, new Int(10)), new Value("GHSeedName", Type.String, "TomatoSeeds"));
        var machine = Device<SeedMachine>(m_Scene, "SeedMachine", 2, "ContainerCombine");
        machine.startCombine(); // nothing in the slots
        Assert.False(machine.centerCreatedItem.gameObject.activeSelf);

        machine.ContainerCombine.ItemHolders[0].SetItem(new SavableItem(pack, 3));
        machine.startCombine();
        var seeds = machine.centerCreatedItem.ItemToAdd;
        Assert.Equal("TomatoSeeds", seeds.Name);
        Assert.Equal(30f, seeds.GetPropertyValue("Durability").Float.Current); // 30 seeds in the pack
        Assert.Equal(0.2f, seeds.GetPropertyValue("GHSpeedBonus").Float.Current, 3);
        Assert.Equal(0f, seeds.GetPropertyValue("GHSeedsBonus").Float.Current, 3);
        Assert.False(machine.ContainerCombine.ItemHolders[0].HasItem);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the devices' containers in their grids: their navigation built without an exception
    }

    [Fact]
    public void ABigBatchKeepsAllItsFullPackages()
    {
        m_Scene = GameScene.Build();
        m_Scene.AddItem("ProcessedFood", 60, 400, new Value("Hunger Change", Type.RandomFloat, new RandomFloat(0f, 0f)));
        var tomato = m_Scene.AddItem("Tomato", 61, 1000, GameScene.Float("Durability", 100f),
            new Value("Hunger Change", Type.RandomFloat, new RandomFloat(1f, 2f)), new Value("GHSpecies", Type.String, "Tomato"));
        var processor = Device<FoodProcessingUnit>(m_Scene, "FoodProcessingUnit", 4, "ContainerProcessing");
        processor.ContainerProcessing.ItemHolders[0].SetItem(new SavableItem(tomato, 850));
        processor.startProcessing();
        Assert.Equal(800, processor.leftCreatedItem.ItemToAdd.CurrentInStack);   // two full packages
        Assert.Equal(50, processor.rightCreatedItem.ItemToAdd.CurrentInStack);
        Assert.False(processor.ContainerProcessing.ItemHolders[0].HasItem);
    }

    [Fact]
    public void RipePlantIsHarvestedIntoTheBackpack()
    {
        m_Scene = GameScene.Build();
        GameScene.Crosshair(); // the HUD's crosshair prompt and progress circle the place hides when the plant is taken
        J48_Plants.Tomato(m_Scene);
        var shelf = J48_Plants.Hub(100f, out var panel);
        var place = shelf.PlacesForPlants[0];
        place.Seat("TomatoSeeds", "Tomato", 0f, 0f, 1);
        panel.selectedParam = SelectedParam.Water;
        panel.modifyToNeedValue();
        for (int i = 0; i < 20 && place.plant.growStatusFloatRange.Current < 100f; i++) J48_Plants.Tick(i);
        new GameObject("QuestController").AddComponent<Evlemex.OccupyMars.QuestSystem.QuestController>(); // the campaign's quests (none asking for produce)
        Frames(1);
        var gathered = new System.Collections.Generic.List<string>();
        m_Scene.GameEvents.OnFruitGathered += (species, count) => gathered.Add(species + " " + count);

        place.OnInteract(m_Scene.Player); // the ripe plant: its fruit picked
        int picked = m_Scene.Backpack.GetItemCount("Tomato");
        Assert.True(picked > 4); // the plant's 4 fruit, more for the good conditions it grew in
        Assert.Equal(new[] { "Tomato " + picked }, gathered);
        Assert.Null(place.plant);
        Assert.Equal("", shelf.mySpecieName); // the shelf is free for any species again

        place.OnInteract(m_Scene.Player); // nothing left to pick
        Assert.Equal(picked, m_Scene.Backpack.GetItemCount("Tomato"));
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the HUD's crosshair prompted at the plant without an exception
    }

    [Fact]
    public void UnripePlantClickedGoesIntoTheBackpack()
    {
        m_Scene = GameScene.Build();
        J48_Plants.Tomato(m_Scene);
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var prefab = Child(prefabs, "TomatoPlantItem"); // the plant item's object in the world
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<BoxCollider>();
        prefab.AddComponent<PlantItemPickup>().anim = prefab.AddComponent<Animator>();
        m_Scene.Database.FindItemByName("TomatoPlant", out var plantItem);
        plantItem.WorldObject = prefab;
        var place = J48_Plants.Hub(100f, out _).PlacesForPlants[0];
        place.Seat("TomatoSeeds", "Tomato", 0f, 0f, 1);
        Hands(m_Scene);

        Click(); // on the young plant in front of him
        Assert.Equal(1, m_Scene.Backpack.GetItemCount("TomatoPlant") + m_Scene.HotbarContainer.GetItemCount("TomatoPlant"));
        Assert.Null(place.plant);
        Assert.Null(Object.FindObjectOfType<PlantItemPickup>()); // nothing left lying
    }
}
