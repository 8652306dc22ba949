using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J34: the suit charged at a charging handler (SuitBatteryChargingHandler.OnInteract): from a running
/// generator the suit gains energy while the player stays and the battery's charge follows it, until the player lets
/// go; at a device that gets no power nothing is charged. The mini CO2 scrubber fills the emptiest bottle of backpack
/// and hotbar from its store, and refuses when the store is too small.</summary>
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
