using System.Collections.Generic;
using Evlemex.OccupyMars.Buildings.BatteryRack;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Utils.Keys;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J34: the suit charged at a charging handler (SuitBatteryChargingHandler.OnInteract): from a running
/// generator the suit gains energy while the player stays and the battery's charge follows it, until the player lets
/// go; at a battery it takes 0.25 of the store for each 1 of energy until the store is dry; at a device that gets no
/// power nothing is charged. The mini CO2 scrubber fills the emptiest bottle of backpack and hotbar from its store, and
/// refuses when the store is too small. The battery rack (BatteryRack, once built) charges the battery put on its shelf
/// on the 10-minute tick (MainTimeControler.MinuteUpdate) only while a generator cabled to its room powers
/// it.</summary>
public class J34_RechargeGear : EngineTest
{
    [Fact]
    public void HandlerChargesTheSuitFromAPoweredDeviceOnly()
    {
        var scene = GameScene.Build(3);
        var battery = new SavableItem(scene.AddItem("SuitBattery", 3, 1, GameScene.Float("Durability", 100f)));
        battery.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = 50f });
        scene.BatterySlots.ItemHolders[0].SetItem(battery);
        Frames(2);
        float half = scene.Suit.energy.Get();

        // A device without power: nothing is charged.
        var dead = Handler(Device("Heater", producing: false));
        dead.OnInteract(scene.Player);
        EngineHost.Frame(2f);
        Assert.Equal(half, scene.Suit.energy.Get());
        dead.OnInteractEnd(scene.Player);

        var handler = Handler(Device("Generator", producing: true));
        handler.OnInteract(scene.Player);
        EngineHost.Frame(2f);
        EngineHost.Frame(2f);
        float charged = scene.Suit.energy.Get();
        Assert.True(charged > half);
        Assert.Equal(charged / scene.Suit.maxEnergy * 100f, battery.GetPropertyValue("Durability").Float.Current, 3);

        handler.OnInteractEnd(scene.Player); // let go: charging stops
        EngineHost.Frame(2f);
        EngineHost.Frame(2f);
        Assert.Equal(charged, scene.Suit.energy.Get());

        // At a battery (BatteryContainer) holding 1, its output set on its panel, each 0.25 it gives is 1 energy, until it is dry.
        var container = J23_PowerTick.Battery(1f);
        container.valuePowerOut = 6f;
        container.valueInput.Add(0f); // its one input, as the prefab lists it
        var panel = container.panelObj.GetComponent<PowerContainerPanel>();
        GameScene.Parts(panel, "maxPowerText", "currentPowerText", "powerInText", "powerOutText");
        panel.inputValueTMP.Add(new GameObject("In").AddComponent<TMPro.TextMeshProUGUI>());
        panel.distributionTMPValue.Add(new GameObject("Out").AddComponent<TMPro.TextMeshProUGUI>());
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(2);
        charged = scene.Suit.energy.Get();
        var atBattery = new GameObject("BatteryHandler").AddComponent<SuitBatteryChargingHandler>(); // its power source: the container
        Set(atBattery, "powerContainer", container);
        atBattery.OnInteract(scene.Player);
        for (int i = 0; i < 3; i++) EngineHost.Frame(2f);
        Assert.Equal(0f, container.currentAcumulatedPower, 3);
        Assert.Equal(charged + 4f, scene.Suit.energy.Get(), 3);

        // The mini CO2 scrubber (CreateOxygenBottle) fills the emptiest bottle of backpack and hotbar from its store
        // (2 units for an empty one); a store too small for the bottle refuses, and the bottle stays.
        var kind = scene.AddItem("Oxygen Bottle", 2, 1, GameScene.Float("Durability", 100f));
        SavableItem Bottle(float percent)
        {
            var b = new SavableItem(kind);
            b.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = percent });
            return b;
        }
        var room = GameScene.Room("Scrubber");
        var scrubber = room.AddComponent<Evlemex.OccupyMars.Buildings.MiniCO2Scrubber>();
        GameScene.Parts(scrubber, "progressImage", "infoText", "oxygenDevice", "energyErrorPanelText", "errorPanel", "oxygenCreatedItem");
        scrubber.transform.Find("oxygenCreatedItem").gameObject.AddComponent<SphereCollider>();
        scrubber.transform.Find("oxygenCreatedItem").gameObject.SetActive(false);
        Set(scrubber, "scrubberBuildable", true);
        Set(scrubber, "buildingPiece", room.GetComponent<UltimateSurvival.Building.BuildingPiece>());
        Set(scrubber, "powerDevice", room.GetComponent<SinglePowerDevice>());
        GameScene.Deserialized(room);
        room.SetActive(true);
        var store = room.GetComponentInChildren<Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice>();
        store.setActualStore(1.5f);
        var empty = Bottle(0f);
        scene.Backpack.TryAddItem(Bottle(50f));
        scene.HotbarContainer.ItemHolders[0].SetItem(empty);
        scrubber.CreateOxygenBottle();
        Assert.Same(empty, scene.HotbarContainer.ItemHolders[0].CurrentItem); // 1.5 in store: too little for an empty bottle
        EngineHost.Frame(1.5f);
        store.setActualStore(3f);
        scrubber.CreateOxygenBottle();
        Assert.Equal(0, scene.HotbarContainer.GetItemCount("Oxygen Bottle"));
        Assert.Equal(1, scene.Backpack.GetItemCount("Oxygen Bottle"));
        Assert.Equal(1f, store.getActualStore(), 3);
        var filled = room.GetComponentInChildren<DeviceCreatedItem>(); // the full bottle waiting on the device
        Assert.Equal(100f, filled.ItemToAdd.GetPropertyValue("Durability").Float.Current);
    }

    [Fact]
    public void RackChargesItsBatteriesOnTheTickWhilePowered()
    {
        var scene = GameScene.Build(3);
        var kind = scene.AddItem(Values.BatteryType.SUIT_BATTER, 3, 1, GameScene.Float("Durability", 100f));
        var room = GameScene.Room("BatteryRackRoom");
        var rack = Child(room, "Rack").AddComponent<BatteryRack>();
        GameScene.Parts(rack, "powerUsageController", "boardController", "suitBatteryChargingHandler", "requiredPowerTxt");
        Set(rack, "vitals", room.AddComponent<PieceVitals>());
        Set(rack, "playerInventoryContainer", scene.Container(rack.gameObject, "PlayerInventory", scene.Backpack.ItemHolders.Count));
        var board = Get<ChangePanelBoardController>(rack, "boardController");
        Set(board, "boardProp", Child(room, "BoardProp"));
        board.isInstalled = true;
        var sockets = new List<BatteryRackSocket>();
        var socketUIs = new List<BatteryRackSocketUI>();
        for (int i = 0; i < 2; i++) // the second one beside the first, outside its box
        {
            var socketGo = Child(room, "Socket" + i);
            socketGo.transform.localPosition = new Vector3(i, 0f, 0f);
            socketGo.AddComponent<BoxCollider>();
            socketGo.AddComponent<UltimateSurvival.Building.Socket>();
            var s = socketGo.AddComponent<BatteryRackSocket>();
            Set(s, "batteryName", Values.BatteryType.SUIT_BATTER);
            Set(s, "socketIndex", i);
            Set(s, "boundsSize", new Vector3(0.2f, 0.3f, 0.1f)); // a battery in it blocks the sockets within this box, itself too
            GameScene.Parts(s, "outline", "deviceCreatedItem");
            sockets.Add(s);
            var ui = Child(room, "SocketUI" + i).AddComponent<BatteryRackSocketUI>();
            Set(ui, "batteryName", Values.BatteryType.SUIT_BATTER);
            Set(ui, "socketIndex", i);
            GameScene.Parts(ui, "chargingPercentTxt", "chargingProgressBar", "button", "canvasGroup");
            socketUIs.Add(ui);
        }
        var socket = sockets[0];
        var socketUI = socketUIs[0];
        var shelf = Child(room, "Shelf").AddComponent<BatteryRackShelf>();
        Set(shelf, "allSockets", sockets);
        var shelfUI = Child(room, "ShelfUI").AddComponent<BatteryRackShelfUI>();
        Set(shelfUI, "allBatterySockets", socketUIs);
        Set(rack, "shelves", new[] { shelf });
        Set(rack, "shelvesUIs", new[] { shelfUI });
        var info = new BatteryRack.BatteryPowerInfo();
        Set(info, "batteryName", Values.BatteryType.SUIT_BATTER);
        Set(info, "requiredPower", 2f);
        Set(info, "chargePercentPer10MinUpdate", 10f);
        Set(rack, "batteryPowerInfos", new List<BatteryRack.BatteryPowerInfo> { info });
        object transfer = Get<object>(rack, "transferPanel");
        GameScene.Parts(rack.gameObject, transfer, "ChargeBTN", "TransferToInventoryBTN", "PowerToChargeTxt", "BatteryCapacityTxt", "BatteryNameTxt", "NotEnoughSpaceTxt");
        var slot = scene.Container(rack.gameObject, "Transfer", 1);
        Set(transfer, "ItemContainer", slot);
        Set(rack, "transferPanel", transfer);
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        room.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(2);

        var battery = new SavableItem(kind);
        battery.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, new ItemProperty.Float(100f) { Current = 50f });
        slot.ItemHolders[0].SetItem(battery); // the player puts it in the rack's slot and presses charge
        rack.onChargeBTNClick();
        Assert.Same(battery, socket.BatteryInside);
        Assert.False(slot.ItemHolders[0].HasItem);
        var second = new SavableItem(kind);
        slot.ItemHolders[0].SetItem(second); // the second socket, outside the first one's box, still takes one
        rack.onChargeBTNClick();
        Assert.Same(second, sockets[1].BatteryInside);
        var third = new SavableItem(kind);
        slot.ItemHolders[0].SetItem(third); // no socket left: refused, it stays in the slot
        rack.onChargeBTNClick();
        Assert.Same(battery, socket.BatteryInside);
        Assert.Same(third, slot.ItemHolders[0].CurrentItem);
        Assert.True(Get<TMPro.TextMeshProUGUI>(transfer, "NotEnoughSpaceTxt").gameObject.activeSelf);
        MainTimeControler.MinuteUpdate(10, 8); // no power reaches the room
        Frames(10);
        Assert.Equal(50f, battery.GetPropertyValue("Durability").Float.Current);

        GameScene.Cable(GameScene.Generator(12f), room.GetComponent<SinglePowerDevice>());
        MainTimeControler.MinuteUpdate(20, 8);
        Frames(10);
        Assert.Equal(60f, battery.GetPropertyValue("Durability").Float.Current, 3); // 10 % of its capacity a tick
        Assert.Equal("60%", Get<TMPro.TextMeshProUGUI>(socketUI, "chargingPercentTxt").text);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static SinglePowerDevice Device(string name, bool producing)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var device = go.AddComponent<SinglePowerDevice>();
        device.isProductingEnergy = producing;
        device.isUsingSolarEnergy = false;
        go.SetActive(true);
        return device;
    }

    static SuitBatteryChargingHandler Handler(SinglePowerDevice device)
    {
        var handler = new GameObject("ChargingHandler").AddComponent<SuitBatteryChargingHandler>();
        Set(handler, "powerSource", 2); // the device it sits on
        handler.SinglePowerDevice = device;
        return handler;
    }
}
