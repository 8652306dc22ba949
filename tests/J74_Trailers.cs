using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>J74: a semi-trailer picked up and dropped by the rover's hook (Trailer.TryChangeStatus): a tank trailer in
/// reach is lifted onto the hook and the panel shows its fill; dropped, it is on the ground again and the hook is free;
/// with nothing in reach nothing happens; one with a hose the player drew and plugged in is set down with the hose snapped
/// to its socket and can be lifted again. Start: TryChangeStatus on the rover's hook (the trailer's reach is the
/// engine's trigger call, the hook's states the animator's). And the crusher-printer's trailer changer (TrailerChanger)
/// swapping the rover's trailer for one from its magazine. Start: the screen's apply button (ShredderPrinterPanel.ApplyMove)
/// after the player moved the trailers between its slots (the slots' submit, as a pad does), and none once the rover left its
/// drop zone; a stored tipper picked in the magazine (its slot's select) lists each resource with its own amount. And the hangar's gantry screen
/// (GantryControllPanel.ApplyMove): a move to or from a truck that left the hangar does not run and leaves its trailer free.</summary>
public class J74_Trailers : EngineTest
{
    [Fact]
    public void TankTrailerPickedUpAndDropped()
    {
        var scene = GameScene.Build();
        var hook = RoverHook(out var panel);
        var tank = TankTrailer("TankTrailer");
        tank.transform.position = new Vector3(4f, 0f, 0f);
        tank.SetActive(true);
        Frames(3);
        tank.GetComponentInChildren<SingleWaterDevice>().setActualStore(40f);

        hook.TryChangeStatus();   // nothing in reach
        Assert.False(hook.isPicking);

        Lift(hook, tank);
        Assert.True(hook.isUp);
        Assert.Same(hook.ParentPoint, tank.transform.parent);
        Assert.Equal(Vector3.zero, tank.transform.localPosition);
        Assert.True(tank.GetComponent<SemiTrailerData>().attached);
        Assert.Equal(0.4f, panel.semiTruckBar.fillAmount, 2);

        hook.TryChangeStatus();
        hook.m_Animator.Play("Drooped");
        Frames(2);
        Assert.False(hook.isUp);
        Assert.Null(tank.transform.parent);
        Assert.False(tank.GetComponent<SemiTrailerData>().attached);
        Assert.Equal(Trailer.SemiTruckType.None, hook.WhatIsConnected);

        // A second tank picked up: it is the one taken off the ground (its physics and collider off), the first stays down.
        var second = TankTrailer("SecondTank");
        second.SetActive(true);
        Frames(3);
        hook.SendMessage("OnTriggerEnter", second.GetComponent<Collider>());
        hook.TryChangeStatus();
        hook.m_Animator.Play("PickUpHook");
        Frames(2);
        Assert.Same(hook.ParentPoint, second.transform.parent);
        Assert.False(second.GetComponent<Collider>().enabled);
        Assert.True(second.GetComponent<Rigidbody>().isKinematic);
        Assert.False(second.GetComponent<Rigidbody>().useGravity);
        Assert.True(tank.GetComponent<Collider>().enabled);
        // The rover's panel and hook as the scene holds them run without an exception logged.
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }

    [Fact]
    public void TankTrailerWithThePlayersHoseSetDownAndLiftedAgain()
    {
        var scene = GameScene.Build();
        var pipe = scene.AddItem("Pipe", 201, 50);
        var hosePiece = J22_CablesAndPipes.CablePrefab<WaterDragCable>("Pipe");
        J22_CablesAndPipes.Hands(scene, pipe.Name, hosePiece);
        scene.HotbarContainer.TryAddItem(pipe, 15);
        var pump = J22_CablesAndPipes.Water("Pump", d => { d.isProduce = true; d.valuePerHour = 5f; });
        var hook = RoverHook(out _);
        var tank = TankTrailer("TankTrailer");
        tank.transform.position = new Vector3(4f, 0f, 0f);
        tank.SetActive(true);
        Frames(3);
        var device = tank.GetComponentInChildren<SingleWaterDevice>();
        device.inHub.GetComponentInChildren<Socket>().PieceOffsets.Add(new Socket.PieceOffset(hosePiece, Vector3.zero, Vector3.zero));   // where the in plug seats a hose

        // The player draws a hose from the hotbar, plugs one end into the pump and the other into the trailer's in plug.
        scene.Player.ChangeEquippedItem.Try(scene.HotbarContainer.ItemHolders[0].CurrentItem, false);
        Frames(2);
        var hose = scene.Player.SelectedDragableObject.Get().GetComponent<WaterDragCable>();
        pump.outHub.GetComponentInChildren<WaterPlugSocket>().OnInteract(scene.Player);
        Frames(30);
        hose = hose.secondDragCable;
        hose.OnInteract(scene.Player);
        device.inHub.GetComponentInChildren<WaterPlugSocket>().OnInteract(scene.Player);
        Frames(30);
        Assert.Same(device.inHub, hose.connectedHub);

        // The trailer key lifts the trailer, then sets it down (DroopHook -> snapToTerrain -> the hose snapped to its socket).
        Lift(hook, tank);
        hook.TryChangeStatus();
        hook.m_Animator.Play("Drooped");
        Frames(2);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
        Assert.False(hook.isUp);
        Assert.False(hook.isPicking);
        Assert.Null(tank.transform.parent);
        Assert.Equal(Trailer.SemiTruckType.None, hook.WhatIsConnected);
        Assert.Same(device.inHub, hose.connectedHub);
        var node = hose.isEnd ? hose.Cable.GetEndNode() : hose.Cable.GetStartNode();
        Assert.Equal(hose.Socket.transform.position, node.transform.position);   // the tube's end moved with the trailer

        // The trailer key lifts it again.
        Lift(hook, tank);
        Assert.True(hook.isUp);
        Assert.Same(hook.ParentPoint, tank.transform.parent);
    }

    [Fact]
    public void CrusherSwapsTheRoversTankForOneFromItsMagazine()
    {
        GameScene.Words((nameof(KeyTranslation.Calcium), "Calcium"), (nameof(KeyTranslation.Uranium), "Uranium")); // the project's string table, with the resources' names
        var scene = GameScene.Build();
        var hook = RoverHook(out var panel);
        var tank = TankTrailer("TankTrailer");
        tank.SetActive(true);
        Frames(3);
        tank.GetComponentInChildren<SingleWaterDevice>().setActualStore(40f);
        Lift(hook, tank);

        // The crusher-printer: its gantry crane, the tank prefab it makes a stored tank from, its screen and drop zone.
        var room = GameScene.Room("CrusherPrinter");
        Set(room.AddComponent<BigShredder>(), "pieceVitals", room.AddComponent<UltimateSurvival.PieceVitals>());
        GameScene.Parts(room.GetComponent<BigShredder>(), "deadSmokes");
        var changer = room.AddComponent<TrailerChanger>();
        GameScene.Parts(changer, "mainGantry", "gantry", "gantryGrabber", "mover", "spownPlaceTank", "steelRope", "magazineDoors", "_as", "_as2");
        changer.steelRope.material = new Material((Shader)null);
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        changer.Tank = TankTrailer("TankPrefab");
        changer.Tank.transform.SetParent(prefabs.transform);
        changer.Tank.SetActive(true);
        var screen = CrusherScreen(scene, room);
        var zone = new GameObject("DropZone");
        zone.transform.SetParent(room.transform);
        Set(zone.AddComponent<SemiTrailerCheck>(), "semiTrailerHandler", room);
        GameScene.Deserialized(room);
        room.SetActive(true);
        for (int i = 0; i < 3; i++) EngineHost.Frame(3f);   // the crusher looks up the rover's hook
        zone.SendMessage("OnTriggerEnter", hook.GetComponent<Collider>());
        screen.semiTrailersInMagazine[0] = new ShredderSemiTank((int)SubstanceType.Water, 70f);   // a tank stored earlier
        var trailersTab = Get<ChangePanel>(screen, "semiTrailersChangePanel");
        trailersTab.WhenEnable.AddListener(screen.RefreshSlots);   // as the screen's prefab wires it: opened, the slots are filled
        trailersTab.Enable(true);   // the player opens the screen's trailers tab

        // Applied with nothing moved: no swap; the slots show the rover's tank and the stored one.
        var onRover = Get<SemiTrailerDragContainer>(screen, "semiTrailerContainerRover").DragElements[0];
        var stored = Get<SemiTrailerDragContainer>(screen, "semiTrailerContainerShredder").DragElements[0];
        screen.ApplyMove();
        Assert.False(changer.isWorking);
        Assert.Equal(40f, ((ShredderSemiTank)onRover.SemiTrailer).value);

        // The stored tank moved onto the rover's slot (the rover's goes to the magazine), applied: the crane swaps them.
        stored.OnSubmit(new BaseEventData(EventSystem.current));
        onRover.OnSubmit(new BaseEventData(EventSystem.current));
        screen.ApplyMove();
        Assert.True(changer.isWorking);
        for (int i = 0; i < 200 && changer.isWorking; i++) EngineHost.Frame(1f);
        Assert.False(changer.isWorking);
        Assert.True(tank == null);   // the rover's tank went into the magazine...
        Assert.Equal(40f, ((ShredderSemiTank)screen.semiTrailersInMagazine[0]).value);
        Assert.Same(hook.ParentPoint, hook.ConnectedObject.parent);   // ...and the stored one is on the hook
        Assert.True(hook.ConnectedObject.GetComponent<SemiTrailerData>().attached);
        Assert.Equal(70f, hook.ConnectedObject.GetComponentInChildren<SingleWaterDevice>().getActualStore());
        Assert.Equal(70f, ((ShredderSemiTank)onRover.SemiTrailer).value);

        // The rover's tank moved into the free magazine slot, then the rover drove out of the drop zone before apply:
        // the crane does not reach for it.
        onRover.OnSubmit(new BaseEventData(EventSystem.current));
        Get<SemiTrailerDragContainer>(screen, "semiTrailerContainerShredder").DragElements[1].OnSubmit(new BaseEventData(EventSystem.current));
        Assert.Null(onRover.SemiTrailer);
        zone.SendMessage("OnTriggerExit", hook.GetComponent<Collider>());
        screen.ApplyMove();
        Assert.False(changer.isWorking);
        Assert.Equal(70f, hook.ConnectedObject.GetComponentInChildren<SingleWaterDevice>().getActualStore());

        // A tipper stored earlier, picked in the magazine's second slot: its details list each resource with its own amount.
        GameScene.Parts(screen, "semiTrailerDetailname", "semiTrailerDetailImage", "semiTrailerDetailContent", "semiTrailerDetailContainerContent", "manageButtons");
        screen.selectedSemiTrailerContentText = new TMPro.TextMeshProUGUI[5];
        for (int i = 0; i < 5; i++) screen.selectedSemiTrailerContentText[i] = new GameObject("Line" + i).AddComponent<TMPro.TextMeshProUGUI>();
        var tipper = new ShredderSemiTipper();
        tipper.currAmmount[(int)RockResources.Calcium] = 7f;
        tipper.currAmmount[(int)RockResources.Uranium] = 3f;
        screen.semiTrailersInMagazine[1] = tipper;
        var gui = GameScene.Crosshair().GetComponentInParent<UltimateSurvival.GUISystem.GUIController>();   // the HUD, with the slots' inspector
        var inspector = new GameObject("SemiTrailerInspector").AddComponent<SemiTrailerInspectorWindow>();
        GameScene.Parts(inspector, "window", "rectTransform", "itemName", "mainDescription", "icon");
        Set(gui, "semiTrailerItemInspector", inspector);
        scene.AddItem("SemiTTipper", 60, 1);
        screen.RefreshSlots();
        Get<SemiTrailerDragContainer>(screen, "semiTrailerContainerShredder").DragElements[1].OnSelect(new BaseEventData(EventSystem.current));
        var lines = System.Array.ConvertAll(screen.selectedSemiTrailerContentText, t => t.text);
        Assert.Contains("- CALCIUM: 7", lines);
        Assert.Contains("- URANIUM: 3", lines);
    }

    [Fact]
    public void HangarGantryLeavesTheTruckTrailerFreeWhenTheTruckDroveOut()
    {
        var scene = GameScene.Build();
        var features = Get<System.Collections.Generic.List<TechTree.Features.Feature>>(scene.GameControllerSecond.PossibleFeatures, "features");
        features.Add(new GameObject("TeleportingVehicles").AddComponent<TechTree.Features.TeleportingVehiclesFeature>());   // the screen's rover reset waits for it
        var hook = RoverHook(out _);
        hook.tag = "Semi Trailer";
        var tank = TankTrailer("TankTrailer");
        tank.SetActive(true);
        Frames(3);
        Lift(hook, tank);

        // The hangar's gantry crane with its two bays, and its control screen.
        var room = GameScene.Room("Hangar");
        var gantry = room.AddComponent<Evlemex.OccupyMars.HangarGantry>();
        GameScene.Parts(gantry, "mainGantry", "gantry", "gantryGrabber", "transplace1", "transplace2");
        gantry.conplace1 = gantry.transplace1.gameObject.AddComponent<ContenerPlace>();
        gantry.conplace2 = gantry.transplace2.gameObject.AddComponent<ContenerPlace>();
        var ui = new GameObject("GantryScreen");
        ui.transform.SetParent(room.transform);
        var screen = ui.AddComponent<GantryControllPanel>();
        GameScene.Parts(screen, "InProgressPanel", "buttonsPanel", "infoPanel", "gantryChangePanel", "errorPanel");
        foreach (var (name, field) in new[] { ("ResetRover", "resetRoverButton"), ("Apply", "applyButton"), ("Reset", "resetButton") })
        {
            var button = new GameObject(name, typeof(RectTransform)).AddComponent<Button>();
            button.transform.SetParent(ui.transform);
            Set(screen, field, button);
        }
        SlotRows(screen, ui, ("semiTrailerContainerRover", 1), ("semiTrailerContainerHangar", 2));
        gantry.ControllPanel = screen;
        screen.hangarGantry = gantry;
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(2);
        EngineHost.Frame(1f);   // the gantry looks up the truck's trailer

        // The truck's tank moved to the first bay on the screen, then the truck drove out before apply: no run, the
        // truck's trailer not frozen.
        room.SendMessage("OnTriggerEnter", hook.GetComponent<Collider>());
        screen.RefreshSlots();
        var onTruck = Get<SemiTrailerDragContainer>(screen, "semiTrailerContainerRover").DragElements[0];
        var bay = Get<SemiTrailerDragContainer>(screen, "semiTrailerContainerHangar").DragElements[0];
        onTruck.OnSubmit(new BaseEventData(EventSystem.current));
        bay.OnSubmit(new BaseEventData(EventSystem.current));
        Assert.NotNull(bay.SemiTrailer);
        room.SendMessage("OnTriggerExit", hook.GetComponent<Collider>());
        screen.ApplyMove();
        Assert.False(gantry.isworking);
        Assert.False(hook.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(RigidbodyConstraints.None, hook.GetComponent<Rigidbody>().constraints);
    }

    /// <summary>The rover's hook, with the rover's body, its panel and its enabler (asleep: not driven here).</summary>
    /// <summary>The trailer in the hook's reach, the trailer key, the hook's pick-up animation played.</summary>
    static void Lift(Trailer hook, GameObject tank)
    {
        hook.SendMessage("OnTriggerEnter", tank.GetComponent<Collider>());
        hook.TryChangeStatus();
        hook.m_Animator.Play("PickUpHook");
        Frames(2);
    }

    internal static Trailer RoverHook(out RoverPanelController panel)
    {
        var crane = Object.FindObjectOfType<CrainManipulation>();
        var driving = new GameObject("Driving");
        driving.SetActive(false);
        var enabler = driving.AddComponent<RoverEnabler>();
        Set(enabler, "vehicleReset", driving.AddComponent<Evlemex.OccupyMars.Rover.VehicleReset>());
        crane._roverEnabler = enabler;
        panel = GameScene.RoverPanel(crane, enabler);
        GameScene.Deserialized(driving);
        panel.vController = J70_Rover.Body(crane.gameObject);   // the rover's body whose speed the panel shows
        panel.roverData.CM = crane;
        GameScene.Parts(panel, "speedText", "speedImage", "semiTruckImage", "semiTruckImageFill", "semiTruckBar", "multiTankText", "attachHookEmis", "rSideMissingContainerPanel");
        panel.semiTruckImage.material = new Material((Shader)null);
        panel.semiTruckImageFill.material = new Material((Shader)null);
        var rack = new GameObject("Rack");
        rack.transform.SetParent(panel.transform);
        rack.AddComponent<RoverChangeBitController>().RPC = panel;
        GameScene.Deserialized(panel.gameObject);
        panel.gameObject.SetActive(true);

        var hookGo = new GameObject("Hook");
        hookGo.AddComponent<Rigidbody>();
        hookGo.AddComponent<BoxCollider>();
        var hook = hookGo.AddComponent<Trailer>();
        hook.m_Animator = hookGo.AddComponent<Animator>();
        GameScene.Parts(hook, "ParentPoint", "checkPlace", "_as", "tankGrabPoint");
        GameScene.Deserialized(hookGo);
        enabler.tyl = hookGo;
        return hook;
    }

    /// <summary>A tank semi-trailer (asleep): its body (tank, panel) and the points a crane takes it by.</summary>
    internal static GameObject TankTrailer(string name)
    {
        var tank = new GameObject(name) { tag = "RoverPickupElement" };
        tank.SetActive(false);
        tank.AddComponent<Rigidbody>();
        tank.AddComponent<BoxCollider>();
        tank.AddComponent<UltimateSurvival.EntityEventHandler>();
        tank.AddComponent<UnitVitals>();
        tank.AddComponent<SemiTrailerData>().semiTrailerType = Trailer.SemiTruckType.Tank;
        var body = new GameObject("Body");
        body.transform.SetParent(tank.transform);
        body.AddComponent<BoxCollider>();
        var device = body.AddComponent<SingleWaterDevice>();
        device.maxStoreValue = 100f;
        J22_CablesAndPipes.Hubs(device);   // its in and out plugs
        var tanks = body.AddComponent<TanksPanel>();
        tanks.tankType = Trailer.SemiTruckType.Tank;
        tanks.waterDevices.Add(device);
        Set(tanks, "currentWaterDevivesVolume", new System.Collections.Generic.List<TMPro.TextMeshProUGUI> { new GameObject("Volume").AddComponent<TMPro.TextMeshProUGUI>() });
        new GameObject("Hitch").transform.SetParent(tank.transform);
        new GameObject("GrabPoint").transform.SetParent(tank.transform);
        tank.GetComponent<SemiTrailerData>().waterDevices = new System.Collections.Generic.List<SingleWaterDevice> { device };
        GameScene.Deserialized(tank);
        return tank;
    }

    /// <summary>The crusher-printer's screen: the rover's and the magazine's trailer slots, the printer's slots and recipe window.</summary>
    static ShredderPrinterPanel CrusherScreen(GameScene scene, GameObject room)
    {
        var ui = new GameObject("Screen");
        ui.transform.SetParent(room.transform);
        var screen = ui.AddComponent<ShredderPrinterPanel>();
        screen.bShreder = room.GetComponent<BigShredder>();
        screen.bShreder.shredderPrinterPanel = screen;
        screen.powerDevice = room.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice>();
        Set(screen, "vitals", room.GetComponent<UltimateSurvival.PieceVitals>());
        GameScene.Parts(screen, "ProgresBar", "semiTrailersChangePanel", "semiTrailerButtonsPanel", "semiTrailerInfoPanel", "semiTrailerApplyButton", "errorPanel", "energyErrorPanelText", "errorUnloadRocks");
        foreach (var container in SlotRows(screen, ui, ("semiTrailerContainerRover", 1), ("semiTrailerContainerShredder", 2)))
        {
            var down = new UltimateSurvival.ReorderableSelectableList();
            down.List.Add(null);   // the way down from the slot row: the apply button while a move waits
            Set(container, "customDownNavigationObjects", down);
            Set(container, "keepOnScreenInspectorsRect", container.gameObject.AddComponent<RectTransform>());   // where its slots' inspector opens
        }
        var slotsUi = ui.AddComponent<ShredderPrinterPanelInventoryDropDown>();
        Set(slotsUi, "printerPanel", screen);
        Set(slotsUi, "shredderPrinterPanel", screen);
        Set(slotsUi, "changePanel", ui.AddComponent<ChangePanel>());
        slotsUi.ContainerPlayer = scene.Container(ui, "Player", scene.Backpack.ItemHolders.Count);
        slotsUi.ContainerToPrinter = scene.Container(ui, "ToPrinter", 4);
        slotsUi.ContainerFromPrinter = scene.Container(ui, "FromPrinter", 4);
        slotsUi.selectedSTailerContainer = scene.Container(ui, "Trailer", 4);
        slotsUi.selectedSTailerContainerSecond = scene.Container(ui, "TrailerSecond", 4);
        screen.printerPanelInventoryDropDown = slotsUi;
        screen.toPrinterItemSlotCount = screen.fromPrinterItemSlotCount = screen.containerItemSlotCount = 4;
        var inspector = new GameObject("Inspector");
        inspector.transform.SetParent(ui.transform);
        Set(screen, "recipeInspector", inspector.AddComponent<RecipeInspectorCustomCanvas>());
        GameScene.Parts(screen.RecipeInspector, "m_Window");
        var queue = inspector.AddComponent<CraftingQueueCustomDevice>();   // the print queue whose full printer the inspector reports
        Set(queue, "elementsGridLayoutGroupRectTransform", inspector.AddComponent<RectTransform>());
        Set(screen.RecipeInspector, "printerPanel", screen);
        Set(screen.RecipeInspector, "craftingQueueCustomDevice", queue);
        return screen;
    }

    /// <summary>A screen's trailer slot rows, as its prefab holds them: each row's slots placed, swaps allowed.</summary>
    static List<SemiTrailerDragContainer> SlotRows(Component screen, GameObject ui, params (string field, int count)[] rows)
    {
        var containers = new List<SemiTrailerDragContainer>();
        foreach (var (field, count) in rows)
        {
            var slots = new GameObject(field);
            slots.transform.SetParent(ui.transform);
            var container = slots.AddComponent<SemiTrailerDragContainer>();
            Set(container, "createElementsOnSetup", false);   // its slots placed in the prefab
            Set(container, "elementsCount", count);
            Set(container, "allowSwap", true);
            GameScene.Parts(container, "uIOnSelectInvoker");
            for (int i = 0; i < count; i++)
            {
                var slot = new GameObject("Slot" + i);
                slot.transform.SetParent(slots.transform);
                slot.AddComponent<Image>();
                var element = slot.AddComponent<SemiTrailerDragElement>();
                GameScene.Parts(element, "icon");
                Set(element, "parent", container);
                Set(container, "dragElementTemplate", element);
            }
            Set(screen, field, container);
            containers.Add(container);
        }
        return containers;
    }
}
