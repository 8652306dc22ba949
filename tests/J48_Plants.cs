using System.Linq;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.PlantSystem;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;
using static UltimateSurvival.ItemProperty;

/// <summary>
/// J48: plants. The seed tool, taken from the hotbar and aimed at a hydroponic shelf's place of a built base hub with
/// interact held (SeedTool.Update), seats a seed from its magazine there; the hub's panel gives the shelf its water;
/// GHManager.hourUpdate ticks grow the plant to ripe and raise the harvest alert (the room warms up first). When the
/// hub's water tank runs dry, the ticks wither the plant; the panel refuses more water than it allows. A plant kept in the
/// plant crate withers by the 10-minute steps it was away when the crate is taken out again, across a month's end too.
/// </summary>
public class J48_Plants : EngineTest
{
    /// <summary>The seed tool (an item, and its object in the player's hands, drawn by FPManager) with a tomato seed magazine
    /// of <paramref name="seeds"/> seeds in the backpack; the tool in the hotbar's first slot.</summary>
    static SeedTool Tool(GameScene scene, float seeds)
    {
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        GameScene.Crosshair();
        var tool = scene.AddItem("SeedTool", 39, 1, GameScene.Float("Durability", 100f));
        var hands = new GameObject("FPManager");
        hands.SetActive(false);
        hands.transform.SetParent(scene.Player.transform, false);
        hands.AddComponent<UltimateSurvival.FPManager>();
        var go = Child(hands, "SeedTool");
        go.AddComponent<AudioSource>();
        var seedTool = go.AddComponent<SeedTool>();
        Set(seedTool, "m_ObjectName", "SeedTool");
        seedTool.toolDurability = go.AddComponent<ToolDurability>();
        seedTool.speedSeeding = 0.5f;
        GameScene.Parts(seedTool, "magazinePrefab", "_animator", "plantName", "_icon", "seedValuePercent", "_fillBar", "dustParticle", "shootParticle", "ToolModel");
        GameScene.Deserialized(hands);
        hands.SetActive(true);
        EngineHost.Frame(1f); // the player's input handler picks the walking controls a second in
        Frames(1);
        scene.Backpack.TryAddItem("TomatoSeeds", 1, out _);
        scene.Backpack.GetItem("TomatoSeeds").GetPropertyValue("Durability").SetValue(Type.Float, new Float(100f) { Current = seeds });
        scene.HotbarContainer.TryAddItem(tool, 1);
        return seedTool;
    }

    /// <summary>The plant crate (an item keeping its plants in its "PlantsCrate" text, and its object in the player's hands, drawn by
    /// FPManager, with the point in front of him that things are dropped at): its eight slots, each with its plot mark, and its
    /// panel's texts; the crate in the hotbar's first slot.</summary>
    static void Crate(GameScene scene)
    {
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        GameScene.Crosshair();
        var item = scene.AddItem("PlantsCrate", 41, 1, new Value("PlantsCrate", Type.String, ""));
        var hands = new GameObject("FPManager");
        hands.SetActive(false);
        hands.transform.SetParent(scene.Player.transform, false);
        hands.AddComponent<UltimateSurvival.FPManager>();
        var dropPoint = Child(scene.Player.gameObject, "DropPoint").transform;
        dropPoint.localPosition = new Vector3(0f, 0f, 1f);
        hands.AddComponent<ChangeParentAfterStart>().where = dropPoint;
        var go = Child(hands, "PlantsCrate");
        var crate = go.AddComponent<PlantsCrate>();
        Set(crate, "m_ObjectName", "PlantsCrate");
        var slots = new CrateSlot[8];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Child(go, "Slot" + i).AddComponent<CrateSlot>();
            slots[i].plotIndicator = Child(slots[i].gameObject, "Plot").AddComponent<PlotIndicator>();
            slots[i].plotIndicator.gameObject.AddComponent<MeshRenderer>().material = new Material((Shader)null);
        }
        Set(crate, "mySlots", slots);
        GameScene.Parts(crate, "nameText", "durText", "grainText", "speedText", "seedText");
        GameScene.Deserialized(hands);
        hands.SetActive(true);
        EngineHost.Frame(1f); // the player's input handler picks the walking controls a second in
        Frames(1);
        scene.HotbarContainer.TryAddItem(item, 1);
    }

    /// <summary>The tomato's seed, its one-stage plant (a prefab under Resources/Plants) and its fruit.</summary>
    internal static void Tomato(GameScene scene)
    {
        scene.AddItem("Tomato", 72, 50, GameScene.Float("GHSeedsBonus", 0f), GameScene.Float("GHSpeedBonus", 0f), new Value("UpdateDate", Type.String, ""));
        scene.AddItem("TomatoSeeds", 40, 10, new Value("GHPlantName", Type.String, "TomatoPlant"), GameScene.Float("Durability", 100f), // a magazine of seeds
            new Value("GHSeedName", Type.String, "TomatoSeeds"), new Value("GHSpecies", Type.String, "Tomato"), GameScene.Float("GHSeedsBonus", 0f),
            GameScene.Float("GHSpeedBonus", 0f), new Value("PlantMaxStage", Type.Int, new Int(1)));
        scene.AddItem("TomatoPlant", 71, 1, GameScene.Float("Durability", 100f), new Value("GHFruitCount", Type.Int, new Int(4)),
            new Value("GHNextStage", Type.String, "Null"), new Value("GHSpecies", Type.String, "Tomato"), new Value("PlantMaxStage", Type.Int, new Int(1)),
            GameScene.Float("GHTimeToGrow", 1f), new Value("GHGrowStatus", Type.FloatRange, new FloatRange(0f, 100f, 0f)),
            GameScene.Float("GHWater", 6f), GameScene.Float("GHNitrogen", 0f), GameScene.Float("GHLight", 0f), new Value("GHFruitName", Type.String, "Tomato"),
            GameScene.Float("GHSeedsBonus", 0f), GameScene.Float("GHSpeedBonus", 0f), GameScene.Float("GHGrainBonus", 0f), new Value("UpdateDate", Type.String, ""));
        var prefabs = new GameObject("Resources");
        prefabs.SetActive(false);
        var plant = Child(prefabs, "TomatoPlant").AddComponent<PlantLastStage>();
        Set(plant, "m_DefaultItem", "TomatoPlant");
        plant.anim = plant.gameObject.AddComponent<Animator>(); // its grow animation
        Resources.Assets["Plants/TomatoPlant"] = plant.gameObject;
    }

    /// <summary>A base hub piece holding a hydroponic shelf with two plant places, its panel, and its water,
    /// oxygen and power devices; the build then completes.</summary>
    internal static Shelf Hub(float tank, out HubBuildingPanel panel)
    {
        var hub = GameScene.Room("Hub");
        var parameters = hub.GetComponent<PieceParameters>();
        Set(parameters.RoomHandler, "pieceParameters", parameters);
        hub.GetComponent<UltimateSurvival.Building.BuildingPiece>().pieceParameters = parameters;
        hub.GetComponent<BuildStepByStep>().TargetObject = Child(hub, "Model");
        Set(parameters, "noFogZone", Child(hub, "NoFogZone"));
        var water = hub.AddComponent<SingleWaterDevice>();
        water.substanceType = SubstanceType.Water;
        water.isStore = water.isConsume = true; // the hub's water tank, drawn by its plants
        Set(water, "maxStoreValue", 100f);
        water.storeValue.Set(tank);
        var oxygen = hub.AddComponent<SingleWaterDevice>();
        oxygen.substanceType = SubstanceType.Oxygen;
        var building = hub.AddComponent<HubBuilding>();
        building.waterDevice = water;
        building.oxygenDevice = oxygen;
        building.powerDevice = hub.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice>();
        building.powerDevice.valuePerHour = building.powerDevice.valuePerHourNight = 0f; // the hub draws no power: its heating runs
        Set(building, "pieceParameters", parameters);
        Set(parameters.RoomHandler, "basePlantController", building);

        panel = Child(hub, "Panel").AddComponent<HubBuildingPanel>();
        object segment = new StatusPanel.Segment();
        foreach (var f in typeof(StatusPanel.Segment).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            f.SetValue(segment, f.FieldType == typeof(Transform) ? Child(panel.gameObject, f.Name).transform : Child(panel.gameObject, f.Name).AddComponent(f.FieldType));
        panel.plantsContainerUiSegment = new[] { (StatusPanel.Segment)segment };
        building.panel = panel;

        var floor = Child(hub, "Floor").AddComponent<BoxCollider>(); // the floor the player stands on
        floor.size = new Vector3(10f, 1f, 10f);
        floor.center = new Vector3(0f, -0.5f, 0f);
        var shelf = Child(hub, "Shelf").AddComponent<Shelf>();
        shelf.buildStepByStep = hub.GetComponent<BuildStepByStep>();
        shelf.plantController = building;
        shelf.maxGrowStatus = 100f;
        building.incubatorsAndShelfs[0] = shelf;
        for (int i = 0; i < 2; i++)
        {
            var place = Child(shelf.gameObject, "Place" + i).AddComponent<PlaceForPlant>();
            place.transform.position = new Vector3(i, 0f, 1f); // side by side on the shelf, the first in front of the player
            place.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.3f, 0.5f);
            var plot = Child(place.gameObject, "Plot").AddComponent<PlotIndicator>();
            plot.gameObject.AddComponent<MeshRenderer>().material = new Material((Shader)null);
            Set(place, "plotIndicator", plot);
        }
        var npc = new GameObject("NPCcontroller"); // the prefab each building holder makes (Resources)
        npc.SetActive(false);
        Resources.Assets["NPCcontroller/NPCcontroller"] = npc;
        GameScene.Deserialized(hub);
        hub.SetActive(true);
        Frames(1);
        hub.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(1);
        return shelf;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The game clock's 10-minute tick (its work spread over the next frames).</summary>
    internal static void Tick(int i)
    {
        for (int m = 1; m <= 10; m++)
        {
            int minute = (i * 10 + m) % 60;
            MainTimeControler.MinuteUpdate(minute, 8 + (i * 10 + m) / 60);
            Frames(minute % 10 == 0 ? 7 : 1);
        }
    }

    const string Ripe = "Plants ready for harvest", Withering = "Plants are withering";

    bool Said(string alert) => Log.Any(l => l.Contains($"[Messages] Displaying message \"{alert}\""));

    [Fact]
    public void SeededPlantRipensOnTheTicksAndWithersWhenTheWaterRunsOut()
    {
        GameScene.Words((nameof(KeyTranslation.PlantsReadyForHarvest), Ripe), (nameof(KeyTranslation.PlantsAreWithering), Withering)); // the project's string table, with the two alerts' texts
        var scene = GameScene.Build();
        Tomato(scene);
        var shelf = Hub(30f, out var panel);
        var withered = new System.Collections.Generic.List<string>();
        scene.GameEvents.OnPlantWithered += (plant, place) => withered.Add(plant + " " + place);

        // The seed tool taken from the hotbar (its draw animation's event shows it), aimed at the first place, interact held.
        var seedTool = Tool(scene, 2f);
        Assert.True(scene.Hotbar.TrySelectSlot(0));
        seedTool.On_ShowTool(1);
        var input = Rewired.ReInput.players.GetPlayer(0);
        input.SetButtonState("Interact", true);
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
        input.SetButtonState("Interact", false);
        Frames(1);
        Assert.Null(shelf.PlacesForPlants[1].plant);
        Assert.Equal(1f, scene.Backpack.GetItem("TomatoSeeds").GetPropertyValue("Durability").Float.Current); // a seed spent
        var tomato = (PlantLastStage)shelf.PlacesForPlants[0].plant;
        Assert.Equal("Tomato", shelf.mySpecieName);
        Assert.Equal("Tomato", tomato.fruitName);

        // The hub's panel: more water than it allows is refused; then the shelf gets what its plant needs.
        panel.selectedParam = SelectedParam.Water;
        panel.modifyTargetValue(2000f);
        Assert.Equal(0f, shelf.water);
        panel.modifyToNeedValue();
        Assert.Equal(shelf.allWaterNeed, shelf.water);
        Assert.True(shelf.water > 0f);
        var tank = shelf.plantController.waterDevice; // the water grid's night total follows the hub's night draw (11 = plant 5 + shelf 6)
        Assert.Equal(tank.valuePerHourNight, MainTimeControler.waterManager.maxConsumeWaterNight, 3);

        // The ticks (the room warming up first) grow it to ripe, with the harvest alert.
        int ticks = 0;
        while (tomato.growStatusFloatRange.Current < 100f && ticks < 20) Tick(ticks++);
        Assert.Equal(100f, tomato.growStatusFloatRange.Current);
        Assert.True(Said(Ripe));
        Assert.False(Said(Withering));
        Assert.Equal(100f, tomato.getDurability());
        Assert.Empty(withered);

        // The tank runs dry: the plant withers.
        for (int i = 0; i < 40; i++) Tick(ticks++);
        Assert.Equal(0f, shelf.plantController.waterDevice.getActualStore());
        Assert.Equal(0f, tomato.getDurability());
        Assert.Equal(new[] { "Tomato shelf" }, withered);
        Assert.True(Said(Withering));
    }

    [Fact]
    public void PlantKeptInTheCrateOverAMonthEndWithersForTheTimeAway()
    {
        var scene = GameScene.Build();
        Tomato(scene);
        var shelf = Hub(100f, out _);
        Crate(scene);
        shelf.PlacesForPlants[0].Seat("TomatoSeeds", "Tomato", 0f, 0f, 1);
        var input = Rewired.ReInput.players.GetPlayer(0);
        void Interact()
        {
            input.SetButtonState("Interact", true);
            Frames(2);
            input.SetButtonState("Interact", false);
            Frames(2);
        }

        // At 23:50 on the last of January the crate, taken out, takes the plant from the place in front of the player, and is put away.
        scene.Clock.Year = 2040; scene.Clock.Month = 1; scene.Clock.Day = 31; scene.Clock.Hour = 23; scene.Clock.Minute = 50;
        Assert.True(scene.Hotbar.TrySelectSlot(0));
        Frames(2);
        Interact();
        Assert.Null(shelf.PlacesForPlants[0].plant);
        Assert.True(scene.Hotbar.TrySelectSlot(0));
        EngineHost.Frame(1f);

        // At 00:10 on the first of February it is taken out again, and the player, turned to the second place, sets the plant down there.
        scene.Clock.Month = 2; scene.Clock.Day = 1; scene.Clock.Hour = 0; scene.Clock.Minute = 10;
        Assert.True(scene.Hotbar.TrySelectSlot(0));
        var look = scene.Player.GetComponent<RaycastManagerFromObj>();
        look.m_WorldCamera.transform.rotation = Quaternion.LookRotation(shelf.PlacesForPlants[1].transform.position - look.fromObj.position);
        Frames(2);
        Interact();
        Assert.Equal(80f, shelf.PlacesForPlants[1].plant.getDurability()); // two 10-minute steps away, 10 each
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }
}
