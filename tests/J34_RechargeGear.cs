using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J34: the suit charged at a charging handler (SuitBatteryChargingHandler.OnInteract): from a running
/// generator the suit gains energy while the player stays and the battery's charge follows it, until the player lets
/// go; at a device that gets no power nothing is charged.</summary>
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
