using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J86: the CO2 scrubber room (CO2Scrubber.onBuildComplete, then its start button) switched on adds oxygen to the
/// room's oxygen section on the 10-minute ticks only while a generator cabled to the room powers it, the same amount each
/// tick (a start refused for a missing board leaves its cooler switch free); its screen (ScrubberScreen.CreateOxygenBottle) with no bottle to fill refuses, with a half-empty oxygen bottle in
/// the backpack fills it from the section's oxygen into the scrubber's holder. Started while a valve still turns, it explodes
/// when the valve stops over the heat limit.</summary>
public class J86_CO2Scrubber : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void Tick(int minute)
    {
        MainTimeControler.MinuteUpdate(minute, 8);
        Frames(10);
    }

    [Fact]
    public void PoweredScrubberFillsTheSectionAndABottle()
    {
        var scene = GameScene.Build();
        var bottleItem = scene.AddItem(CO2Scrubber.OXYGEN_BOTTLE, 95, 1, GameScene.Float("Durability", 100f));

        var (scrubber, board, screen, start, parameters) = BuiltRoom();
        var section = parameters.OxygenSection;

        // Its board taken out, the start is refused; the cooler switch still turns (it locks only while the scrubber runs).
        scene.AddItem("BoardAntB", 96, 1, GameScene.Float("Durability", 64f));
        board.OnInteract(scene.Player);
        start.ScrubberControl();
        Assert.False(scrubber.scrubberIsActivated);
        scrubber.ManageCooler(); // the cooler switch's click
        Assert.True(scrubber.cooler1IsOn);
        board.OnInteract(scene.Player); // the board put back

        start.ScrubberControl(); // switched on, no power reaches the room
        Assert.True(scrubber.scrubberIsActivated);
        Tick(10);
        Assert.Equal(0f, section.getActualStore());

        GameScene.Cable(GameScene.Generator(12f), parameters.powerDevice);
        Tick(20);
        float once = section.getActualStore();
        Assert.True(once > 0f);
        Tick(30);
        Assert.Equal(2 * once, section.getActualStore(), 4);

        screen.CreateOxygenBottle(); // no bottle to fill
        Frames(1);
        Assert.Equal(Language.Get(KeyTranslation.NoBottleToFill).ToUpper(), screen.progressText.text);
        Assert.False(scrubber.oxygenCreatedItem.gameObject.activeSelf);

        var empty = new SavableItem(bottleItem);
        empty.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = 50f });
        scene.Backpack.TryAddItem(empty);
        float before = section.getActualStore();
        screen.CreateOxygenBottle();
        Assert.Null(scene.Backpack.GetItem(CO2Scrubber.OXYGEN_BOTTLE));
        Assert.True(section.getActualStore() < before);
        Assert.True(scrubber.oxygenCreatedItem.gameObject.activeSelf);
        Assert.Equal(CO2Scrubber.OXYGEN_BOTTLE, scrubber.oxygenCreatedItem.ItemToAdd.Name);
        Frames(110); // the filling shown, then the bottle can be taken
        Assert.True(scrubber.OxygenCreatedItemCollider.enabled);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the building holder made its NPC controller: nothing threw
    }

    /// <summary>The scrubber room as its prefab holds it (a room drawing power, holding oxygen, with the scrubber, its board,
    /// bottle holders, screen and explosion), built.</summary>
    static (CO2Scrubber scrubber, CO2ScrubberBoardController board, ScrubberScreen screen, ButtonScrubber start, PieceParameters parameters) BuiltRoom()
    {
        var room = GameScene.Room("CO2Scrubber");
        room.GetComponent<SinglePowerDevice>().isConsume = true;
        room.GetComponent<SinglePowerDevice>().valuePerHour = 0f;
        var oxygen = room.AddComponent<SingleWaterDevice>();
        oxygen.substanceType = SubstanceType.Oxygen;
        oxygen.isStore = true;
        var scrubber = room.AddComponent<CO2Scrubber>();
        var parameters = room.GetComponent<PieceParameters>();
        scrubber.thisPiece = parameters;
        scrubber.doorGameObj = Child(room, "Door");
        scrubber.valve = Child(room, "Valve").transform;
        scrubber.valve2 = Child(room, "Valve2").transform;
        scrubber.coolerSwitch = Child(room, "Cooler").transform;
        scrubber.coolerSwitch2 = Child(room, "Cooler2").transform;
        var blast = Child(room, "Explosion");
        blast.SetActive(false);
        scrubber.expEffect = blast.AddComponent<Evlemex.OccupyMars.Explosions.ExplosionEffect>();
        var power = Child(room, "Power").AddComponent<DevicePowerUsageController>();
        Set(scrubber, "powerController", power);
        var board = Child(room, "Board").AddComponent<CO2ScrubberBoardController>();
        Set(board, "boardProp", Child(board.gameObject, "BoardProp"));
        board.co2Scrubber = scrubber;
        board.isInstalled = true;
        scrubber.boardController = board;
        scrubber.oxygenCreatedItem = Holder(room, "OxygenBottle");
        Set(scrubber, "co2CreatedItem", Holder(room, "CO2Bottle"));
        var ui = Child(room, "Screen");
        var screen = ui.AddComponent<ScrubberScreen>();
        Set(screen, "scrubber", scrubber);
        Set(scrubber, "screen", screen);
        foreach (var text in new[] { "oxygenValueTextObject", "powerValueTextObject", "temperatureValueTextObject", "temperatureTextObject" })
            Set(screen, text, Child(ui, text).AddComponent<TextMeshProUGUI>());
        Set(screen, "repairText", Child(ui, "Repair"));
        screen.progress = Child(ui, "Progress").AddComponent<Image>();
        screen.progressText = Child(ui, "ProgressText").AddComponent<TextMeshProUGUI>();
        screen.fillButton = Child(ui, "Fill").AddComponent<Button>();
        var start = Child(ui, "Start").AddComponent<ButtonScrubber>();
        Set(start, "buttonTextObj", Child(start.gameObject, "Text").AddComponent<TextMeshProUGUI>());
        Set(start, "scrubber", scrubber);
        screen.startButton = start;
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        room.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(2);
        return (scrubber, board, screen, start, parameters);
    }

    /// <summary>Started while a valve still turns (valve 1 from 1 to 2, valve 2 at 2, both coolers on: under the heat limit), the
    /// scrubber explodes when the valve stops over the limit, and stops.</summary>
    [Fact]
    public void StartedWhileAValveTurnsItExplodesWhenTheValveStopsOverTheHeatLimit()
    {
        GameScene.Build();
        var (scrubber, _, _, start, parameters) = BuiltRoom();
        void Turn() => Frames(100); // a valve's full turn, or a cooler switch's
        scrubber.moveValve(); Turn(); // the valves' and the coolers' clicks
        scrubber.moveValve2(); Turn();
        scrubber.moveValve2(); Turn();
        scrubber.ManageCooler(); Turn();
        scrubber.ManageCooler2(); Turn();
        Assert.True(scrubber.temperatureCounter < 100f);

        scrubber.moveValve(); // valve 1 turns on to 2
        start.ScrubberControl(); // started while it turns
        Assert.True(scrubber.scrubberIsActivated);
        Turn();
        Assert.Equal(2, scrubber.counter);
        Assert.True(scrubber.temperatureCounter >= 100f);
        Assert.False(scrubber.scrubberIsActivated);
        Assert.True(parameters.Entity.Health.Get() < 0.75f * parameters.m_MaxHealth);
    }

    /// <summary>A bottle holder: hidden until a bottle is made, its collider lets the player take it.</summary>
    static DeviceCreatedItem Holder(GameObject room, string name)
    {
        var go = Child(room, name);
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<DeviceCreatedItem>();
    }
}
