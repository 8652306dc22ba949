using System.Collections.Generic;
using Evlemex.OccupyMars.QuestEventSystem.Hacking;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival.GUISystem;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

/// <summary>J16: PlayerDayCycle on the game clock (UniStorm's minutes → MainTimeControler): each 10-minute tick adds a
/// tick awake and the tired warning fires once the player has been awake over 13.6 hours; a temperature under the
/// cold limit hurts the player every second minute and warns to find shelter while it lasts (no warning once it is mild
/// again), and a mild one does not hurt. Sleep: Bed.OnInteract opens the tablet's
/// sleep page (TimerPanel), its dial picks the wake time (capped by the oxygen left), TimerPanel.FallASleep → ProceedSleep
/// runs the clock to it (the calendar's next day, the well's 10-minute work, the hacking cooldown's hours) and OnWakeUp
/// reports the hours slept, hours awake reset and health full; on a tilted rover refused; a quest bed's 8 hours from 22:00 end
/// on the next day.</summary>
public class J16_FatigueCold : EngineTest
{
    [Fact]
    public void AwakeTicksTireThePlayerAndColdHurts()
    {
        var scene = GameScene.Build(90);
        Set(scene.DayCycle, "overnightDamge", 40f); // the scene's setting: health a cold night takes
        Set(scene.DayCycle, "timeBetweenWarnings", 30f); // the scene's setting: seconds between "find shelter" warnings
        scene.DayCycle.HoursAwake = 80; // as a save loads it: 13 h 20 min awake
        scene.Clock.updateFromForce(8, 10);
        Frames(10);
        Assert.Equal(81, scene.DayCycle.HoursAwake);
        Assert.False(Get<bool>(scene.WarningPanel, "isSleep")); // 13.5 h: not yet tired
        scene.Clock.updateFromForce(8, 20);
        Frames(10);
        Assert.Equal(82, scene.DayCycle.HoursAwake);
        Assert.True(Get<bool>(scene.WarningPanel, "isSleep"));

        // A mild hour: the minutes pass without damage.
        float health = scene.Player.Health.Get();
        scene.Clock.updateFromForce(8, 21);
        scene.Clock.updateFromForce(8, 22);
        Assert.Equal(health, scene.Player.Health.Get());

        // The next hour at -60 °C (the cold limit is -40): every second minute takes health.
        scene.Clock.TemperatureByHour[9] = -60;
        scene.Clock.updateFromForce(9, 1);
        float afterFirst = scene.Player.Health.Get();
        scene.Clock.updateFromForce(9, 2);
        float afterSecond = scene.Player.Health.Get();
        Assert.Equal(health, afterFirst);
        Assert.True(afterSecond < health);
        scene.Clock.updateFromForce(9, 3);
        Assert.Equal(afterSecond, scene.Player.Health.Get());
        scene.Clock.updateFromForce(9, 4);
        Assert.Equal(afterSecond - (health - afterSecond), scene.Player.Health.Get(), 3);

        // Mild again at 10:00, before the first "find shelter" warning is due: none comes. Cold again at 11:00 and
        // staying cold: one warning each 30 seconds.
        int warnings = 0;
        scene.GameEvents.OnConsoleNotification += (type, priority, log) => { if (type == InfoPanelManager.MType.Alert) warnings++; };
        scene.Clock.TemperatureByHour[10] = -20;
        scene.Clock.updateFromForce(10, 0);
        for (int i = 0; i < 4; i++) EngineHost.Frame(10f);
        Assert.Equal(0, warnings);
        scene.Clock.TemperatureByHour[11] = -60;
        scene.Clock.updateFromForce(11, 0);
        for (int i = 0; i < 7; i++) EngineHost.Frame(10f);
        Assert.Equal(2, warnings);
    }

    [Fact]
    public void BedSleepAdvancesTimeResetsFatigueAndHeals()
    {
        var scene = GameScene.Build(2);
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)
        var rover = J98_RemoteRover.Rover(scene); // the rover with its bed (and the crosshair's prompts)
        var timer = Tablet(scene);
        CrainManipulation.Instance.vehicleCont = rover.vehicleController;
        var bed = new GameObject("RoverBed").AddComponent<Bed>();
        bed.camPos = new GameObject("CamPos").transform;
        Set(bed, "animationStartTransform", new GameObject("LieDown").transform);
        var well = J79_Well.Build(scene, out _, out var methanePower, out var oxygenPower); // the base's well with its tanks, powered
        foreach (var device in new[] { well._singlePowerDevice, methanePower, oxygenPower }) J79_Well.Supply(device, true);
        var hacking = ScriptableObject.CreateInstance<HackingScriptable>(); // a hacking terminal on the area's tile, 8 game hours' cooldown
        hacking.minigameDelayInGameHours = 8f;
        for (int i = 0; i < 3; i++) hacking.difficultyVersions.Add(new HackingDifficultyData { iconsNumber = 6, triesNumber = 2 });
        var terminalGo = new GameObject("Terminal");
        terminalGo.SetActive(false);
        terminalGo.transform.SetParent(Object.FindObjectOfType<MapMagic.Terrains.TerrainTile>().transform, false);
        var terminal = terminalGo.AddComponent<MinigameObject>();
        Set(terminal, "hackingData", hacking);
        terminalGo.SetActive(true);
        Frames(2);
        scene.GameControllerSecond.MinigameObjectController.SetIDFOrNotAssigned(); // as the loading screen's start button does
        var round = terminal.MinigameObjectNotMono;
        round.LoseGame(); // its round lost before the night: no tries until the cooldown is out

        // 22:00, awake 15 h, hurt; in the rover (its interior trigger, the engine's call); oxygen: a bottle at 60 %.
        var inside = rover.RoverPanelController.inLightEnabler;
        Set(inside, "screens", new GameObject("Screens"));
        inside.RPC = rover.RoverPanelController;
        inside.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>());
        var bottle = new SavableItem(scene.AddItem("Oxygen Bottle", 2, 1, GameScene.Float("Durability", 100f)));
        bottle.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = 60f });
        scene.OxygenTank.ItemHolders[0].SetItem(bottle);
        scene.Player.IsGrounded.Set(true); // on the floor (the walking controller's ground check)
        scene.Clock.updateFromForce(22, 0);
        scene.Clock.Month = 7; scene.Clock.Day = 30; // as a save loads it: 30 July
        int dayChanges = 0;
        scene.Clock.OnDayChangeEvent.AddListener(() => dayChanges++);
        scene.DayCycle.HoursAwake = 90;
        scene.Player.Health.Set(50f);
        int slept = -1;
        scene.GameEvents.OnSleepCompleted += h => slept = h;

        void OpenBedAndPick(float hours)
        {
            bed.OnInteract(scene.Player);
            Frames(2);
            PlayerAnimatorController.Instance.LookingPipboy(); // the look animation's event: the tablet is up
            Get<Slider>(timer, "timeSlider").value = hours; // hours ahead, dragged on the dial
            timer.SetHourFromSlider();
        }

        // The rover parked on a 30° slope: two hours picked (midnight), sleeping is refused, the night goes on.
        rover.vehicleController.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
        OpenBedAndPick(2f);
        Assert.Equal("00:00", Get<TMPro.TextMeshProUGUI>(timer, "chosenHour").text);
        timer.FallASleep();
        Frames(60);
        Assert.False(scene.Player.Lie.Active); // not lying down
        Assert.Equal(UniStorm.UniStormSystem.EnableFeature.Enabled, scene.Clock.TimeFlow); // the time runs on

        // Level again, at 22:00: ten hours asked for, but oxygen allows 50 ten-minute steps (60 % less the 10 % border): 06:20.
        rover.vehicleController.transform.rotation = Quaternion.identity;
        scene.Player.GetComponent<CCDrivenController>().enabled = false; // on the floor: the stand-in has no ground for the
        scene.Player.IsGrounded.Set(true);                                // walking controller (back on since the tablet closed)
        inside.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>()); // its controller on again in the trigger
        scene.Clock.updateFromForce(22, 0);
        OpenBedAndPick(10f);
        Assert.Equal("06:20", Get<TMPro.TextMeshProUGUI>(timer, "chosenHour").text);
        float water = well._waterSectionManager.getActualStore(), methane = well._MethaneSectionManager.getActualStore(),
            oxygen = well._OxygenSectionManager.getActualStore(), spot = well.SpotNotMono.CurrentWaterVolume;
        timer.FallASleep();
        for (int i = 0; i < 2000 && slept < 0; i++) EngineHost.Frame(0.1f);
        Assert.Equal(8, slept);
        Assert.Equal((7, 31, 6), (scene.Clock.Month, scene.Clock.Day, scene.Clock.Hour)); // woken at 06:20 the next day, the clock running since
        Assert.InRange(scene.Clock.Minute, 20, 40);
        Assert.Equal(1, dayChanges);
        Assert.Equal(Language.Get(KeyTranslation.Sol) + " 41", Get<TMPro.TextMeshProUGUI>(scene.HelmetGUI, "sol").text); // 40 days after 21 June
        // The well worked the 50 ten-minute steps at half rate: 25 water from the spot, methane a sixth of it, oxygen twice that.
        Assert.Equal(water + 25f, well._waterSectionManager.getActualStore(), 3);
        Assert.Equal(spot - 25f, well.SpotNotMono.CurrentWaterVolume, 2);
        Assert.Equal(methane + 25f / 6, well._MethaneSectionManager.getActualStore(), 3);
        Assert.Equal(oxygen + 50f / 6, well._OxygenSectionManager.getActualStore(), 3);
        Assert.Equal(2, round.TriesRemaining); // the terminal's 8 hours' cooldown passed in the sleep: a new round
        Frames(400);
        Assert.InRange(scene.DayCycle.HoursAwake, 1, 5); // reset: under an hour awake (ticks of 10 minutes)
        Assert.Equal(100f, scene.Player.Health.Get());

        // The capsule quest's bed (its quest sets questForceWakeUp): at 22:00 it sleeps its 8 hours, through one midnight.
        bed.questForceWakeUp = true;
        scene.Player.GetComponent<CCDrivenController>().enabled = false; // on the floor, as above
        scene.Player.IsGrounded.Set(true);
        inside.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>());
        scene.Clock.updateFromForce(22, 0);
        slept = -1; dayChanges = 0;
        bed.OnInteract(scene.Player);
        Frames(2);
        PlayerAnimatorController.Instance.LookingPipboy(); // the tablet is up: the quest's wake time is taken
        for (int i = 0; i < 2000 && slept < 0; i++) EngineHost.Frame(0.1f);
        Assert.Equal(8, slept);
        Assert.Equal((8, 1, 6), (scene.Clock.Month, scene.Clock.Day, scene.Clock.Hour)); // the next day, 1 August
        Assert.Equal(1, dayChanges);
    }

    [Fact]
    public void TimeButtonsMoveThePickedWakeTime()
    {
        // At 22:00 in the rover's bed, 00:00 picked on the dial (two hours ahead); then the hour buttons.
        var scene = GameScene.Build(2);
        scene.Player.gameObject.AddComponent<PlayerInputHandler>();
        var rover = J98_RemoteRover.Rover(scene);
        var timer = Tablet(scene);
        var bed = new GameObject("RoverBed").AddComponent<Bed>();
        bed.camPos = new GameObject("CamPos").transform;
        rover.RoverPanelController.inLightEnabler.SendMessage("OnTriggerEnter", scene.Player.GetComponent<CharacterController>());
        scene.Player.IsGrounded.Set(true);
        scene.Clock.updateFromForce(22, 0);
        bed.OnInteract(scene.Player);
        Frames(2);
        PlayerAnimatorController.Instance.LookingPipboy();
        Get<Slider>(timer, "timeSlider").value = 2f;
        timer.SetHourFromSlider();
        var text = Get<TMPro.TextMeshProUGUI>(timer, "chosenHour");

        timer.AddTimeHourButton();
        Assert.Equal("01:00", text.text);
        Assert.Equal(3f, Get<Slider>(timer, "timeSlider").value, 3); // three hours ahead
        timer.SubstractHourTimeButton();
        timer.SubstractHourTimeButton();
        Assert.Equal("23:00", text.text);
        Assert.Equal(1f, Get<Slider>(timer, "timeSlider").value, 3);
        for (int i = 0; i < 6; i++) timer.AddTimeButton(); // ten minutes each: to midnight
        Assert.Equal("00:00", text.text);
    }

    /// <summary>The wrist tablet's parts (as the scene holds them): its transforms and view, its "Idle" and "Time" pages
    /// (the sleep page on its screen), the player's hands, the things around it its opening touches, and the sleep cutscene's helpers.</summary>
    internal static TimerPanel Tablet(GameScene scene)
    {
        Set(GameController.Crossair.listOfMessages[0], "m_Root", new GameObject("UsePrompt").AddComponent<Image>());
        GameController.Crossair.m_GrabMessageParent = new GameObject("GrabPrompts");
        var holder = new GameObject("TabletParts");
        holder.SetActive(false);
        var gui = GameController.controllerGUI;
        Set(gui, "itemContextMenu", J29_Build.Menu<ItemContextMenu>(holder));
        Set(gui, "itemContextCounterMenu", J29_Build.Menu<ItemContextCounterMenu>(holder));
        holder.transform.SetParent(scene.Player.transform);
        holder.AddComponent<FPManager>(); // the player's held tools (none)
        var interactables = holder.AddComponent<InteractablesManager>();
        Set(interactables, "trigger", holder.AddComponent<SphereCollider>());
        Set(scene.GameController, "interactablesManager", interactables);
        Set(holder.AddComponent<CameraBlend>(), "blendImage", holder.AddComponent<Image>());
        holder.AddComponent<PositionFinder>();
        holder.AddComponent<SimpleCutscene>();
        new GameObject("spacesuit").transform.SetParent(scene.Player.transform);
        holder.AddComponent<PlayerActivator>();
        var circle = new GameObject("Circle");
        circle.transform.SetParent(new GameObject("Skip").transform);
        holder.AddComponent<SkipCutscene>().circleImage = circle.AddComponent<Image>();
        holder.AddComponent<CutscenesDirector>();
        Set(holder.AddComponent<Evlemex.OccupyMars.UI.Tips.TipsController>(), "tipPanel", new GameObject("TipPanel").AddComponent<RectTransform>()); // the HUD's tips
        Set(scene.Player.GetComponent<PlayerInputHandler>(), "changePanelInputHandler", holder.AddComponent<ChangePanelInputHandler>());
        GameScene.Deserialized(holder);
        holder.SetActive(true);

        var tablet = scene.Touchscreen;
        tablet.pipboyTransform = new GameObject("Pipboy").transform;
        tablet.normalPos = new GameObject("NormalPos").transform;
        tablet.newPos = new GameObject("NewPos").transform;
        tablet.actor = tablet.gameObject.AddComponent<Animator>();
        tablet.crouchMask = new GameObject("CrouchMask").AddComponent<PipboyMaskForCrouch>();
        tablet.toolCamera = scene.Player.GetComponent<CameraTypeToggler>().toolCamera;
        var breakPoint = typeof(PlayerTouchscreen).GetNestedType("ResolutionBreakPoints", System.Reflection.BindingFlags.NonPublic);
        var screens = System.Array.CreateInstance(breakPoint, 1); // the tablet's view for a 16:9 screen
        screens.SetValue(System.Activator.CreateInstance(breakPoint), 0);
        Set(screens.GetValue(0), "screenAspectRatio", 1.78f);
        Set(tablet, "resolutions", screens);
        var pages = tablet.gameObject.AddComponent<ChangePanelGroup>();
        var idle = new ChangePanelGroup.GroupElement(new GameObject("Idle").AddComponent<ChangePanel>());
        Set(idle, "name", "Idle");
        var timer = scene.Pipboy.timerPanel;
        var time = new ChangePanelGroup.GroupElement(timer.timePanel);
        Set(time, "name", "Time");
        Set(pages, "groups", new List<ChangePanelGroup.GroupElement> { idle, time });
        Set(tablet, "pipboyChangePanelGroup", pages);
        Get<Slider>(timer, "timeSlider").maxValue = 24f; // the dial: hours ahead of now
        timer.transform.SetParent(tablet.canvas.transform);
        timer.gameObject.SetActive(true);
        return timer;
    }
}
